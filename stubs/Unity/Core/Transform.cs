// A plain stand-in for the Unity host: transforms, with a real parent/child hierarchy and real local/world math.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public partial class Transform : Component, IEnumerable
    {
        /// <summary>
        /// The host keeps a transform's state natively, so none of it shows as a managed field when
        /// the plug-in lists a component's fields by reflection: it lives in this side table.
        /// </summary>
        private sealed class State
        {
            internal Transform parent;
            internal readonly List<Transform> children = new List<Transform>();
            internal Vector3 localPosition = Vector3.zero;
            internal Quaternion localRotation = Quaternion.identity;
            internal Vector3 localScale = Vector3.one;
        }

        private static readonly ConditionalWeakTable<Transform, State> s_State = new ConditionalWeakTable<Transform, State>();

        private State state => s_State.GetValue(this, _ => new State());

        internal Transform m_Parent
        {
            get => state.parent;
            private set => state.parent = value;
        }

        internal List<Transform> m_Children => state.children;

        private Vector3 m_LocalPosition
        {
            get => state.localPosition;
            set => state.localPosition = value;
        }

        private Quaternion m_LocalRotation
        {
            get => state.localRotation;
            set => state.localRotation = value;
        }

        private Vector3 m_LocalScale
        {
            get => state.localScale;
            set => state.localScale = value;
        }

        internal Transform()
        {
        }

        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while ((object)t.m_Parent != null) t = t.m_Parent;
                return t;
            }
        }

        public int childCount => m_Children.Count;

        public Transform GetChild(int index) => m_Children[index];

        public IEnumerator GetEnumerator() => new List<Transform>(m_Children).GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);

        /// <summary>Moves this transform under p (null: to the scene root), keeping its world placement when asked.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if ((object)parent != null && (parent == this || parent.IsChildOf(this))) return;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            DetachFromParent();
            if ((object)parent == null)
            {
                lock (GameObject.s_Roots)
                {
                    GameObject.s_Roots.Remove(gameObject);
                    GameObject.s_Roots.Add(gameObject);
                }
            }
            else
            {
                lock (GameObject.s_Roots)
                {
                    GameObject.s_Roots.Remove(gameObject);
                }
                m_Parent = parent;
                parent.m_Children.Add(this);
            }
            if (worldPositionStays)
            {
                rotation = worldRotation;
                position = worldPosition;
                Vector3 parentScale = (object)m_Parent == null ? Vector3.one : m_Parent.lossyScale;
                m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
        }

        private static float Divide(float a, float b) => b == 0f ? a : a / b;

        /// <summary>Takes this transform out of its parent's children (it is then neither a child nor a listed root).</summary>
        internal void DetachFromParent()
        {
            if ((object)m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
                m_Parent = null;
            }
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; (object)t != null; t = t.m_Parent)
            {
                if (ReferenceEquals(t, parent)) return true;
            }
            return false;
        }

        /// <summary>A descendant by a path of child names separated by '/'.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.m_Children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if ((object)next == null) return null;
                current = next;
            }
            return current;
        }

        /// <summary>The roots of the same kind as this one (open scene, or not).</summary>
        private List<GameObject> SiblingRoots()
        {
            bool inScene = gameObject.inOpenScene;
            return GameObject.s_Roots.FindAll(go => go.inOpenScene == inScene);
        }

        public int GetSiblingIndex()
        {
            if ((object)m_Parent != null) return m_Parent.m_Children.IndexOf(this);
            lock (GameObject.s_Roots)
            {
                return SiblingRoots().IndexOf(gameObject);
            }
        }

        public void SetSiblingIndex(int index)
        {
            if ((object)m_Parent != null)
            {
                List<Transform> list = m_Parent.m_Children;
                list.Remove(this);
                list.Insert(Mathf.Clamp(index, 0, list.Count), this);
                return;
            }
            lock (GameObject.s_Roots)
            {
                List<GameObject> siblings = SiblingRoots();
                siblings.Remove(gameObject);
                index = Mathf.Clamp(index, 0, siblings.Count);
                GameObject.s_Roots.Remove(gameObject);
                int at = index < siblings.Count ? GameObject.s_Roots.IndexOf(siblings[index]) : (siblings.Count == 0 ? GameObject.s_Roots.Count : GameObject.s_Roots.IndexOf(siblings[siblings.Count - 1]) + 1);
                GameObject.s_Roots.Insert(at, gameObject);
            }
        }

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set => m_LocalRotation = Quaternion.Normalize(value);
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        public Vector3 localEulerAngles
        {
            get => m_LocalRotation.eulerAngles;
            set => m_LocalRotation = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => (object)m_Parent == null ? m_LocalPosition : m_Parent.localToWorldMatrix.MultiplyPoint3x4(m_LocalPosition);
            set => m_LocalPosition = (object)m_Parent == null ? value : m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value);
        }

        public Quaternion rotation
        {
            get => (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => localRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        /// <summary>The world scale as the product of the local scales up the hierarchy.</summary>
        public Vector3 lossyScale => (object)m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.rotation = rotation;
            this.position = position;
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return (object)m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.FromToRotation(Vector3.right, value);
        }

        public Vector3 up
        {
            get => rotation * Vector3.up;
            set => rotation = Quaternion.FromToRotation(Vector3.up, value);
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 TransformPoint(Vector3 position) => localToWorldMatrix.MultiplyPoint3x4(position);
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 position) => worldToLocalMatrix.MultiplyPoint3x4(position);
        public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
    }
}
