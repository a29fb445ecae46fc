/*
 * Carries the outcome of a selection lookup: a success flag, an error message and the matched
 * nodes. A new result starts failed, with an empty message and an empty list, so callers must set
 * IsSuccess themselves.
 */
using System.Collections.Generic;

namespace App.Config
{
    internal sealed class FileSearchResult
    {
        internal bool IsSuccess;
        internal string ErrorMessage;
        internal List<ElvoLia.Interactors.Commands.FileSearchNode> MatchedNodes;

        internal FileSearchResult()
        {
            IsSuccess = false;
            ErrorMessage = string.Empty;
            MatchedNodes = new List<ElvoLia.Interactors.Commands.FileSearchNode>();
        }
    }
}
