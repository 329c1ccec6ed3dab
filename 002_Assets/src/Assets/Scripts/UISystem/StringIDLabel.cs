/*
 * A UILabel whose text comes from the uistring table by id: setting stringID looks the text up,
 * and Awake applies the id saved with the component.
 */
using UnityEngine;

public class StringIDLabel : UILabel
{
    [SerializeField]
    private string m_strStringID = string.Empty;

    public string stringID
    {
        get { return m_strStringID; }
        set
        {
            m_strStringID = value;
            // An empty id leaves the current text as it is.
            if (!string.IsNullOrEmpty(m_strStringID))
            {
                text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString(m_strStringID);
            }
        }
    }

    public Vector2 FontSize
    {
        // The label's size is the transform's x and y scale; setting it keeps z.
        get { return new Vector2(transform.localScale.x, transform.localScale.y); }
        set { transform.localScale = new Vector3(value.x, value.y, transform.localScale.z); }
    }

    // Fills $0, $1 … of the id's text (of the current text when no id is set).
    public void Format(params string[] aryParams)
    {
        string strText = string.IsNullOrEmpty(m_strStringID) ? text : Singleton<LanguageSystem>.Instance.IDTable.GetUIString(m_strStringID);
        text = Common.FillString(strText ?? string.Empty, aryParams);
    }

    void Awake()
    {
        stringID = m_strStringID;
    }
}
