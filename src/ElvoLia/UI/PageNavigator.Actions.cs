using ElvoLia.Tickets;
using UnityEngine;

namespace ElvoLia.UI
{
    internal static partial class PageNavigator
    {
        /// <summary>
        /// The text of an action's target button: the current name of the target object when the
        /// ticket's registry still finds it, otherwise the target name stored in the action's label.
        /// </summary>
        internal static string BuildActionLabel(NimbleAction action, Ticket ticket)
        {
            GameObject target = string.IsNullOrEmpty(action.targetGameObjectId) ? null : ticket?.registry?.FindGameObject(action.targetGameObjectId);
            return target != null ? target.name : action.label.targetName;
        }
    }
}
