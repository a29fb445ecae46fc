// A stand-in for the Unity host: finding elements by name, class and type.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public struct UQueryBuilder<T> where T : VisualElement
    {
        private readonly VisualElement _root;
        private readonly string _name;
        private readonly string[] _classes;

        internal UQueryBuilder(VisualElement root, string name, string[] classes)
        {
            _root = root;
            _name = name;
            _classes = classes;
        }

        private IEnumerable<T> Matches()
        {
            var stack = new Stack<VisualElement>();
            if (_root != null)
                stack.Push(_root);
            while (stack.Count > 0)
            {
                VisualElement e = stack.Pop();
                if (e is T t && Matches(e))
                    yield return t;
                for (int i = e.hierarchy.childCount - 1; i >= 0; i--)
                    stack.Push(e.hierarchy[i]);
            }
        }

        private bool Matches(VisualElement e)
        {
            if (!string.IsNullOrEmpty(_name) && e.name != _name)
                return false;
            if (_classes != null)
            {
                foreach (string c in _classes)
                {
                    if (!string.IsNullOrEmpty(c) && !e.ClassListContains(c))
                        return false;
                }
            }
            return true;
        }

        public List<T> ToList() => new List<T>(Matches());

        public void ForEach(Action<T> funcCall)
        {
            foreach (T e in ToList())
                funcCall(e);
        }

        public T First()
        {
            foreach (T e in Matches())
                return e;
            return null;
        }

    }

    public static class UQueryExtensions
    {
        public static T Q<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement
        {
            return new UQueryBuilder<T>(e, name, className == null ? null : new[] { className }).First();
        }

        public static T Q<T>(this VisualElement e, string name, params string[] classes) where T : VisualElement
        {
            return new UQueryBuilder<T>(e, name, classes).First();
        }

        public static VisualElement Q(this VisualElement e, string name = null, string className = null)
        {
            return e.Q<VisualElement>(name, className);
        }

        public static VisualElement Q(this VisualElement e, string name, params string[] classes)
        {
            return e.Q<VisualElement>(name, classes);
        }

        public static UQueryBuilder<T> Query<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement
        {
            return new UQueryBuilder<T>(e, name, className == null ? null : new[] { className });
        }

        public static UQueryBuilder<T> Query<T>(this VisualElement e, string name, params string[] classes) where T : VisualElement
        {
            return new UQueryBuilder<T>(e, name, classes);
        }

        public static UQueryBuilder<VisualElement> Query(this VisualElement e, string name = null, string className = null)
        {
            return e.Query<VisualElement>(name, className);
        }
    }
}
