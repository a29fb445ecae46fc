namespace App.Factories;

/// <summary>
/// Flags enumeration of categories present in unified rules format.
/// </summary>
[System.Flags]
internal enum Capabilities
{
    /// <summary>
    /// Each member is one bit, so values combine with | and None means no categories.
    /// </summary>
    None = 0,
    Text = 1 << 0,
    Image = 1 << 1,
    Audio = 1 << 2,
    Video = 1 << 3,
    Markup = 1 << 4,
    Table = 1 << 5,
    Link = 1 << 6,
    Code = 1 << 7,
    Embed = 1 << 8
}
