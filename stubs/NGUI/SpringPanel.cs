// Stand-in for SpringPanel (NGUI 2.x): scrolls a panel to a position over the next frames, then reports it.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target;
    public float strength = 10f;
    public OnFinished onFinished;

    void Update()
    {
        Vector3 before = transform.localPosition;
        // Time.deltaTime follows Time.timeScale; NGUI's SpringPanel runs on real time, so it also
        // moves while paused.
        Vector3 after = Vector3.Lerp(before, target, 1f - (float)System.Math.Exp(-strength * Time.deltaTime));
        bool bArrived = (target - after).magnitude < 0.01f;
        if (bArrived)
        {
            after = target;
            enabled = false;
        }
        GetComponent<UIPanel>().Scroll(after - before);
        if (bArrived && onFinished != null)
        {
            onFinished();
        }
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null)
        {
            sp = go.AddComponent<SpringPanel>();
        }
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}
