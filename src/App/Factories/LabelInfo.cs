/*
 * Immutable label data with a title, summary, enabled flag and priority, read through getter
 * methods.
 */
namespace App.Factories
{
    internal readonly struct LabelInfo
    {
        private readonly string title;

        private readonly string summary;

        private readonly bool enabled;

        private readonly int priority;

        /// <summary>
        /// A null title or summary is stored as an empty string, so the getters never return null.
        /// Priority defaults to 1 when omitted.
        /// </summary>
        internal LabelInfo(string title, string summary, bool enabled, int priority = 1)
        {
            this.title = title ?? string.Empty;
            this.summary = summary ?? string.Empty;
            this.enabled = enabled;
            this.priority = priority;
        }

        internal string GetTitle()
        {
            return title;
        }

        internal string GetSummary()
        {
            return summary;
        }

        internal bool GetEnabled()
        {
            return enabled;
        }

        internal int GetPriority()
        {
            return priority;
        }
    }
}
