using UnityEngine;

public class MessageBox : MonoBehaviour
{
    public delegate void MessageBoxCallback(int n32Ret);

    public enum ButtonOperation
    {
        Cancel = 0,
        Agree = 1,
    }

    protected MessageBoxCallback m_pfunCallback = null;
    private UISystem.Layer m_eLayer = UISystem.Layer.Layer_MessageBox_Low;

    public UISystem.Layer Layer
    {
        get { return m_eLayer; }
        set { m_eLayer = value; }
    }

    public void SetCallback(MessageBoxCallback cb)
    {
        m_pfunCallback = cb;
    }

    // Called by UISystem when the box is created: bShow is false while another box is in front of it.
    public virtual void OnLoad(bool bShow)
    {
    }

    // Called by UISystem when the box comes to the front again.
    public virtual void OnRefresh()
    {
    }

    public virtual void Cancel(bool bDestroy)
    {
        if (bDestroy)
        {
            UISystem.Instance.DestroyMessageBox(gameObject);
        }

        MessageBoxCallback cb = m_pfunCallback;
        m_pfunCallback = null;
        if (cb != null)
        {
            cb((int)ButtonOperation.Cancel);
        }
    }

    protected void Close(ButtonOperation eRet)
    {
        UISystem.Instance.DestroyMessageBox(gameObject);

        if (m_pfunCallback != null)
        {
            m_pfunCallback((int)eRet);
        }
    }
}
