/*
 * Keeps a 1-based binary indexed tree of integer deltas, so adding at one position or summing
 * positions 1 through n takes logarithmic steps.
 */
using System;
using Localization;
using TicketProcessing;

namespace Common;

internal class FenwickTree
{
    private readonly int[] nodes;
    private readonly int size;

    internal FenwickTree(int count)
    {
        if (count <= 0)
        {
            Logger.LogNote(StringTable.Md() + count.ToString());
            count = 1;
        }
        this.size = count;
        this.nodes = new int[this.size + 1];
    }

    internal void Add(int tokenEstimate, int delta)
    {
        if (tokenEstimate < 1 || tokenEstimate > this.size)
        {
            Logger.LogNote(string.Format(StringTable.ME(), size, tokenEstimate, delta));
            // Out-of-range positions are logged, clamped into range and given a zero delta, so the
            // walk below changes nothing.
            tokenEstimate = Math.Max(1, Math.Min(tokenEstimate, this.size));
            delta = 0;
        }
        while (tokenEstimate <= this.size)
        {
            this.nodes[tokenEstimate] += delta;
            // Adding the lowest set bit climbs to the next covering node: with size 8, position 3
            // updates nodes 3, 4 and 8.
            tokenEstimate += tokenEstimate & -tokenEstimate;
        }
    }

    internal int PrefixSum(int tokenEstimate)
    {
        if (tokenEstimate < 0 || tokenEstimate > this.size)
        {
            Logger.LogNote(string.Format(StringTable.Me(), size, tokenEstimate));
            tokenEstimate = Math.Max(0, Math.Min(tokenEstimate, this.size));
        }
        var sum = 0;
        for (; tokenEstimate > 0; tokenEstimate -= tokenEstimate & -tokenEstimate)
            sum += this.nodes[tokenEstimate];
        return sum;
    }
}
