// Stand-in for the Unity host: materials as a shader name with named property values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _byName = new Dictionary<string, Shader>();

        private Shader(string name) { this.name = name; }

        // Every shader name is known to the stand-in: the same name gives the same shader.
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (!_byName.TryGetValue(name, out var shader) || shader == null) _byName[name] = shader = new Shader(name);
            return shader;
        }

        // The stand-in's shaders all declare the common colour and texture slots.
        internal static readonly HashSet<string> CommonProperties = new HashSet<string>
        {
            "_Color", "_MainTex", "_BaseMap", "_BumpMap", "_MetallicGlossMap", "_EmissionMap", "_EmissionColor"
        };
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly HashSet<string> _keywords = new HashSet<string>();

        // The renderer that made this copy for itself through Renderer.material(s).
        internal Renderer _owner;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : string.Empty; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _values = new Dictionary<string, object>(source._values);
            _keywords = new HashSet<string>(source._keywords);
        }

        public Shader shader { get; set; }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        // A property exists when the shader declares it or once it has been set on the material.
        public bool HasProperty(string name) => name != null && ((shader != null && Shader.CommonProperties.Contains(name)) || _values.ContainsKey(name));

        private T Get<T>(string name, T fallback) => name != null && _values.TryGetValue(name, out var v) && v is T t ? t : fallback;

        public Color GetColor(string name) => Get(name, Color.white);
        public void SetColor(string name, Color value) => _values[name] = value;
        public void SetFloat(string name, float value) => _values[name] = value;
        public Vector4 GetVector(string name) => Get(name, default(Vector4));
        public void SetVector(string name, Vector4 value) => _values[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        public void SetTexture(string name, Texture value) => _values[name] = value;
        public string[] GetTexturePropertyNames() =>
            new[] { "_MainTex", "_BaseMap", "_BumpMap", "_MetallicGlossMap", "_EmissionMap" }.Where(n => shader != null)
                .Concat(_values.Where(kv => kv.Value is Texture).Select(kv => kv.Key)).Distinct().ToArray();

        public void EnableKeyword(string keyword) => _keywords.Add(keyword);
        public bool IsKeywordEnabled(string keyword) => _keywords.Contains(keyword);
    }
}
