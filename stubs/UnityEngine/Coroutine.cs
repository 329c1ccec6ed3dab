// Stand-in for UnityEngine.Coroutine (Unity engine): steps its routine from the frame loop.
using System;
using System.Collections;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_pobjOwner;
        internal bool m_bDone;
        private readonly IEnumerator m_pobjRoutine;
        private object m_pobjWait;
        private int m_n32Frame;
        private float m_fResume;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_pobjOwner = owner;
            m_pobjRoutine = routine;
        }

        // Whether what the routine waits for is over: the next frame, seconds, a WWW, another coroutine, the frame's end.
        internal bool Ready(bool bEndOfFrame)
        {
            if (m_pobjWait is WaitForEndOfFrame)
            {
                return bEndOfFrame;
            }
            if (bEndOfFrame || m_n32Frame == Time.frameCount)
            {
                return false;
            }
            if (m_pobjWait is WaitForSeconds)
            {
                return Time.time >= m_fResume;
            }
            if (m_pobjWait is Coroutine c)
            {
                return c.m_bDone;
            }
            if (m_pobjWait is WWW www)
            {
                return www.isDone;
            }
            // Any other yielded value, such as an AsyncOperation or WaitForFixedUpdate, resumes on
            // the next frame in this stub, whereas Unity waits for the operation to finish or for
            // the fixed step.
            return true;
        }

        internal void Step()
        {
            try
            {
                if (!m_pobjRoutine.MoveNext())
                {
                    m_bDone = true;
                    return;
                }
            }
            catch (Exception e)
            {
                m_bDone = true;
                Debug.LogError(e);
                return;
            }
            m_pobjWait = m_pobjRoutine.Current;
            m_n32Frame = Time.frameCount;
            if (m_pobjWait is IEnumerator nested)
            {
                m_pobjWait = m_pobjOwner.StartCoroutine(nested);
            }
            if (m_pobjWait is WaitForSeconds wait)
            {
                m_fResume = Time.time + wait.m_fSeconds;
            }
        }
    }
}
