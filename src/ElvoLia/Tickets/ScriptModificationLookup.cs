using System;
using System.Collections.Generic;
using System.IO;

namespace ElvoLia.Tickets
{
    /// <summary>
    /// An index of a ticket's script modifications by script name (without extension, any case)
    /// and by modification id, rebuilt whenever the list it was built from is another list or has
    /// another length. The first modification of a name wins.
    /// </summary>
    internal sealed class ScriptModificationLookup
    {
        private readonly Dictionary<string, ScriptModification> _byName = new Dictionary<string, ScriptModification>(StringComparer.OrdinalIgnoreCase);
        private List<ScriptModification> _indexed;
        private int _indexedCount = -1;

        internal ScriptModificationLookup()
        {
        }

        /// <summary>
        /// The modification of the script (by name or id), or null.
        /// </summary>
        internal ScriptModification Ensure(List<ScriptModification> modifications, string scriptName)
        {
            if (!ReferenceEquals(modifications, _indexed) || (modifications?.Count ?? -1) != _indexedCount)
            {
                _byName.Clear();
                foreach (ScriptModification modification in modifications ?? new List<ScriptModification>())
                {
                    if (modification != null && !string.IsNullOrEmpty(modification.ScriptName))
                    {
                        _byName.TryAdd(Key(modification.ScriptName), modification);
                    }

                    if (modification != null && !string.IsNullOrEmpty(modification.ScriptModificationId))
                    {
                        _byName.TryAdd(modification.ScriptModificationId, modification);
                    }
                }

                _indexed = modifications;
                _indexedCount = modifications?.Count ?? -1;
            }

            if (string.IsNullOrEmpty(scriptName))
            {
                return null;
            }

            _byName.TryGetValue(Key(scriptName), out ScriptModification found);
            return found;
        }

        /// <summary>
        /// The id of the script's modification, or null.
        /// </summary>
        internal string NormalizedContextString(List<ScriptModification> modifications, string scriptName)
        {
            return Ensure(modifications, scriptName)?.ScriptModificationId;
        }

        private static string Key(string scriptName)
        {
            return Path.GetFileNameWithoutExtension(scriptName.Trim());
        }
    }
}
