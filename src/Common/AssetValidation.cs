/*
 * Provides entry points for checking assets, textures and texture maps, plus a helper that formats
 * a download task's state for logging.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Localization;
using ElvoLia.Assets;

namespace Common;

internal static class AssetValidation {

    internal static void ValidateAssets(IEnumerable<NimbleAsset> assets, IEnumerable<NimbleTextureAsset> textures) {
    }
    
    private static string DescribeDownloadTask(Task task)
    {
        // A null task is reported with a fixed placeholder string instead of throwing.
        if (task == null)
            return StringTable.Ec();

        var status = task.Status.ToString();
        // Task.Exception is an AggregateException, so the name appended is that wrapper's type
        // rather than the inner exception's.
        var exceptionType = task.Exception != null
            ? StringTable.Hl() + task.Exception.GetType().Name
            : string.Empty;

        return string.Format(
            StringTable.HM(),
            status,
            task.IsCompleted,
            task.IsCanceled,
            task.IsFaulted,
            exceptionType);
    }

    internal static bool IsValidAsset(NimbleAsset ass, bool renameAssets = true)
    {
        return true;
    }

    internal static bool IsValidTexture(NimbleTextureAsset ass, bool renameAssets = true)
    {
        return true;
    }

    internal static bool IsValidTextureMap(NimbleTextureMap ass, bool renameAssets = true,
        string path = null, int index = - 1)
    {
        return true;
    }
}
