// A plain stand-in for the Unity host: script and text assets read from files, and Resources.Load.
using System.IO;
using System.Linq;

namespace UnityEditor
{
    public class MonoScript : UnityEngine.Object
    {
    }

    /// <summary>Any other file read from disk (a folder, or a file no loader took).</summary>
    internal class FileAsset : UnityEngine.Object
    {
    }
}

namespace UnityEngine
{
    public partial class Resources
    {
        /// <summary>An asset under any Resources folder of the project or of the plug-in's package, by its path there without extension.</summary>
        public static T Load<T>(string path) where T : Object
        {
            foreach (string folder in UnityEditor.AssetDatabase.GetAllAssetPaths().Where(p => Path.GetFileName(p) == "Resources" && UnityEditor.AssetDatabase.IsValidFolder(p)))
            {
                string full = UnityEditor.AssetDatabase.FullPath(folder + "/" + path);
                string directory = Path.GetDirectoryName(full);
                if (!Directory.Exists(directory))
                    continue;
                foreach (string file in Directory.GetFiles(directory, Path.GetFileName(full) + ".*"))
                {
                    if (file.EndsWith(".meta") || Path.GetFileNameWithoutExtension(file) != Path.GetFileName(full))
                        continue;
                    T asset = UnityEditor.AssetDatabase.LoadAssetAtPath<T>(folder + "/" + path + Path.GetExtension(file));
                    if (asset != null)
                        return asset;
                }
            }
            return null;
        }
    }
}
