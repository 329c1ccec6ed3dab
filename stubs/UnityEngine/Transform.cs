// Stand-in for UnityEngine.Transform (Unity engine).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Transform m_pobjParent;
        private readonly List<Transform> m_listChildren = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        // Setting the parent keeps the local values.
        public Transform parent
        {
            get { return m_pobjParent; }
            set
            {
                if (ReferenceEquals(value, m_pobjParent) || (!(value is null) && value.IsChildOf(this)))
                {
                    return;
                }
                m_pobjParent?.m_listChildren.Remove(this);
                m_pobjParent = value;
                value?.m_listChildren.Add(this);
                EngineHost.RefreshTree(gameObject);
            }
        }

        public Transform root
        {
            get { return m_pobjParent is null ? this : m_pobjParent.root; }
        }

        public int childCount
        {
            get { return m_listChildren.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_listChildren[index];
        }

        public IEnumerator GetEnumerator()
        {
            return m_listChildren.ToArray().GetEnumerator();
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; !(t is null); t = t.m_pobjParent)
            {
                if (ReferenceEquals(t, parent))
                {
                    return true;
                }
            }
            return false;
        }

        public void DetachChildren()
        {
            foreach (Transform child in m_listChildren.ToArray())
            {
                child.parent = null;
            }
        }

        // By name or "a/b" path; on a placeholder a missing child is made blank.
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = t.m_listChildren.Find(c => c.name == part);
                if (next is null)
                {
                    if (!t.gameObject.m_bPlaceholder)
                    {
                        return null;
                    }
                    GameObject go = new GameObject(part);
                    go.m_bPlaceholder = true;
                    next = go.transform;
                    next.parent = t;
                }
                t = next;
            }
            return t;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public Vector3 position
        {
            get { return m_pobjParent is null ? localPosition : m_pobjParent.TransformPoint(localPosition); }
            set { localPosition = m_pobjParent is null ? value : m_pobjParent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_pobjParent is null ? localRotation : m_pobjParent.rotation * localRotation; }
            set { localRotation = m_pobjParent is null ? value : Inverse(m_pobjParent.rotation) * value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return m_pobjParent is null ? localScale : Scale(m_pobjParent.lossyScale, localScale); }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = localPosition + localRotation * Scale(localScale, position);
            return m_pobjParent is null ? p : m_pobjParent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = m_pobjParent is null ? position : m_pobjParent.InverseTransformPoint(position);
            Vector3 v = Inverse(localRotation) * (p - localPosition);
            Vector3 s = localScale;
            return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
        }

        private static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        private static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }
    }
}
