namespace TicketProcessing
{
    internal static class SessionLog
    {
        internal const string Lf = "\n";
        internal const string CrLf = "\r\n";
    }

    internal static class WebDtoNames
    {
        internal const string ForceExecutionMode = "forceExecution";
        internal const string RequestedToForceExecutionModeOnCore = "Requested to force execution mode on core.";
    }

    internal static class ElvoLiaMod
    {
        /// <summary>
        /// The game perspective and mode labels sent to the builder, and the logs of their lookup.
        /// </summary>
        internal static class ElvoLiaBaseLog
        {
            internal const string TopDownWith2DSprites = "Top-down with 2D sprites";
            internal const string EnableInnovationForAllowedContexts = "Enable innovation for allowed contexts";
            internal const string DisableInnovationWarmUpBootstrapOnly = "Disable innovation, warm-up bootstrap only";
            internal const string MsgCantResolveGamePerspectiveProjectMetaCtxMissing = "Can't resolve the game perspective: the project meta context is missing.";
            internal const string MsgCantResolveGamePerspectiveTicketCtxMissing = "Can't resolve the game perspective: the ticket context is missing.";
        }
    }
}
