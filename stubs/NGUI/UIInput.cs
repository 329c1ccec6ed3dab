// Stand-in for UIInput (NGUI 2.x): an edit field; its text shows on its label, and it is selected through UICamera.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    private UILabel m_pobjLabel;
    [SerializeField] private string m_strText = "";
    public int maxChars;
    public Color activeColor = Color.white;

    public UILabel label
    {
        get
        {
            if (m_pobjLabel == null)
            {
                m_pobjLabel = GetComponentInChildren<UILabel>();
            }
            return m_pobjLabel;
        }
        set { m_pobjLabel = value; }
    }

    public string text
    {
        get { return m_strText; }
        set
        {
            string str = value ?? string.Empty;
            if (maxChars > 0 && str.Length > maxChars)
            {
                str = str.Substring(0, maxChars);
            }
            m_strText = str;
            // An empty text leaves the label empty here, whereas NGUI's UIInput shows its default
            // text instead and also sets the label's colour.
            if (label != null)
            {
                label.text = str;
            }
        }
    }

    public bool selected
    {
        get { return UICamera.selectedObject == gameObject; }
        set
        {
            if (value)
            {
                UICamera.selectedObject = gameObject;
            }
            else if (selected)
            {
                UICamera.selectedObject = null;
            }
        }
    }
}
