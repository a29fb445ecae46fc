// Stand-in for the Unity host: textures hold real pixel arrays (row 0 at the bottom); rendering only clears.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, R8 = 63 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }

    public class Texture : Object
    {
        internal Color[] _pixels = new Color[0];
        internal int _width;
        internal int _height;

        public int width => _width;
        public int height => _height;

        internal void Resize(int w, int h)
        {
            var pixels = new Color[Math.Max(0, w) * Math.Max(0, h)];
            for (int y = 0; y < Math.Min(h, _height); y++)
                for (int x = 0; x < Math.Min(w, _width); x++)
                    pixels[y * w + x] = _pixels[y * _width + x];
            _pixels = pixels;
            _width = w;
            _height = h;
        }

        internal void Fill(Color color)
        {
            for (int i = 0; i < _pixels.Length; i++) _pixels[i] = color;
        }

        internal Color Sample(float u, float v)
        {
            if (_width == 0 || _height == 0) return Color.clear;
            int x = Math.Min(_width - 1, Math.Max(0, (int)(u * _width)));
            int y = Math.Min(_height - 1, Math.Max(0, (int)(v * _height)));
            return _pixels[y * _width + x];
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            format = textureFormat;
            Resize(width, height);
        }

        public TextureFormat format { get; private set; }

        public Color GetPixel(int x, int y) => _pixels[Wrap(y, _height) * _width + Wrap(x, _width)];
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < _width && y < _height) _pixels[y * _width + x] = color; }
        public Color[] GetPixels() => (Color[])_pixels.Clone();
        public Color[] GetPixels(int miplevel) => GetPixels();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    block[j * blockWidth + i] = _pixels[(y + j) * _width + x + i];
            return block;
        }

        public Color32[] GetPixels32()
        {
            var result = new Color32[_pixels.Length];
            for (int i = 0; i < result.Length; i++) result[i] = _pixels[i];
            return result;
        }

        public Color32[] GetPixels32(int miplevel) => GetPixels32();

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != _pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            _pixels = (Color[])colors.Clone();
        }

        public void SetPixels(Color[] colors, int miplevel) => SetPixels(colors);

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != _pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < colors.Length; i++) _pixels[i] = colors[i];
        }

        public void SetPixels32(Color32[] colors, int miplevel) => SetPixels32(colors);

        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        // Copies a rectangle of the active render texture into this texture at (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var from = RenderTexture.active;
            if (from == null) throw new InvalidOperationException("ReadPixels needs an active RenderTexture");
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                {
                    int fx = sx + i, fy = sy + j;
                    if (fx < 0 || fy < 0 || fx >= from._width || fy >= from._height) continue;
                    SetPixel(destX + i, destY + j, from._pixels[fy * from._width + fx]);
                }
        }

        // The pixels as RGBA bytes, top row first (the order image files use).
        internal byte[] ToRgbaTopDown()
        {
            var bytes = new byte[_width * _height * 4];
            for (int y = 0; y < _height; y++)
                for (int x = 0; x < _width; x++)
                {
                    Color32 c = _pixels[(_height - 1 - y) * _width + x];
                    int o = (y * _width + x) * 4;
                    bytes[o] = c.r; bytes[o + 1] = c.g; bytes[o + 2] = c.b; bytes[o + 3] = c.a;
                }
            return bytes;
        }

        internal void FromRgbaTopDown(byte[] bytes, int w, int h)
        {
            _pixels = new Color[w * h];
            _width = w;
            _height = h;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int o = (y * w + x) * 4;
                    _pixels[(h - 1 - y) * w + x] = new Color32(bytes[o], bytes[o + 1], bytes[o + 2], bytes[o + 3]);
                }
        }

        private static int Wrap(int v, int size) => size == 0 ? 0 : Math.Min(size - 1, Math.Max(0, v));
    }

    // PNG/JPG reading (StbImageSharp) and writing (StbImageWriteSharp).
    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data) => LoadImage(tex, data, false);

        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (tex == null || data == null || data.Length == 0) return false;
            ImageResult image;
            try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            tex.FromRgbaTopDown(image.Data, image.Width, image.Height);
            return true;
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            using var stream = new MemoryStream();
            new ImageWriter().WritePng(tex.ToRgbaTopDown(), tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.depth = depth;
            this.format = format;
            Resize(width, height);
        }

        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;

        // The pixel buffer exists from construction; Create has nothing left to do.
        public bool Create() => true;
        public void Release() => Fill(Color.clear);
    }

    public static class Graphics
    {
        // Copies source into dest, scaled by nearest sampling. The material's shader is not run.
        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, (Material)null);

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            var target = dest;
            if (target == null || source == null) return;
            for (int y = 0; y < target._height; y++)
                for (int x = 0; x < target._width; x++)
                    target._pixels[y * target._width + x] = source.Sample((x + 0.5f) / target._width, (y + 0.5f) / target._height);
        }
    }
}
