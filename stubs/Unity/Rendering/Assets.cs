// Stand-in for the Unity host: audio clips, sprites, compute shaders and tiles as plain data.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public int samples { get; internal set; }
        public int channels { get; internal set; } = 1;
        public int frequency { get; internal set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        private float pixelsPerUnit = 100f;

        // The sprite's box in its own space, from the rect, the pivot and the pixels per unit.
        public Bounds bounds => new Bounds(
            new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f),
            new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));

        // pivot is given relative to the rect (0..1), as Unity takes it.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
                name = texture != null ? texture.name : string.Empty
            };
        }
    }

    public sealed class ComputeShader : Object
    {
    }
}

namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject
    {
    }

    public class Tile : TileBase
    {
        public enum ColliderType { None, Sprite, Grid }

        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public ColliderType colliderType { get; set; } = ColliderType.Sprite;
        public GameObject gameObject { get; set; }
    }
}
