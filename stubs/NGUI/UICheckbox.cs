// Stand-in for UICheckbox (NGUI 2.x): a click toggles it; a change is reported to onStateChange and to the receiver.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
    public delegate void OnStateChange(bool state);

    private Transform m_pobjRadioButtonRoot;
    private GameObject m_pobjEventReceiver;
    [SerializeField] private bool m_bChecked = true;
    public string functionName = "OnActivate";
    public OnStateChange onStateChange;

    // With a root, the checkboxes under it act as radio buttons: one is checked, and a click does not uncheck it.
    public Transform radioButtonRoot
    {
        get { return m_pobjRadioButtonRoot; }
        set { m_pobjRadioButtonRoot = value; }
    }

    public GameObject eventReceiver
    {
        get { return m_pobjEventReceiver; }
        set { m_pobjEventReceiver = value; }
    }

    public bool isChecked
    {
        get { return m_bChecked; }
        set
        {
            if (m_bChecked == value || (m_pobjRadioButtonRoot != null && !value))
            {
                return;
            }
            if (m_pobjRadioButtonRoot != null)
            {
                foreach (UICheckbox other in m_pobjRadioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
                {
                    if (other != this && other.m_bChecked)
                    {
                        other.m_bChecked = false;
                        other.Report();
                    }
                }
            }
            // Only the flag changes here; NGUI's checkbox also fades its checkSprite in or out to
            // show the state.
            m_bChecked = value;
            Report();
        }
    }

    void OnClick()
    {
        if (enabled)
        {
            isChecked = !isChecked;
        }
    }

    private void Report()
    {
        if (onStateChange != null)
        {
            onStateChange(m_bChecked);
        }
        if (m_pobjEventReceiver != null && !string.IsNullOrEmpty(functionName))
        {
            m_pobjEventReceiver.SendMessage(functionName, m_bChecked, SendMessageOptions.DontRequireReceiver);
        }
    }
}
