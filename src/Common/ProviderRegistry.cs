/*
 * Maps a requested asset extension to a provider from a fixed, ordered list, and derives a folder
 * path, title or description from it. Lookup tries IsValid on each provider, then IsKnown, and
 * otherwise falls back to the first provider in the list. Because of that fallback, FindProvider
 * never returns null.
 */
using System.Collections.Generic;
using System.Linq;
using AnimatorExport;
using App.AssetPaths;
using Localization;
using TicketProcessing;


namespace Common;


internal static class ProviderRegistry
{
    internal static string ResolveProviderPath(AssetPathManager paths, string requestedFolder) =>
        FindProvider(requestedFolder).ConvertFilter(paths);

    /// <summary>
    /// The normalized extension is used only when the provider's Title is null, because
    /// FindProvider itself never returns null.
    /// </summary>
    internal static string ResolvePath(string requestedFolder) =>
        FindProvider(requestedFolder)?.Title ?? AssetPathManager.NormalizeExtension(requestedFolder);

    internal static string ResolveName(string requestedFolder) =>
        FindProvider(requestedFolder)?.Description ?? AssetPathManager.NormalizeExtension(requestedFolder);

    internal static bool HasProvider(string requestedFolder) {
        var normalizedFolder = AssetPathManager.NormalizeExtension(requestedFolder);
        return Providers.Any(provider => provider.IsValid(normalizedFolder));
    }

    internal static IDescribable FindProvider(string requestedFolder) {
        var normalizedFolder = AssetPathManager.NormalizeExtension(requestedFolder);
        // A blank request goes to the default provider without logging a note.
        if (string.IsNullOrWhiteSpace(normalizedFolder)) {
            return DefaultProvider();
        }

        // List order matters: the first provider whose IsValid accepts the extension wins.
        var resolvedProvider = Providers.FirstOrDefault(provider => provider.IsValid(normalizedFolder));
        if (resolvedProvider != null) {
            return resolvedProvider;
        }

        var fallbackProvider = Providers.Where(provider => provider.IsKnown(normalizedFolder)).ToList().FirstOrDefault();
        if (fallbackProvider != null) {
            return fallbackProvider;
        }

        // This note is logged only when neither IsValid nor IsKnown matched a non-blank request.
        Logger.LogNote(StringTable.Hm() + normalizedFolder + StringTable.HN());
        return DefaultProvider();
    }

    private static IDescribable DefaultProvider() {
        // The list is non-empty, so the default is its first entry. The NullAssetProvider fallback
        // applies only if the list were empty.
        return Providers.FirstOrDefault()
               ?? new NullAssetProvider();
    }

    /// <summary>
    /// Order sets priority for both lookup passes and the default. The two AudioClipProvider
    /// entries differ only by their StringTable argument, and StringTable.Hn() is also the type
    /// AddPlannedAssets gives audio clips.
    /// </summary>
    private static readonly IReadOnlyList<IDescribable> Providers = new List<IDescribable>
    {
        new NimbleBlockImporter(),
        new AnimationClipProvider(),
        new NullAssetProvider(),
        new StubAssetHandler(),
        new ExtensionAssetHandler(),
        new AudioClipProvider(StringTable.Hn()),
        new AudioClipProvider(StringTable.HO())
    };
}
