/*
 * Tracks estimated line positions for eight numbered slots as line edits are recorded. Each edit
 * adds its line delta to a Fenwick tree at its end line. It also pushes back the ends of recorded
 * slots that start after that line. Recorded slots answer from their own start and end, while
 * unrecorded ones fall back to the LineMarkers defaults plus the accumulated deltas.
 */
using System;
using App.Config;
using Localization;

namespace Common;

internal sealed class SlotCostTracker
{
    private const int SlotCount = 8;
    private readonly FenwickTree costs;
    internal readonly LineMarkers Defaults;
    private readonly bool[] hasSlot = new bool[SlotCount];
    private readonly int[] slotStart = new int[SlotCount];
    private readonly int[] slotEnd = new int[SlotCount];

    internal SlotCostTracker(int totalBudget, LineMarkers rawComponentCaps)
    {
        // The tree spans positions 1 to totalBudget + 2; an edit line beyond that is clamped by
        // FenwickTree.Add and its delta dropped.
        this.costs = new FenwickTree(totalBudget + 2);
        this.Defaults = rawComponentCaps;
        for (int index = 0; index < SlotCount; ++index)
        {
            this.hasSlot[index] = false;
            this.slotStart[index] = this.GetDefaultStart(index);
            this.slotEnd[index] = TicketProcessing.GlobalState.NoneSentinel;
        }
    }

    /// <summary>
    /// Maps a slot index to its default start: 0 StartColumn, 1 StartLine, 3 ContextLine, 7
    /// ContextColumn, and 2 and 4 to 6 EndLine, each through OrEndLine; any other index gets 1.
    /// </summary>
    private int GetDefaultStart(int cmd)
    {
        if (cmd != 1)
        {
            if (cmd == 0)
                return this.OrEndLine(this.Defaults.StartColumn);
            if (cmd == 3)
                return this.OrEndLine(this.Defaults.ContextLine);
            if (cmd == 2 || cmd == 4 || cmd == 5 || cmd == 6)
                return this.OrEndLine(this.Defaults.EndLine);
            if (cmd != 7)
                return 1;
            return this.OrEndLine(this.Defaults.ContextColumn);
        }
        return this.OrEndLine(this.Defaults.StartLine);
    }

    /// <summary>
    /// Falls back from a sentinel marker to EndLine, then to 1, so the result is never the
    /// sentinel.
    /// </summary>
    private int OrEndLine(int raw)
    {
        if (raw != TicketProcessing.GlobalState.NoneSentinel)
            return raw;
        if (this.Defaults.EndLine != TicketProcessing.GlobalState.NoneSentinel)
            return this.Defaults.EndLine;
        return 1;
    }

    internal void Record(SliceRewriter.SliceEdit cmp)
    {
        // An edit without an end line is charged at position 1, so its delta counts toward every
        // prefix sum.
        int token = cmp.EndLine != TicketProcessing.GlobalState.NoneSentinel ? cmp.EndLine : 1;
        int val = cmp.LineDelta;
        this.costs.Add(token, val);
        if (val != 0)
        {
            for (int index = 0; index < SlotCount; ++index)
            {
                if (this.hasSlot[index])
                {
                    if (this.slotStart[index] > token)
                        this.slotEnd[index] += val;
                }
            }
        }
        // Symbol types outside 0 to 7 still shift positions but never claim a slot.
        if (cmp.SymbolType < 0 || cmp.SymbolType >= SlotCount)
            return;
        int maxVal = cmp.LineCount;
        // Start and end only grow here, so a smaller line or count never pulls a slot back.
        this.slotEnd[cmp.SymbolType] = Math.Max(this.slotEnd[cmp.SymbolType], maxVal);
        this.slotStart[cmp.SymbolType] = Math.Max(this.slotStart[cmp.SymbolType], token);
        this.hasSlot[cmp.SymbolType] = true;
    }

    /// <summary>
    /// Out-of-range ranks get EndLine and recorded slots give their start. Otherwise slots 2, 4, 5,
    /// 6 and unknown ranks give LengthHint, and the rest take the first non-sentinel candidate, or
    /// 1 via FirstSet.
    /// </summary>
    internal int EstimateSlot(int rank)
    {
        if (rank < 0 || rank >= SlotCount)
            return this.Defaults.EndLine;
        if (this.hasSlot[rank])
            return this.slotStart[rank];
        switch (rank)
        {
            case 1:
                return FirstSet(new int[4]
                {
                    this.Defaults.StartLine,
                    this.Defaults.GetMarkerLine(),
                    this.Defaults.GetAnchorColumn(),
                    this.Defaults.EndLine
                });
            case 2:
            case 4:
            case 5:
            case 6:
                return this.Defaults.LengthHint;
            case 3:
                return FirstSet(new int[3]
                {
                    this.Defaults.ContextLine,
                    this.Defaults.ContextLine,
                    this.Defaults.EndLine
                });
            case 7:
                return FirstSet(new int[4]
                {
                  this.Defaults.ContextColumn,
                  this.Defaults.GetMarkerLine(),
                  this.Defaults.GetAnchorColumn(),
                  this.Defaults.EndLine
                });
            case 0:
                return FirstSet(new int[2]
                {
                  this.Defaults.StartColumn,
                  this.Defaults.EndLine
                });
            default:
                return this.Defaults.LengthHint;
        }
    }

    internal int EstimateLimit(int item)
    {
        if (item < 0 || item >= SlotCount)
            return this.Defaults.EndLine;
        if (this.hasSlot[item])
            return this.slotEnd[item] + 1;
        // For an unrecorded slot the limit is its start plus the deltas at or before it, minus
        // one, so start 10 with deltas summing to 4 gives 13.
        int start = this.EstimateSlot(item);
        return start + this.SumUpTo(start) - 1;
    }

    internal int SumUpTo(int tokenEstimate)
    {
        return this.costs.PrefixSum(tokenEstimate);
    }

    public override string ToString()
    {
        var builder = new System.Text.StringBuilder();
        builder.AppendLine(StringTable.MF());
        builder.AppendLine(StringTable.Mf() + this.Defaults.Describe());
        builder.AppendLine(StringTable.MG() + this.SumUpTo(this.Defaults.LengthHint).ToString());
        builder.Append('}');
        return builder.ToString();
    }

    private static int FirstSet(params int[] candidates)
    {
        foreach (int candidate in candidates)
        {
            if (candidate != TicketProcessing.GlobalState.NoneSentinel)
                return candidate;
        }
        return 1;
    }
}
