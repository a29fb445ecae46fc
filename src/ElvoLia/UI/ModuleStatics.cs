using Localization;

namespace ElvoLia.UI
{
    /// <summary>
    /// Layout path of the credits bar.
    /// </summary>
    internal static class ModuleStatics
    {
        internal static readonly string RESOURCE_NIMBLE_CREDITS_UXML_PATH = StringTable.ResourceNimbleCreditsUxmlPath();
    }
}
