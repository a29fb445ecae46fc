/*
 * Supplies fixed log texts read from StringTable and a Log helper that forwards a prefixed message
 * to Logger.LogStatus.
 */
using Localization;

namespace TicketProcessing
{
    internal static class DiagnosticLog
    {
        internal const int MaxLogEntries = 1000;
        internal static readonly string LogText1 = StringTable.fN();
        internal static readonly string LogText2 = StringTable.fn();
        internal static readonly string LogText3 = StringTable.fO();
        internal static readonly string LogText4 = StringTable.fo();
        internal static readonly string LogText5 = StringTable.fP();
        internal static readonly string LogText6 = StringTable.fp();
        internal static readonly string LogText7 = StringTable.fQ();
        internal static readonly string LogText8 = StringTable.fq();
        /// <summary>
        /// Passes level 1 to Logger.LogStatus and returns StringTable.fm(), whatever the message
        /// was.
        /// </summary>
        internal static string Log(string message)
        {
            Logger.LogStatus(StringTable.fM() + message, 1);
            return StringTable.fm();
        }
    }
}
