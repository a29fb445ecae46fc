namespace ElvoLia.Unity
{
    /// <summary>
    /// The second reader of hidden strings. It decodes nothing: the text comes back as it is written.
    /// </summary>
    internal static class EditorCore
    {
        internal static string a(string hidden)
        {
            return hidden;
        }
    }
}
