using UnityEngine;

namespace ElvoLia.UI
{
    /// <summary>
    /// Something the user dragged into the request: a scene object or a script file.
    /// </summary>
    internal class TicketReference
    {
        internal readonly GameObject gameObject;
        internal readonly string scriptPath;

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
