using UnityEngine;

namespace ElvoLia.UI
{
    /// <summary>
    /// One reference dropped on the window for the next request: a scene object or a script by its
    /// asset path.
    /// </summary>
    internal class TicketReference
    {
        internal GameObject gameObject;
        internal string scriptPath;

        internal TicketReference(GameObject gameObject)
        {
            this.gameObject = gameObject;
        }

        internal TicketReference(string scriptPath)
        {
            this.scriptPath = scriptPath;
        }
    }
}
