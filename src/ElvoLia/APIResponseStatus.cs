namespace ElvoLia
{
    /// <summary>
    /// The status a response's ticket has when it succeeded.
    /// </summary>
    internal static class APIResponseStatus
    {
        internal const ElvoLia.Tickets.TicketStatus Success = ElvoLia.Tickets.TicketStatus.DONE;
    }
}
