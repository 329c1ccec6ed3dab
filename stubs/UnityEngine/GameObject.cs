// Stand-in for UnityEngine.GameObject (Unity engine).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_listComponents = new List<Component>();
        internal bool m_bAsset;
        internal bool m_bPlaceholder;
        internal bool m_bScripted;
        internal bool m_bKeep;
        private bool m_bActiveSelf = true;
        private readonly Transform m_pobjTransform;

        public GameObject()
            : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            tag = "Untagged";
            m_pobjTransform = (Transform)Attach(new Transform());
            EngineHost.s_listObjects.Add(this);
        }

        public Transform transform
        {
            get { return m_pobjTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag { get; set; }

        public int layer { get; set; }

        public bool activeSelf
        {
            get { return m_bActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return m_bActiveSelf && (m_pobjTransform.parent is null || m_pobjTransform.parent.gameObject.activeInHierarchy); }
        }

        internal bool IsAsset
        {
            get { return m_pobjTransform.root.gameObject.m_bAsset; }
        }

        public void SetActive(bool value)
        {
            if (m_bActiveSelf != value)
            {
                m_bActiveSelf = value;
                EngineHost.RefreshTree(this);
            }
        }

        internal Component Attach(Component c)
        {
            c.m_pobjGameObject = this;
            m_listComponents.Add(c);
            if (c is MonoBehaviour mb)
            {
                EngineHost.s_listBehaviours.Add(mb);
            }
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component c = Attach((Component)Activator.CreateInstance(componentType, true));
            if (m_bPlaceholder)
            {
                Prefabs.Fill(c);
            }
            if (c is MonoBehaviour mb)
            {
                EngineHost.Refresh(mb);
            }
            return c;
        }

        internal Component Lookup(Type type)
        {
            foreach (Component c in m_listComponents)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        // On a placeholder (a prefab or scene that is not written), a component asked for and missing is added; on
        // one that carries the scripts prefabs.txt or its path names, only an engine component (its collider, camera):
        // the game's scripts it holds are those.
        // A blank that Fill made for a field of a script (named after it, under the object that carries the script)
        // does not get that script again: Unity's GetComponent finds none there.
        internal Component LookupOrAdd(Type type)
        {
            Component c = Lookup(type);
            if (!(c is null) || !m_bPlaceholder || (m_bScripted && type.Assembly != typeof(GameObject).Assembly) || !Prefabs.CanAdd(type))
            {
                return c;
            }
            Component owner = m_pobjTransform.parent is null ? null : m_pobjTransform.parent.gameObject.Lookup(type);
            bool fieldBlank = !(owner is null) && !(owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) is null);
            return fieldBlank ? null : AddComponent(type);
        }

        /// <summary>
        /// Unity gives null for a missing component, but this can add one to a placeholder, as
        /// LookupOrAdd describes.
        /// </summary>
        public T GetComponent<T>() where T : Component
        {
            return (T)LookupOrAdd(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return LookupOrAdd(type);
        }

        public T[] GetComponents<T>() where T : Component
        {
            return m_listComponents.FindAll(c => c is T).ConvertAll(c => (T)c).ToArray();
        }

        public Component GetComponent(string type)
        {
            Type t = EngineHost.FindType(type);
            return t is null ? null : Lookup(t);
        }

        internal void Collect(Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in m_listComponents)
            {
                if (type.IsInstanceOfType(c))
                {
                    found.Add(c);
                }
            }
            for (int i = 0; i < m_pobjTransform.childCount; i++)
            {
                m_pobjTransform.GetChild(i).gameObject.Collect(type, includeInactive, found);
            }
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return (T)GetComponentInChildren(typeof(T));
        }

        public Component GetComponentInChildren(Type type)
        {
            List<Component> found = new List<Component>();
            Collect(type, false, found);
            // When no active object in the tree has one, this falls back to the object itself even
            // if it is inactive, and may add the component on a placeholder; Unity's
            // GetComponentInChildren gives null there.
            return found.Count > 0 ? found[0] : LookupOrAdd(type);
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            List<Component> found = new List<Component>();
            Collect(typeof(T), includeInactive, found);
            return found.ConvertAll(c => (T)c).ToArray();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Require(Deliver(methodName, value), methodName, options);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            List<Component> found = new List<Component>();
            Collect(typeof(MonoBehaviour), false, found);
            bool bReceived = false;
            foreach (Component c in found)
            {
                bReceived |= ((MonoBehaviour)c).Receive(methodName, value);
            }
            Require(bReceived, methodName, options);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            BroadcastMessage(methodName, null, options);
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool bReceived = false;
            for (Transform t = m_pobjTransform; !(t is null); t = t.parent)
            {
                bReceived |= t.gameObject.Deliver(methodName, value);
            }
            Require(bReceived, methodName, options);
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options)
        {
            SendMessageUpwards(methodName, null, options);
        }

        private bool Deliver(string methodName, object value)
        {
            bool bReceived = false;
            foreach (Component c in m_listComponents.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    bReceived |= mb.Receive(methodName, value);
                }
            }
            return bReceived;
        }

        private void Require(bool bReceived, string methodName, SendMessageOptions options)
        {
            if (!bReceived && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
            }
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            foreach (GameObject go in EngineHost.s_listObjects.ToArray())
            {
                if (go.m_bDestroyed || go.IsAsset || !go.activeInHierarchy)
                {
                    continue;
                }
                Transform t = go.transform;
                int i = parts.Length - 1;
                while (i >= 0 && !(t is null) && t.name == parts[i])
                {
                    t = t.parent;
                    i--;
                }
                if (i < 0 || (i == 0 && parts[0].Length == 0 && t is null))
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>
        /// A tag that no object carries gives null here; Unity throws when the tag is not defined
        /// in the project, a check this stub does not make.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in EngineHost.s_listObjects)
            {
                if (!go.m_bDestroyed && !go.IsAsset && go.activeInHierarchy && go.tag == tag)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>
        /// Goes through GetComponent, so on a placeholder it can add a Collider, where Unity's
        /// property gives null when none is attached.
        /// </summary>
        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }
    }
}
