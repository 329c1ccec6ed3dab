// Stand-in for UnityEngine.Object (Unity engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_bDestroyed;
        internal bool m_bDying;
        private string m_strName;

        public virtual string name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_bDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool bNullA = IsNull(a);
            bool bNullB = IsNull(b);
            return bNullA || bNullB ? bNullA && bNullB : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static Object Instantiate(Object original)
        {
            GameObject go = original as GameObject;
            if (original is Component comp)
            {
                go = comp.gameObject;
            }
            if (go is null)
            {
                // A plain object is copied field by field, so a reference-type field such as a
                // list is shared with the original; Unity makes its copy through serialization,
                // giving the clone a serialized list of its own.
                Object copy = (Object)original.MemberwiseClone();
                copy.m_bDestroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(go, null, map);
            root.name = go.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component src && !(src is Transform))
                {
                    CopyFields(src, (Component)pair.Value, map);
                }
            }
            EngineHost.RefreshTree(root);
            return map[original];
        }

        private static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(src.name);
            copy.tag = src.tag;
            copy.layer = src.layer;
            copy.m_bPlaceholder = src.m_bPlaceholder;
            copy.m_bScripted = src.m_bScripted;
            copy.m_bAsset = true;
            copy.SetActive(src.activeSelf);
            Transform t = copy.transform;
            t.parent = parent;
            t.localPosition = src.transform.localPosition;
            t.localRotation = src.transform.localRotation;
            t.localScale = src.transform.localScale;
            map[src] = copy;
            map[src.transform] = t;
            foreach (Component c in src.m_listComponents)
            {
                if (!(c is Transform))
                {
                    map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
                }
            }
            for (int i = 0; i < src.transform.childCount; i++)
            {
                CopyTree(src.transform.GetChild(i).gameObject, t, map);
            }
            copy.m_bAsset = false;
            return copy;
        }

        // Field values are copied (serialized arrays and lists anew), references into the copied hierarchy pointing into
        // the copy; a script's unserialized collections, delegates and other objects stay the copy's own, as in Unity.
        private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool bEngine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(src);
                    // Besides serialized fields, an unserialized string, Object reference or
                    // value-type field is copied too; in Unity the clone gets only serialized
                    // data, and such fields keep their initial values.
                    if (!f.IsInitOnly && (bEngine || Prefabs.IsSerialized(f) || value is string || value is Object || (value != null && value.GetType().IsValueType)))
                    {
                        f.SetValue(dst, CopyValue(value, map));
                    }
                }
            }
            if (src is Behaviour b)
            {
                ((Behaviour)dst).m_bEnabled = b.m_bEnabled;
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object copy) ? copy : o;
            }
            if (value is Array array && array.Rank == 1)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            return value;
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj) && !IsAsset(obj))
            {
                EngineHost.s_listDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            // An asset is skipped silently, where Unity's DestroyImmediate refuses with an error
            // unless it is told to allow destroying assets.
            if (!IsAsset(obj))
            {
                EngineHost.DestroyNow(obj);
            }
        }

        public static void DestroyObject(Object obj)
        {
            Destroy(obj);
        }

        private static bool IsAsset(Object obj)
        {
            GameObject go = obj is Component c ? c.gameObject : obj as GameObject;
            return !(go is null) && go.IsAsset;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (!IsNull(go))
            {
                go.transform.root.gameObject.m_bKeep = true;
            }
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in EngineHost.s_listObjects)
            {
                if (go.m_bDestroyed || go.IsAsset || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.m_listComponents)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
            {
                result.SetValue(found[i], i);
            }
            return (Object[])result;
        }
    }
}
