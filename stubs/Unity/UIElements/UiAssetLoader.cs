// A stand-in for the Unity host: reads UXML and USS files as the assets that the asset database hands out.
using System;
using System.IO;
using System.Xml;

namespace UnityEngine.UIElements
{
    internal static class UiAssetLoader
    {
        /// <summary>
        /// A .uxml file is a VisualTreeAsset and a .uss file a StyleSheet. A file with another or no
        /// extension is read as one when that type is asked for and its text fits.
        /// </summary>
        internal static Object Load(string file, Type requested)
        {
            if (!File.Exists(file))
                return null;
            string extension = Path.GetExtension(file);
            bool wantsTree = requested == typeof(VisualTreeAsset);
            bool wantsSheet = requested == typeof(StyleSheet);

            if (extension.Equals(".uxml", StringComparison.OrdinalIgnoreCase) || (wantsTree && extension.Length == 0))
            {
                if (!requested.IsAssignableFrom(typeof(VisualTreeAsset)))
                    return null;
                try
                {
                    return VisualTreeAsset.FromFile(file);
                }
                catch (XmlException)
                {
                    return null;
                }
            }

            if (extension.Equals(".uss", StringComparison.OrdinalIgnoreCase) || (wantsSheet && extension.Length == 0))
                return requested.IsAssignableFrom(typeof(StyleSheet)) ? StyleSheet.FromFile(file) : null;

            return null;
        }
    }
}
