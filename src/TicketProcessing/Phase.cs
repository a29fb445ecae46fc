/*
 * Integer constants naming phases from Initial (0) to Closed (7), plus Undefined.
 */
namespace TicketProcessing;

internal static class Phase
{
    /// <summary>
    /// Negative, so it falls outside the 0 to 7 range.
    /// </summary>
    internal const int Undefined = -1;

    internal const int Initial = 0;

    internal const int Queued = 1;

    internal const int Started = 2;

    internal const int Waiting = 3;

    internal const int Resumed = 4;

    internal const int Finished = 5;

    internal const int Aborted = 6;

    internal const int Closed = 7;
}
