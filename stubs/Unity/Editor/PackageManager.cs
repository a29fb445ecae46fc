// A plain stand-in for the Unity host: the package registry, holding the plug-in's own folder as its package.
using System.Collections.Generic;
using System.Linq;

namespace UnityEditor.PackageManager
{
    public sealed class PackageInfo
    {
        private static readonly List<PackageInfo> Packages = new List<PackageInfo>();

        private PackageInfo(string name, string resolvedPath)
        {
            this.name = name;
            this.resolvedPath = resolvedPath;
        }

        public string name { get; }

        public string resolvedPath { get; }

        public static PackageInfo[] GetAllRegisteredPackages()
        {
            return Packages.ToArray();
        }

        /// <summary>The package that holds the assembly: the one package the host registered (the plug-in's folder).</summary>
        public static PackageInfo FindForAssembly(System.Reflection.Assembly assembly)
        {
            return Packages.FirstOrDefault();
        }

        internal static void Register(string name, string resolvedPath)
        {
            Packages.RemoveAll(p => p.name == name);
            Packages.Add(new PackageInfo(name, resolvedPath));
        }

        internal static PackageInfo FindByName(string name)
        {
            return Packages.FirstOrDefault(p => string.Equals(p.name, name, System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
