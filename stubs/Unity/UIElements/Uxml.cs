// A stand-in for the Unity host: UXML trees and USS sheets read from their files, and the attributes that mark custom elements.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class UxmlElementAttribute : Attribute
    {
        public UxmlElementAttribute() { }
        public UxmlElementAttribute(string name) { this.name = name; }
        public string name { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class UxmlAttributeAttribute : Attribute
    {
        public UxmlAttributeAttribute() { }
        public UxmlAttributeAttribute(string name) { this.name = name; }
        public string name { get; }
    }

    /// <summary>
    /// A style sheet; its USS text is kept as read, no rule is applied.
    /// </summary>
    public class StyleSheet : ScriptableObject
    {
        public string text { get; internal set; }
        internal string AssetPath { get; set; }

        internal static StyleSheet FromFile(string file)
        {
            return new StyleSheet { text = File.ReadAllText(file), AssetPath = file, name = Path.GetFileNameWithoutExtension(file) };
        }
    }

    /// <summary>
    /// A UXML tree: each clone builds new elements from the file's markup. Tags name the element
    /// type with or without a namespace prefix; custom elements are the [UxmlElement] classes found
    /// by name in the loaded assemblies.
    /// </summary>
    public class VisualTreeAsset : ScriptableObject
    {
        private XElement _root;
        private string _file;

        internal static VisualTreeAsset FromFile(string file)
        {
            return FromText(File.ReadAllText(file), file);
        }

        internal static VisualTreeAsset FromText(string uxml, string file)
        {
            return new VisualTreeAsset { _root = XDocument.Parse(uxml).Root, _file = file, name = Path.GetFileNameWithoutExtension(file ?? string.Empty) };
        }

        public void CloneTree(VisualElement target)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            foreach (XElement child in _root.Elements())
                AddElement(child, target);
        }

        private void AddElement(XElement x, VisualElement parent)
        {
            string tag = x.Name.LocalName;
            if (tag == "Style")
            {
                string src = (string)x.Attribute("src");
                if (!string.IsNullOrEmpty(src) && _file != null)
                {
                    string path = Path.Combine(Path.GetDirectoryName(_file) ?? string.Empty, src);
                    if (File.Exists(path))
                        parent.styleSheets.Add(StyleSheet.FromFile(path));
                }
                return;
            }
            if (tag == "Template")
                return;

            VisualElement element = Create(tag);
            foreach (XAttribute a in x.Attributes())
            {
                if (!a.IsNamespaceDeclaration)
                    SetAttribute(element, a.Name.LocalName, a.Value);
            }
            parent.Add(element);
            foreach (XElement child in x.Elements())
                AddElement(child, element);
        }

        private static readonly Dictionary<string, Type> KnownTypes = new Dictionary<string, Type>();

        private static VisualElement Create(string tag)
        {
            Type type = FindType(tag);
            if (type == null)
                throw new InvalidOperationException("Unknown UXML element: " + tag);
            return (VisualElement)Activator.CreateInstance(type, true);
        }

        private static Type FindType(string tag)
        {
            if (KnownTypes.TryGetValue(tag, out Type known))
                return known;
            string simple = tag.Substring(tag.LastIndexOf('.') + 1);
            Type found = null;
            foreach (Type t in UnityEditor.EditorApplication.LoadedTypes())
            {
                if (!typeof(VisualElement).IsAssignableFrom(t) || t.IsAbstract)
                    continue;
                bool stock = t.Assembly == typeof(VisualElement).Assembly;
                var mark = t.GetCustomAttribute<UxmlElementAttribute>();
                if (!stock && mark == null)
                    continue;
                string uxmlName = mark?.name ?? t.Name;
                if (t.FullName == tag || uxmlName == tag || (uxmlName == simple && (found == null || !stock)))
                    found = t;
            }
            KnownTypes[tag] = found;
            return found;
        }

        private static void SetAttribute(VisualElement e, string attr, string value)
        {
            switch (attr)
            {
                case "name":
                    e.name = value;
                    return;
                case "class":
                    foreach (string c in value.Split(new[] { ' ', '\t', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                        e.AddToClassList(c);
                    return;
                case "tooltip":
                    e.tooltip = value;
                    return;
                case "picking-mode":
                    e.pickingMode = (PickingMode)Enum.Parse(typeof(PickingMode), value, true);
                    return;
                case "focusable":
                    e.focusable = bool.Parse(value);
                    return;
                case "enabled":
                    e.SetEnabled(bool.Parse(value));
                    return;
                case "style":
                    // Inline styles are not applied; only display:none is kept, so hidden parts stay hidden.
                    foreach (string decl in value.Split(';'))
                    {
                        string[] kv = decl.Split(':');
                        if (kv.Length == 2 && kv[0].Trim() == "display")
                            e.style.display = kv[1].Trim() == "none" ? DisplayStyle.None : DisplayStyle.Flex;
                    }
                    return;
            }

            // Other attributes set the member of the same name: "low-value" sets lowValue.
            string member = ToMemberName(attr);
            PropertyInfo p = e.GetType().GetProperty(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (p == null || !p.CanWrite)
            {
                p = e.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                    .FirstOrDefault(q => q.CanWrite && q.GetCustomAttribute<UxmlAttributeAttribute>()?.name == attr);
            }
            if (p == null || !p.CanWrite)
                return;
            p.SetValue(e, Convert(value, p.PropertyType));
        }

        private static string ToMemberName(string attr)
        {
            string[] parts = attr.Split('-');
            return parts[0] + string.Concat(parts.Skip(1).Select(s => s.Length == 0 ? s : char.ToUpperInvariant(s[0]) + s.Substring(1)));
        }

        private static object Convert(string value, Type type)
        {
            if (type == typeof(string))
                return value;
            if (type.IsEnum)
                return Enum.Parse(type, value.Replace("-", string.Empty), true);
            if (type == typeof(Vector3))
            {
                float[] v = value.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return new Vector3(v[0], v[1], v[2]);
            }
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
