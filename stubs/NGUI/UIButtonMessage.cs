// Stand-in for UIButtonMessage (NGUI 2.x): on its trigger, sends functionName to the target (itself when none), with
// the button's game object as the argument.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        OnDoubleClick,
    }

    private GameObject m_pobjTarget;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;
    public bool includeChildren;

    public GameObject target
    {
        get { return m_pobjTarget; }
        set { m_pobjTarget = value; }
    }

    /// <summary>
    /// Only the click trigger is handled here; NGUI's UIButtonMessage also sends on hover, press,
    /// release and double click.
    /// </summary>
    void OnClick()
    {
        if (enabled && trigger == Trigger.OnClick)
        {
            Send();
        }
    }

    void Send()
    {
        if (string.IsNullOrEmpty(functionName))
        {
            return;
        }
        GameObject pobjTarget = m_pobjTarget != null ? m_pobjTarget : gameObject;
        if (!includeChildren)
        {
            pobjTarget.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
            return;
        }
        foreach (Transform t in pobjTarget.GetComponentsInChildren<Transform>())
        {
            t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
