/*
 * Plain holder for a popup's heading, body and two button labels.
 */
namespace App.AssetPaths
{
    internal class PopupText
    {
        internal string heading;
        internal string body;
        internal string confirmLabel;
        internal string cancelLabel;
    }
}
