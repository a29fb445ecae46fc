namespace Execution
{
    /// <summary>
    /// Counts the edits made to the project's ticket store since the editor started.
    /// </summary>
    internal static class ActionCounter
    {
        private static int _count;

        internal static void Increment()
        {
            _count++;
        }
    }
}
