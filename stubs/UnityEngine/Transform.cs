// Unity engine stand-in: the Transform hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform m_parent;
        Vector3 m_localPosition = Vector3.zero;
        Quaternion m_localRotation = Quaternion.identity;
        Vector3 m_localScale = Vector3.one;

        internal void TakeOver(Transform old)
        {
            m_localPosition = old.m_localPosition;
            m_localRotation = old.m_localRotation;
            m_localScale = old.m_localScale;
            foreach (Transform c in old.children) { c.m_parent = this; children.Add(c); }
            old.children.Clear();
            if (old.m_parent != null)
            {
                int i = old.m_parent.children.IndexOf(old);
                old.m_parent.children[i] = this;
                m_parent = old.m_parent;
            }
        }

        public Transform parent
        {
            get => m_parent;
            set
            {
                // Unity keeps the world position, rotation and scale when the parent changes.
                Vector3 pos = position;
                Quaternion rot = rotation;
                Vector3 scale = lossyScale;
                SetParentRaw(value);
                position = pos;
                rotation = rot;
                Vector3 ps = m_parent != null ? m_parent.lossyScale : Vector3.one;
                m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
                gameObject.RefreshActivation();
            }
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        internal void SetParentRaw(Transform value)
        {
            m_parent?.children.Remove(this);
            m_parent = value;
            value?.children.Add(this);
        }

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
        public Vector3 localEulerAngles { get => m_localRotation.eulerAngles; set => m_localRotation = Quaternion.Euler(value); }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

        public Vector3 position
        {
            get => m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        public int childCount => children.Count;
        public int GetChildCount() => children.Count;
        public Transform GetChild(int index) => children[index];

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children)
                    if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// In this stub, anchoredPosition and sizeDelta are plain stored values that never touch
        /// localPosition or any size, unlike Unity, where setting anchoredPosition moves the
        /// RectTransform relative to its anchors.
        /// </summary>
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
    }
}
