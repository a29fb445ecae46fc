/*
 * Static logging and settings facade used by the ticket code. A long list of read-only texts is
 * pulled from the localization string table once, when the class's static fields are initialized,
 * and the Log methods take a message plus an optional depth or flag. Only LogUnityInfo,
 * LogUnityWarning and LogUnityError emit anything, each by prefixing the message and passing it to
 * the matching UnityEngine.Debug call; the other log methods return without acting. ReadSetting,
 * ReadOption and ReadDefault return null, which TicketRegeneration treats as no stored state, and
 * LogHighlight is where TicketRegeneration hands its state to be written.
 */
using System.Diagnostics;
using ElvoLia;
using UnityEditor;
using UnityEngine;

namespace TicketProcessing
{
    internal static class Logger
    {
        /// <summary>
        /// Colour values are hex strings in #RRGGBB form, which is the value format Unity rich-text
        /// color tags accept.
        /// </summary>
        private const string OrangeColor = "#FF8A00";

        private const string BlueColor = "#2EA3FF";

        private const string GreenColor = "#2ECC71";

        private const string RedColor = "#E74C3C";

        private const string YellowColor = "#F1C40F";

        /// <summary>
        /// Every text field below is computed once during static initialization. A string-table
        /// call that throws would therefore surface as a TypeInitializationException on the first
        /// use of Logger, not at the line that reads the field.
        /// </summary>
        internal static readonly string ReadyText = Localization.StringTable.DR();

        /// <summary>
        /// This value serves as a key rather than display text. TicketRegeneration reads ticket
        /// state with ReadSetting under this value and writes it through LogHighlight with the same
        /// value, so both sides depend on it staying identical.
        /// </summary>
        internal static readonly string TicketStatePath = Localization.StringTable.Dr();

        internal static readonly string SessionText = Localization.StringTable.DS();

        internal static readonly string CancelText = Localization.StringTable.Ds();

        internal static readonly string TimeoutText = Localization.StringTable.DT();

        internal static readonly string RetryText = Localization.StringTable.Dt();

        internal static readonly string ResumeText = Localization.StringTable.DU();

        internal static readonly string PauseText = Localization.StringTable.Du();

        internal static readonly string StartText = Localization.StringTable.DV();

        internal static readonly string StopText = Localization.StringTable.Dv();

        internal static readonly string ResetText = Localization.StringTable.DW();

        internal static readonly string LoadText = Localization.StringTable.Dw();

        internal static readonly string SaveText = Localization.StringTable.DX();

        internal static readonly string ConnectText = Localization.StringTable.Dx();

        internal static readonly string DisconnectText = Localization.StringTable.DY();

        internal static readonly string UploadText = Localization.StringTable.Dy();

        internal static readonly string DownloadText = Localization.StringTable.DZ();

        internal static readonly string ValidateText = Localization.StringTable.Dz();

        internal static readonly string VerifyText = Localization.StringTable.dA();

        internal static readonly string SignText = Localization.StringTable.da();

        internal static readonly string EncodeText = Localization.StringTable.dB();

        internal static readonly string DecodeText = Localization.StringTable.db();

        internal static readonly string CompressText = Localization.StringTable.dC();

        internal static readonly string ExtractText = Localization.StringTable.dc();

        internal static readonly string ArchiveText = Localization.StringTable.dD();

        internal static readonly string MergeText = Localization.StringTable.dd();

        internal static readonly string SplitText = Localization.StringTable.dE();

        internal static readonly string FilterText = Localization.StringTable.de();

        internal static readonly string SortText = Localization.StringTable.dF();

        internal static readonly string GroupText = Localization.StringTable.df();

        internal static readonly string LabelText = Localization.StringTable.dG();

        internal static readonly string TitleText = Localization.StringTable.dg();

        internal static readonly string HeaderText = Localization.StringTable.dH();

        internal static readonly string FooterText = Localization.StringTable.dh();

        internal static readonly string SubtitleText = Localization.StringTable.dI();

        internal static readonly string CaptionText = Localization.StringTable.di();

        internal static readonly string TooltipText = Localization.StringTable.dJ();

        internal static readonly string HintText = Localization.StringTable.dj();

        internal static readonly string PlaceholderText = Localization.StringTable.dK();

        internal static readonly string PromptText = Localization.StringTable.dk();

        internal static readonly string ChoiceText = Localization.StringTable.dL();

        internal static readonly string OptionText = Localization.StringTable.dl();

        internal static readonly string ToggleText = Localization.StringTable.dM();

        internal static readonly string SelectText = Localization.StringTable.dm();

        internal static readonly string ChooseText = Localization.StringTable.dN();

        internal static readonly string ConfirmText = Localization.StringTable.dn();

        internal static readonly string DeclineText = Localization.StringTable.dO();

        internal static readonly string AcceptText = Localization.StringTable.@do();

        internal static readonly string RejectText = Localization.StringTable.dP();

        internal static readonly string SkipText = Localization.StringTable.dp();

        internal static readonly string ContinueText = Localization.StringTable.dQ();

        internal static readonly string FinishText = Localization.StringTable.dq();

        internal static readonly string BeginText = Localization.StringTable.dR();

        internal static readonly string OpenText = Localization.StringTable.dr();

        internal static readonly string CloseText = Localization.StringTable.dS();

        internal static readonly string ShowText = Localization.StringTable.ds();

        internal static readonly string HideText = Localization.StringTable.dT();

        internal static readonly string EnableText = Localization.StringTable.dt();

        internal static readonly string DisableText = Localization.StringTable.dU();

        internal static readonly string AddText = Localization.StringTable.du();

        internal static readonly string RemoveText = Localization.StringTable.dV();

        internal static readonly string InsertText = Localization.StringTable.dv();

        internal static readonly string DeleteText = Localization.StringTable.dW();

        internal static readonly string ModifyText = Localization.StringTable.dw();

        internal static readonly string UpdateText = Localization.StringTable.dX();

        internal static readonly string RefreshText = Localization.StringTable.dx();

        internal static readonly string RenewText = Localization.StringTable.dY();

        internal static readonly string RestoreText = Localization.StringTable.dy();

        internal static readonly string BackupText = Localization.StringTable.dZ();

        internal static readonly string ExportText = Localization.StringTable.dz();

        private static int logLevel = 0;

        /// <summary>
        /// HideInCallstack keeps these wrappers out of the stack trace shown in the Unity console,
        /// so a log entry points at the caller rather than at Logger.
        /// </summary>
        [HideInCallstack]
        internal static void LogInfo(string message, int depth = 1)
        {
        }

        [HideInCallstack]
        internal static void LogDebug(string message, int depth = 1)
        {
        }

        [HideInCallstack]
        internal static void LogVerbose(string message, int depth = 1)
        {
        }

        /// <summary>
        /// Returns without evaluating or logging anything, whatever condition and force are passed.
        /// </summary>
        [HideInCallstack]
        internal static void LogConditional(bool condition, string title, string message, bool force = false)
        {
        }

        [HideInCallstack]
        internal static void LogEvent(App.Config.RetryPolicy policy)
        {
        }

        [HideInCallstack]
        internal static void LogNotice(string message, int depth = 1)
        {
        }

        private static void LogRaw(string category, string message)
        {
        }

        [HideInCallstack]
        internal static void LogTrace(string message, int depth = 1)
        {
        }

        [HideInCallstack]
        internal static void LogSuccess(string message, int depth = 1)
        {
        }

        [HideInCallstack]
        internal static void LogError(string message, int depth = 1)
        {
        }

        [HideInCallstack]
        internal static void LogProgress(string message, int depth = 1)
        {
        }

        [HideInCallstack]
        internal static void LogStatus(string message, int depth = 1)
        {
        }

        internal static void ClearLog()
        {
        }

        internal static void ResetLog()
        {
        }

        internal static void FlushLog()
        {
        }

        [HideInCallstack]
        internal static void LogMessage(string message)
        {
        }

        [HideInCallstack]
        internal static void LogHint(string message)
        {
        }

        /// <summary>
        /// TerrainPrompt reports its dev-mode prompt substitutions here with softWarning false.
        /// With this body empty, those reports produce no output.
        /// </summary>
        [HideInCallstack]
        internal static void LogFlagged(string message, bool softWarning = false)
        {
        }

        /// <summary>
        /// TicketSessionManager sends processor failure messages here. With this body empty, a
        /// faulted run leaves no visible trace.
        /// </summary>
        [HideInCallstack]
        internal static void LogDetail(string message)
        {
        }

        [HideInCallstack]
        internal static void LogNote(string message)
        {
        }

        [HideInCallstack]
        internal static void LogUnityInfo(string message)
        {
            // Builds the output as prefix plus separator plus message by concatenation. A null
            // message concatenates as empty text, so the prefix is still logged.
            UnityEngine.Debug.Log(DiagnosticLog.LogText2 + Localization.StringTable.BM() + message);
        }

        [HideInCallstack]
        internal static void LogUnityWarning(string message)
        {
            // Uses the same prefix scheme as LogUnityInfo, but routes through LogWarning so the
            // console entry appears at warning level.
            UnityEngine.Debug.LogWarning(DiagnosticLog.LogText2 + Localization.StringTable.BM() + message);
        }

        [HideInCallstack]
        internal static void LogUnityError(string message)
        {
            // Uses the same prefix scheme again, routed through LogError, so the entry appears at
            // error level and counts toward the console's error total.
            UnityEngine.Debug.LogError(DiagnosticLog.LogText2 + Localization.StringTable.BM() + message);
        }

        internal static void LogTicket(TicketProcessData data)
        {
        }

        internal static void LogKeyValue(string key, string value)
        {
        }

        /// <summary>
        /// Receives TicketRegeneration's serialized state, with TicketStatePath as the title.
        /// Because nothing is stored, a following ReadTicketState still finds no state and falls
        /// back to its defaults.
        /// </summary>
        internal static void LogHighlight(string title, string text)
        {
        }

        internal static void LogTriple(string prefix, string label, string value)
        {
        }

        internal static void LogAlternate(string label, string value)
        {
        }

        internal static void LogAlternateTag(string label, string value)
        {
        }

        /// <summary>
        /// Returns null for every key, so callers have to treat null as nothing stored.
        /// ReadTicketState does this: it returns TicketId null and LastEvaluationIndex 1.
        /// </summary>
        internal static string ReadSetting(string key)
        {
            return null;
        }

        /// <summary>
        /// Like ReadSetting, this and ReadDefault return null for any key, so callers need their
        /// own fallback value.
        /// </summary>
        internal static string ReadOption(string key)
        {
            return null;
        }

        internal static string ReadDefault(string key)
        {
            return null;
        }

        internal static void LogNamed(string label, string value)
        {
        }
    }
}
