/*
 * Defines an immutable set of line and column markers for a slice set and a factory that builds
 * it. The short Create fills only the start line, start column, anchor column and end line, and
 * sets the other six markers to -1. The long form passes all ten through. Describe turns the
 * markers into text and reads the three private ones through their getters.
 */
using Localization;
using UnityEngine;

namespace Common
{
    /// <summary>
    /// Holds line and column markers of a slice set.
    /// </summary>
    internal struct LineMarkers
    {
        internal readonly int StartLine;
        internal readonly int StartColumn;

        internal readonly int EndLine;
        internal readonly int EndColumn;

        internal readonly int ContextLine;
        internal readonly int ContextColumn;

        internal readonly int LengthHint;

        private readonly int _anchorLine;
        private readonly int _anchorColumn;
        private readonly int _markerLine;

        /// <summary>
        /// Yields the anchor line, or GlobalState.NoneSentinel when the field holds that sentinel;
        /// the anchor column and marker line getters follow the same pattern.
        /// </summary>
        internal int GetAnchorLine()
        {
            return (_anchorLine != TicketProcessing.GlobalState.NoneSentinel) ? _anchorLine : TicketProcessing.GlobalState.NoneSentinel;
        }

        internal int GetAnchorColumn()
        {
            return (_anchorColumn != TicketProcessing.GlobalState.NoneSentinel) ? _anchorColumn : TicketProcessing.GlobalState.NoneSentinel;
        }

        internal int GetMarkerLine()
        {
            return (_markerLine != TicketProcessing.GlobalState.NoneSentinel) ? _markerLine : TicketProcessing.GlobalState.NoneSentinel;
        }

        /// <summary>
        /// The parameters interleave the fields in an order unlike their declaration: the second
        /// argument is anchorLine, not startColumn. Callers and the factory must pass them
        /// positionally in exactly this order.
        /// </summary>
        internal LineMarkers(int startLine, int anchorLine, int startColumn, int anchorColumn, int contextLine, int markerLine, int endColumn, int contextColumn, int endLine, int lengthHint)
        {
            StartLine = startLine;
            StartColumn = startColumn;
            ContextLine = contextLine;
            EndColumn = endColumn;
            ContextColumn = contextColumn;
            EndLine = endLine;
            LengthHint = lengthHint;
            _anchorLine = anchorLine;
            _anchorColumn = anchorColumn;
            _markerLine = markerLine;
        }

        /// <summary>
        /// Concatenates ten formatted pieces in constructor-parameter order, with each StringTable
        /// entry acting as the format for one marker.
        /// </summary>
        internal string Describe()
        {
            return string.Format(StringTable.Ly(), StartLine) +
                   string.Format(StringTable.LZ(), GetAnchorLine()) +
                   string.Format(StringTable.Lz(), StartColumn) +
                   string.Format(StringTable.lA(), GetAnchorColumn()) +
                   string.Format(StringTable.la(), ContextLine) + 
                   string.Format(StringTable.lB(), GetMarkerLine()) +
                   string.Format(StringTable.lb(), EndColumn) +
                   string.Format(StringTable.lC(), ContextColumn) +
                   string.Format(StringTable.lc(), EndLine) + 
                   string.Format(StringTable.lD(), LengthHint);
        }
    }

    internal static class LineMarkerFactory
    {
        /// <summary>
        /// Example: Create(10, 4, 8, 20) gives StartLine 10, StartColumn 4, anchor column 8 and
        /// EndLine 20, with every other marker set to -1.
        /// </summary>
        internal static LineMarkers Create(int startLine, int startColumn, int anchorColumn, int endLine)
        {
            int anchorLine = -1;
            int contextLine = -1;
            int markerLine = -1;
            int endColumn = -1;
            int contextColumn = -1;
            int lengthHint = -1;

            return new LineMarkers(startLine, anchorLine, startColumn, anchorColumn, contextLine, markerLine, endColumn, contextColumn, endLine, lengthHint);
        }

        internal static LineMarkers Create(int startLine, int anchorLine, int startColumn, int anchorColumn, int contextLine, int markerLine, int endColumn, int contextColumn, int endLine, int lengthHint)
        {
            return new LineMarkers(startLine, anchorLine, startColumn, anchorColumn, contextLine, markerLine, endColumn, contextColumn, endLine, lengthHint);
        }
    }
}
