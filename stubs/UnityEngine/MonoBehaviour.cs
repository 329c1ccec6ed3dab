// Stand-in for UnityEngine.MonoBehaviour (Unity engine).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_bAwoken;
        internal bool m_bLive;
        internal bool m_bStarted;

        internal bool Receive(string methodName, object value)
        {
            MethodInfo method = EngineHost.FindMethod(GetType(), methodName, value);
            if (method is null)
            {
                return false;
            }
            EngineHost.Call(this, method, value);
            return true;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (m_pobjGameObject is null || m_pobjGameObject.IsAsset || !m_pobjGameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + m_pobjGameObject?.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            coroutine.Step();
            if (!coroutine.m_bDone)
            {
                EngineHost.s_listCoroutines.Add(coroutine);
            }
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in EngineHost.s_listCoroutines)
            {
                if (ReferenceEquals(c.m_pobjOwner, this))
                {
                    c.m_bDone = true;
                }
            }
        }

        public void Invoke(string methodName, float time)
        {
            InvokeRepeating(methodName, time, 0f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineHost.s_listInvokes.Add(new EngineHost.Invocation(this, methodName, Time.time + time, repeatRate));
        }

        public void CancelInvoke()
        {
            EngineHost.s_listInvokes.RemoveAll(i => ReferenceEquals(i.m_pobjOwner, this));
        }

        public void CancelInvoke(string methodName)
        {
            EngineHost.s_listInvokes.RemoveAll(i => ReferenceEquals(i.m_pobjOwner, this) && i.m_strMethod == methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return EngineHost.s_listInvokes.Exists(i => ReferenceEquals(i.m_pobjOwner, this) && i.m_strMethod == methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
