using System;
using ElvoLia;
using UnityEngine;

namespace App.AssetPaths
{
    /// <summary>
    /// The operation a command header asks for. A header naming none is a change of the target
    /// when the target exists, else its creation.
    /// </summary>
    internal static class OperationTypeParser
    {
        internal static OperationType ParseOperation(string header, GameObject target)
        {
            string text = header ?? string.Empty;
            if (Contains(text, "delete_after_cut") || Contains(text, "deleteaftercut"))
                return OperationType.DELETE_AFTER_CUT;
            if (Contains(text, "delete") || Contains(text, "remove"))
                return OperationType.DELETE;
            if (Contains(text, "create") || Contains(text, "new"))
                return OperationType.CREATE;
            if (Contains(text, "modify") || Contains(text, "update") || Contains(text, "set"))
                return OperationType.MODIFY;
            return target != null ? OperationType.MODIFY : OperationType.CREATE;
        }

        private static bool Contains(string text, string word) => text.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0;
    }
}
