// A plain stand-in for the Unity host: the undo groups (only what the plug-in calls so far).
namespace UnityEditor
{
    public static class Undo
    {
        private static int _group;

        public static int GetCurrentGroup()
        {
            return _group;
        }

        /// <summary>Drops the undo records of the object; the stand-in keeps none yet.</summary>
        public static void ClearUndo(UnityEngine.Object identifier)
        {
        }
    }
}
