/*
 * Carries an integer result code plus two flags, and classifies codes as failure or pending.
 */
namespace Execution
{
    internal class OperationResult
    {
        /// <summary>
        /// NoAssignmentCode and PassCode are public so callers can compare against returned int
        /// codes.
        /// </summary>
        internal const int NoAssignmentCode = 1999;
        internal const int PassCode = 2000;
        private const int UpdatesFailedCode = 2003;

        private readonly int _resultCode;
        private readonly bool _ignorePrev;
        private readonly bool _skipCleanup;

        internal int GetCode() => _resultCode;
        /// <summary>
        /// IsRetryable returns _ignorePrev, and RequiresRefresh returns _skipCleanup.
        /// </summary>
        internal bool IsRetryable() => _ignorePrev;
        internal bool RequiresRefresh() => _skipCleanup;

        /// <summary>
        /// Only UpdatesFailedCode is a failure; pass, pending and no-assignment results are not.
        /// </summary>
        internal bool IsFailure() => GetCode() == UpdatesFailedCode;

        internal bool IsPending() => GetCode() == 2002 
                                     || GetCode() == 2001;

        internal OperationResult(int resultCode, bool ignorePrev = false, bool skipCleanUp = false)
        {
            _resultCode = resultCode;
            _ignorePrev = ignorePrev;
            _skipCleanup = skipCleanUp;
        }

        /// <summary>
        /// Rejected carries PassCode, so IsFailure is false for it; it differs from Succeeded only
        /// in RequiresRefresh.
        /// </summary>
        internal static readonly OperationResult Rejected = new OperationResult(PassCode);
        internal static readonly OperationResult NotApplicable = new OperationResult(NoAssignmentCode);
        internal static readonly OperationResult Succeeded = new OperationResult(PassCode, skipCleanUp: true);

    }
}
