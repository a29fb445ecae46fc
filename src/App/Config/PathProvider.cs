using App.AssetPaths;
using PackageInfo = UnityEditor.PackageManager.PackageInfo;

namespace App.Config
{
    /// <summary>
    /// The plug-in's root folder as an asset path: the folder of the package that holds this
    /// assembly, mapped the way AssetPathManager maps any package folder.
    /// </summary>
    internal static class PathProvider
    {
        internal static string GetRootPath()
        {
            PackageInfo package = PackageInfo.FindForAssembly(typeof(PathProvider).Assembly);
            return AssetPathManager.ToAssetPath(package.resolvedPath);
        }
    }
}
