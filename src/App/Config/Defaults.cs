namespace App.Config
{
    /// <summary>
    /// Keywords of the property paths and values of customizations.
    /// </summary>
    internal static class Defaults
    {
        internal const string DEFAULT_KEY = "default";
        internal const string CURRENT_KEY = "current";
        internal const string SELF_PREFIX = "self.";
        internal const string BASENAME = "Transform";
        internal const string NULL_KEY = "null";
    }

    internal static class TweakedConstants
    {
        internal const string DefaultNoneValue = "none";
    }
}
