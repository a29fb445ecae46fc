namespace ElvoLia.NimbleModifications
{
    /// <summary>
    /// Path parts of a created animator controller: the controller for id X is written at
    /// &lt;thumbnail folder&gt;/AnimatorControllers/X/.controller.
    /// </summary>
    internal static class Constants
    {
        internal const string FOLDERSLASH = "/";
        internal const string AnimationContollersFolder = "AnimatorControllers";
        internal const string AnimationContollerExtention = ".controller";

        // The two property names under which a component assignment names its material.
        internal const string PropertyModificationPropertyName = "sharedMaterial";
        internal const string PropertyModificationName = "material";
    }
}
