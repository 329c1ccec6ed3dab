// Stand-in for UnityEngine.Component (Unity engine).
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_pobjGameObject;

        public GameObject gameObject
        {
            get { return m_pobjGameObject; }
        }

        public Transform transform
        {
            get { return m_pobjGameObject.transform; }
        }

        public override string name
        {
            get { return m_pobjGameObject.name; }
            set { m_pobjGameObject.name = value; }
        }

        public string tag
        {
            get { return m_pobjGameObject.tag; }
            set { m_pobjGameObject.tag = value; }
        }

        public T GetComponent<T>() where T : Component
        {
            return m_pobjGameObject.GetComponent<T>();
        }

        public Component GetComponent(string type)
        {
            return m_pobjGameObject.GetComponent(type);
        }

        public T[] GetComponents<T>() where T : Component
        {
            return m_pobjGameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return m_pobjGameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return m_pobjGameObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            return m_pobjGameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            m_pobjGameObject.SendMessage(methodName, value, options);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            m_pobjGameObject.SendMessage(methodName, options);
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            m_pobjGameObject.BroadcastMessage(methodName, value, options);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            m_pobjGameObject.BroadcastMessage(methodName, options);
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            m_pobjGameObject.SendMessageUpwards(methodName, value, options);
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options)
        {
            m_pobjGameObject.SendMessageUpwards(methodName, options);
        }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Animation animation
        {
            get { return GetComponent<Animation>(); }
        }

        public ParticleSystem particleSystem
        {
            get { return GetComponent<ParticleSystem>(); }
        }
    }
}
