/*
 * Pairs an ObjectModificationExe, fixed at construction and required to be non-null, with a
 * replaceable EntryPriority that Diagnostics returns.
 */
using ElvoLia.Indexing;
using System;
namespace Execution
{
    internal sealed class ObjectModificationBinding
    {
        private readonly ElvoLia.ObjectModificationExe _exe;
        private EntryPriority _context;

        internal ElvoLia.ObjectModificationExe GetExe()
        {
            return _exe;
        }

        internal EntryPriority Diagnostics()
        {
            return _context;
        }

        internal void SetContext(EntryPriority context)
        {
            _context = context;
        }

        /// <summary>
        /// Forwards to the held exe, which cannot be null because the constructor rejects it.
        /// </summary>
        internal string GetExeId()
        {
            return GetExe().ExeId;
        }

        internal ObjectModificationBinding(ElvoLia.ObjectModificationExe exe, EntryPriority context)
        {
            _exe = exe ?? throw new ArgumentNullException(nameof(exe));
            SetContext(context);
        }
    }
}
