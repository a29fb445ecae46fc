/*
 * Downloads image bytes from a URL and decodes them into a Unity texture, returning null on any
 * failure. One string-table value skips the network and yields a flat, semi-transparent gray
 * placeholder.
 */
namespace Execution
{
  using System;

  using UnityEngine;
  using UnityEngine.Networking;
  using UnityEngine.UIElements;
  using System.Linq;

  using UnityEditor;
  internal class TextureLoader
  {
    internal TextureLoader()
    {
    }

    internal async System.Threading.Tasks.Task<Texture2D> LoadTextureAsync(string url)
    {
      // The comparison ignores case, so differently cased input still selects the placeholder.
      if (string.Equals(url, global::Localization.StringTable.Zf(), StringComparison.OrdinalIgnoreCase))
      {
        var placeholder = new Texture2D(256, 256, TextureFormat.RGBA32, false);
        // One color per pixel, which is 256 × 256 = 65,536 entries.
        Color[] colors = Enumerable.Repeat(new Color(0.2f, 0.2f, 0.2f, 0.7f), placeholder.width * placeholder.height).ToArray();
        placeholder.SetPixels(colors);
        placeholder.Apply(false, false);

        return placeholder;
      }

      var httpClient = new System.Net.Http.HttpClient();

      try
      {
        var bytes = await httpClient.GetByteArrayAsync(url);
        if (bytes == null || bytes.Length == 0)
        {
          return null;
        }

        // The 2×2 size only starts things off, because LoadImage resizes the texture to the
        // decoded image.
        Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
        if (!texture.LoadImage(bytes))
        {
          return null;
        }

        texture.name = global::Localization.StringTable.ZG();
        texture.Apply(false, false);
        return texture;
      }
      catch
      {
        // Network and decode exceptions are swallowed, so callers only ever see null.
        return null;
      }
    }
  }
}
