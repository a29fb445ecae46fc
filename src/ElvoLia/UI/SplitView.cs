/*
 * Declares a two-pane split view that can be used in UXML and adds no behaviour of its own.
 */
using UnityEngine.UIElements;

namespace ElvoLia.UI
{
    [UxmlElement]
    public partial class SplitView : TwoPaneSplitView
    {
        public SplitView()
        {
        }
    }
}
