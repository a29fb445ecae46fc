/*
 * Writes one detail-level log entry, a fixed message looked up in the string table, each time the
 * method is called.
 */
using System.Collections.Generic;
using Localization;
using ElvoLia.Indexing;
using TicketProcessing;

namespace Common;

internal static class UnsupportedLogger
{
    internal static void LogUnsupported(List<ExpandClassTarget> ExpandClass, List<ClassSnapshotsPointer> ClassSnapshots, List<string> fileIntegrity, List<DiscardSourceViewTarget> discardClasses, int payloadTokenCeiling, Dictionary<string, string> fileTextByPath)
    {
        Logger.LogDetail(StringTable.Mg());
    }
}
