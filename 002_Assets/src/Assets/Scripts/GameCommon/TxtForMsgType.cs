/*
 * Switches a StringIDLabel on the same object between a card text and a rune text, with m_nType
 * choosing which pair of string IDs is used.
 */
using UnityEngine;

public class TxtForMsgType : MonoBehaviour
{
    public int m_nType;

    string m_strIDCard = "selectMaterialCards";
    string m_strIDRune = "selectMaterialRune";

    void Awake()
    { 
        // Values other than 0, 1 or 2 keep the field defaults, which match case 1.
        switch(m_nType)
        {
            case 0:
                m_strIDCard = "selectEnhanceCards";
                m_strIDRune = "selectEnhanceRune";
                break;
            case 1:
                m_strIDCard = "selectMaterialCards";
                m_strIDRune = "selectMaterialRune";
                break;
            case 2:
                m_strIDCard = "card";
                m_strIDRune = "rune";
                break;
        }
    }

    void OnMsgType(int id)
    { 
        StringIDLabel stringID = this.gameObject.GetComponent<StringIDLabel>();

        // Any id other than 0 selects the rune text.
        if (id == 0)
        {
            stringID.stringID = m_strIDCard;
        }
        else 
        {
            stringID.stringID = m_strIDRune;
        }
    }
}
