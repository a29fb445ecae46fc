/*
 * Holds one node entry parsed from a project text section before it is applied to the node map;
 * its lists start empty.
 */
using System.Collections.Generic;

namespace AnimatorExport
{
    class NodeRecord
    {
        internal string DisplayName = string.Empty;
        internal string NodeId = string.Empty;
        internal List<string> Scripts = new List<string>();
        internal string Description = string.Empty;
        internal List<string> Dependencies = new List<string>();
    }
}
