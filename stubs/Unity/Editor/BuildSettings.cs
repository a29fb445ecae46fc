// A plain stand-in for the Unity host: the build settings; the active target is the host's own platform.
using System.Runtime.InteropServices;

namespace UnityEditor
{
    public enum BuildTarget
    {
        StandaloneOSX = 2,
        StandaloneWindows64 = 19,
        StandaloneLinux64 = 24
    }

    public static class EditorUserBuildSettings
    {
        public static BuildTarget activeBuildTarget =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? BuildTarget.StandaloneWindows64
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? BuildTarget.StandaloneOSX
            : BuildTarget.StandaloneLinux64;
    }
}
