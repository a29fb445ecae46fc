// A plain stand-in for the Unity host: serialized views of an object's fields (public ones and [SerializeField] ones), read and written by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public enum SerializedPropertyType
    {
        Generic = -1,
        Integer = 0,
        Boolean = 1,
        Float = 2,
        String = 3,
        Color = 4,
        ObjectReference = 5,
        LayerMask = 6,
        Enum = 7,
        Vector2 = 8,
        Vector3 = 9,
        Vector4 = 10,
        Rect = 11,
        ArraySize = 12,
        Character = 13,
        AnimationCurve = 14,
        Bounds = 15,
        Gradient = 16,
        Quaternion = 17,
        Vector2Int = 20,
        Vector3Int = 21
    }

    public class SerializedObject
    {
        internal readonly Object target;
        private bool _changed;

        public SerializedObject(Object obj)
        {
            target = obj ?? throw new ArgumentNullException(nameof(obj));
        }

        internal void Changed()
        {
            _changed = true;
        }

        /// <summary>The property before the first field; Next/NextVisible(true) enter the fields.</summary>
        public SerializedProperty GetIterator()
        {
            return new SerializedProperty(this, new List<SerializedProperty.Step>());
        }

        /// <summary>A field by its path: names joined by '.', array elements as "name.Array.data[i]" and the length as "name.Array.size".</summary>
        public SerializedProperty FindProperty(string propertyPath)
        {
            if (string.IsNullOrEmpty(propertyPath))
                return null;
            var steps = new List<SerializedProperty.Step>();
            object current = target;
            Type type = target.GetType();
            string[] parts = propertyPath.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i] == "Array" && i + 1 < parts.Length && SerializedProperty.IsList(type))
                {
                    string next = parts[++i];
                    if (next == "size")
                    {
                        steps.Add(new SerializedProperty.Step(null, -1, type));
                        return new SerializedProperty(this, steps);
                    }
                    if (!next.StartsWith("data[") || !int.TryParse(next.Substring(5).TrimEnd(']'), out int index))
                        return null;
                    Type element = SerializedProperty.ElementType(type);
                    steps.Add(new SerializedProperty.Step(null, index, element));
                    type = element;
                    continue;
                }
                FieldInfo field = SerializedProperty.Fields(type).FirstOrDefault(f => f.Name == parts[i]);
                if (field == null)
                    return null;
                steps.Add(new SerializedProperty.Step(field, 0, field.FieldType));
                type = field.FieldType;
            }
            SerializedProperty property = new SerializedProperty(this, steps);
            return property.Exists() ? property : null;
        }

        public bool ApplyModifiedProperties()
        {
            bool changed = _changed;
            _changed = false;
            if (changed)
                EditorUtility.SetDirty(target);
            return changed;
        }

    }

    public class SerializedProperty
    {
        internal sealed class Step
        {
            internal readonly FieldInfo Field;   // null for an array element (Index) or the array size (Index -1)
            internal readonly int Index;
            internal readonly Type Type;

            internal Step(FieldInfo field, int index, Type type)
            {
                Field = field;
                Index = index;
                Type = type;
            }
        }

        private readonly SerializedObject _owner;
        private List<Step> _steps;
        private bool _ended;

        internal SerializedProperty(SerializedObject owner, List<Step> steps)
        {
            _owner = owner;
            _steps = steps;
        }

        // ---- the field layout ----

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                chain.Insert(0, t);
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.GetCustomAttribute<NonSerializedAttribute>() != null)
                        continue;
                    if (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null || f.GetCustomAttribute<SerializeReference>() != null)
                        yield return f;
                }
            }
        }

        internal static bool IsList(Type type)
        {
            return type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        internal static Type ElementType(Type type)
        {
            return type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
        }

        private static SerializedPropertyType KindOf(Type type)
        {
            if (type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte) || type == typeof(uint) || type == typeof(ulong) || type == typeof(sbyte) || type == typeof(ushort))
                return SerializedPropertyType.Integer;
            if (type == typeof(bool)) return SerializedPropertyType.Boolean;
            if (type == typeof(float) || type == typeof(double)) return SerializedPropertyType.Float;
            if (type == typeof(string)) return SerializedPropertyType.String;
            if (type == typeof(char)) return SerializedPropertyType.Character;
            if (type.IsEnum) return SerializedPropertyType.Enum;
            if (typeof(Object).IsAssignableFrom(type)) return SerializedPropertyType.ObjectReference;
            if (type == typeof(Color)) return SerializedPropertyType.Color;
            if (type == typeof(LayerMask)) return SerializedPropertyType.LayerMask;
            if (type == typeof(Vector2)) return SerializedPropertyType.Vector2;
            if (type == typeof(Vector3)) return SerializedPropertyType.Vector3;
            if (type == typeof(Vector4)) return SerializedPropertyType.Vector4;
            if (type == typeof(Vector2Int)) return SerializedPropertyType.Vector2Int;
            if (type == typeof(Vector3Int)) return SerializedPropertyType.Vector3Int;
            if (type == typeof(Quaternion)) return SerializedPropertyType.Quaternion;
            if (type == typeof(Rect)) return SerializedPropertyType.Rect;
            if (type == typeof(Bounds)) return SerializedPropertyType.Bounds;
            if (type == typeof(AnimationCurve)) return SerializedPropertyType.AnimationCurve;
            return SerializedPropertyType.Generic;
        }

        private Type ValueType => _steps.Count == 0 ? _owner.target.GetType() : _steps[_steps.Count - 1].Type;

        private bool IsSize => _steps.Count > 0 && _steps[_steps.Count - 1].Field == null && _steps[_steps.Count - 1].Index < 0;

        // The children of this property, in order: fields of a class, or size then elements of an array.
        private List<List<Step>> Children()
        {
            var children = new List<List<Step>>();
            if (IsSize)
                return children;
            Type type = ValueType;
            if (_steps.Count > 0 && IsList(type))
            {
                children.Add(new List<Step>(_steps) { new Step(null, -1, type) });
                int count = (Read() as IList)?.Count ?? 0;
                for (int i = 0; i < count; i++)
                    children.Add(new List<Step>(_steps) { new Step(null, i, ElementType(type)) });
                return children;
            }
            if (_steps.Count > 0 && KindOf(type) != SerializedPropertyType.Generic)
                return children;
            if (_steps.Count > 0 && Read() == null)
                return children;
            foreach (FieldInfo f in Fields(_steps.Count == 0 ? type : (Read()?.GetType() ?? type)))
                children.Add(new List<Step>(_steps) { new Step(f, 0, f.FieldType) });
            return children;
        }

        // ---- reading and writing through the path ----

        internal bool Exists()
        {
            try
            {
                Read();
                return true;
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }
        }

        private object Read()
        {
            object value = _owner.target;
            foreach (Step step in _steps)
                value = Get(value, step);
            return value;
        }

        private static object Get(object container, Step step)
        {
            if (container == null)
                return null;
            if (step.Field != null)
                return step.Field.GetValue(container);
            IList list = (IList)container;
            if (step.Index < 0)
                return list.Count;
            if (step.Index >= list.Count)
                throw new ArgumentOutOfRangeException(nameof(step));
            return list[step.Index];
        }

        private void Write(object value)
        {
            Write(0, _owner.target, value);
            _owner.Changed();
        }

        // Structs on the path are copied, changed and stored back on the way out.
        private object Write(int i, object container, object value)
        {
            Step step = _steps[i];
            if (i == _steps.Count - 1)
                return Set(container, step, value);
            object inner = Write(i + 1, Get(container, step), value);
            return Set(container, step, inner);
        }

        private object Set(object container, Step step, object value)
        {
            if (step.Field != null)
            {
                step.Field.SetValue(container, value);
                return container;
            }
            if (step.Index < 0)
                return Resize(container, step.Type, (int)value);
            ((IList)container)[step.Index] = value;
            return container;
        }

        // A new length: an array is replaced (so the field gets set on the way out), a list changes in place.
        private static object Resize(object container, Type type, int size)
        {
            Type element = ElementType(type);
            object fill = element.IsValueType ? Activator.CreateInstance(element) : null;
            if (type.IsArray)
            {
                Array old = (Array)container ?? Array.CreateInstance(element, 0);
                Array resized = Array.CreateInstance(element, size);
                Array.Copy(old, resized, Math.Min(old.Length, size));
                for (int i = old.Length; i < size; i++)
                    resized.SetValue(old.Length > 0 ? old.GetValue(old.Length - 1) : fill, i);
                return resized;
            }
            IList list = (IList)container ?? (IList)Activator.CreateInstance(type);
            while (list.Count > size)
                list.RemoveAt(list.Count - 1);
            while (list.Count < size)
                list.Add(list.Count > 0 ? list[list.Count - 1] : fill);
            return list;
        }

        // ---- what the callers read ----

        public string name
        {
            get
            {
                if (_steps.Count == 0)
                    return string.Empty;
                Step last = _steps[_steps.Count - 1];
                return last.Field != null ? last.Field.Name : last.Index < 0 ? "size" : "data";
            }
        }

        internal string propertyPath
        {
            get
            {
                var parts = new List<string>();
                foreach (Step step in _steps)
                    parts.Add(step.Field != null ? step.Field.Name : step.Index < 0 ? "Array.size" : "Array.data[" + step.Index + "]");
                return string.Join(".", parts);
            }
        }

        // Array elements sit two levels below their array, as in Unity ("Array" then "data[i]").
        public int depth => _steps.Count == 0 ? -1 : _steps.Count - 1 + _steps.Count(s => s.Field == null);

        public SerializedPropertyType propertyType => IsSize ? SerializedPropertyType.ArraySize : KindOf(ValueType);

        public bool isArray => _steps.Count > 0 && !IsSize && IsList(ValueType);

        public bool hasVisibleChildren => Children().Count > 0;

        public int arraySize => (Read() as IList)?.Count ?? 0;

        public SerializedProperty GetArrayElementAtIndex(int index)
        {
            return new SerializedProperty(_owner, new List<Step>(_steps) { new Step(null, index, ElementType(ValueType)) });
        }

        public void InsertArrayElementAtIndex(int index)
        {
            IList list = Read() as IList;
            int count = list?.Count ?? 0;
            new SerializedProperty(_owner, new List<Step>(_steps) { new Step(null, -1, ValueType) }).Write(count + 1);
            list = (IList)Read();
            for (int i = count; i > index; i--)
                list[i] = list[i - 1];
            if (index < count)
                list[index] = list[index + 1];
        }

        public SerializedProperty Copy()
        {
            return new SerializedProperty(_owner, new List<Step>(_steps)) { _ended = _ended };
        }

        /// <summary>The property after this one and all its children (an ended property past the last).</summary>
        public SerializedProperty GetEndProperty()
        {
            SerializedProperty end = Copy();
            if (!end.NextVisible(false))
                end._ended = true;
            return end;
        }

        public static bool EqualContents(SerializedProperty x, SerializedProperty y)
        {
            if (x == null || y == null)
                return x == y;
            return x._owner == y._owner && x._ended == y._ended && (x._ended || x.propertyPath == y.propertyPath && x._steps.Count == y._steps.Count);
        }

        public bool NextVisible(bool enterChildren)
        {
            return Next(enterChildren);
        }

        private bool Next(bool enterChildren)
        {
            if (_ended)
                return false;
            if (enterChildren)
            {
                List<List<Step>> children = Children();
                if (children.Count > 0)
                {
                    _steps = children[0];
                    return true;
                }
            }
            // The next sibling here, else of the nearest parent that has one.
            while (_steps.Count > 0)
            {
                var parent = new SerializedProperty(_owner, _steps.GetRange(0, _steps.Count - 1));
                List<List<Step>> siblings = parent.Children();
                int at = siblings.FindIndex(s => SamePath(s, _steps));
                if (at >= 0 && at + 1 < siblings.Count)
                {
                    _steps = siblings[at + 1];
                    return true;
                }
                _steps = parent._steps;
            }
            _ended = true;
            return false;
        }

        private static bool SamePath(List<Step> a, List<Step> b)
        {
            if (a.Count != b.Count)
                return false;
            for (int i = 0; i < a.Count; i++)
            {
                if (a[i].Field != b[i].Field || a[i].Index != b[i].Index)
                    return false;
            }
            return true;
        }

        public int intValue
        {
            get => Convert.ToInt32(Number());
            set => Write(Convert.ChangeType(value, ValueType.IsEnum ? Enum.GetUnderlyingType(ValueType) : ValueType));
        }

        public long longValue
        {
            get => Convert.ToInt64(Number());
            set => Write(Convert.ChangeType(value, ValueType));
        }

        public float floatValue
        {
            get => Convert.ToSingle(Read());
            set => Write(Convert.ChangeType(value, ValueType));
        }

        public double doubleValue
        {
            get => Convert.ToDouble(Read());
            set => Write(Convert.ChangeType(value, ValueType));
        }

        private object Number()
        {
            object value = Read();
            return value is Enum ? Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType())) : value is LayerMask mask ? mask.value : value;
        }

        public bool boolValue
        {
            get => (bool)Read();
            set => Write(value);
        }

        public string stringValue
        {
            get => Read() as string;
            set => Write(value);
        }

        public string[] enumNames => ValueType.IsEnum ? Enum.GetNames(ValueType) : new string[0];

        public int enumValueIndex
        {
            get => ValueType.IsEnum ? Array.IndexOf(Enum.GetValues(ValueType), Read()) : -1;
            set => Write(Enum.GetValues(ValueType).GetValue(value));
        }

        public Color colorValue { get => (Color)Read(); set => Write(value); }
        public Vector2 vector2Value { get => (Vector2)Read(); set => Write(value); }
        public Vector3 vector3Value { get => (Vector3)Read(); set => Write(value); }
        public Vector4 vector4Value { get => (Vector4)Read(); set => Write(value); }
        public Vector2Int vector2IntValue { get => (Vector2Int)Read(); set => Write(value); }
        public Vector3Int vector3IntValue { get => (Vector3Int)Read(); set => Write(value); }
        public Quaternion quaternionValue { get => (Quaternion)Read(); set => Write(value); }
        public Rect rectValue { get => (Rect)Read(); set => Write(value); }
        public Bounds boundsValue { get => (Bounds)Read(); set => Write(value); }
        public AnimationCurve animationCurveValue { get => Read() as AnimationCurve; set => Write(value); }

        public Object objectReferenceValue
        {
            get => Read() as Object;
            set => Write(value);
        }
    }
}
