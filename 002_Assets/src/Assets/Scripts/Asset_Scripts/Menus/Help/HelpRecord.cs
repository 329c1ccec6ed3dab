/*
 * Keeps one help entry's title and body from a two-item JSON array and, when clicked, passes both
 * to the Menu_HelpInterface on the object given to Init.
 */
using UnityEngine;
using LitJson;


public class HelpRecord : MonoBehaviour {

    public UILabel m_objRecordName;
    
    private string m_strContent;
    private GameObject m_objInterface;
    
	// Use this for initialization
	public void Init(JsonData data, GameObject obj) {
        m_objInterface = obj;

		m_objRecordName.text = data[0].ToString();

        m_strContent = data[1].ToString();
	}

    void OnClickRecord()
    {
        // Clicks before Init, or with no object given, do nothing.
        if (m_objInterface == null)
            return;
        
        m_objInterface.GetComponent<Menu_HelpInterface>().ShowContent(m_strContent, m_objRecordName.text);
    }
}
