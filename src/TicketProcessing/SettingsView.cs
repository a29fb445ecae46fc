/*
 * Read-only wrapper that exposes each GlobalsData flag as a property over a private copy taken at
 * construction.
 */
using ElvoLia;
using ElvoLia.Database.Data;

namespace TicketProcessing
{
    internal sealed class SettingsView
    {
        private readonly GlobalsData data;
        internal bool DevMode
        {
            get { return data.DevMode; }
        }
        internal bool GenerationSourceLogs
        {
            get { return data.GenerationSourceLogs; }
        }
        internal TicketRegenerationMode RegenerationMode
        {
            get { return data.RegenerationMode; }
        }
        internal bool LocalUrl
        {
            get { return data.LocalUrl; }
        }
        internal bool ForceFullMode
        {
            get { return data.ForceFullMode; }
        }
        internal bool InspectDatabaseMode
        {
            get { return data.InspectDatabaseMode; }
        }
        internal bool NoAuthenticationMode
        {
            get { return data.NoAuthenticationMode; }
        }
        internal bool TryClearLogsOnStart
        {
            get { return data.TryClearLogsOnStart; }
        }
        internal bool UseMockNewModelGen
        {
            get { return data.UseMockNewModelGen; }
        }
        internal bool SkipIndexing
        {
            get { return data.SkipIndexing; }
        }
        internal bool IncludeEvaluationAndAutorun
        {
            get { return data.IncludeEvaluationAndAutorun; }
        }
        internal bool PrintConfig
        {
            get { return data.PrintConfig; }
        }
        /// <summary>
        /// Clones its input, with null replaced by a fresh GlobalsData, so the caller's object is
        /// never touched. The copy is then reset, so every property reads its default: DevMode is
        /// false even when the input had DevMode true, and IncludeEvaluationAndAutorun is true.
        /// </summary>
        internal SettingsView(GlobalsData system)
        {
            data = system ?? new GlobalsData();
            data = data.Clone();
            GlobalsData.ResetToDefaults(data);
        }
    }
}
