/*
 * Passes a click on a result row to the object given in Init by sending it OnClick.
 */
using UnityEngine;

public class ShowItem : MonoBehaviour {
    private GameObject m_objParent;
    public void Init(GameObject obj)
    {
        m_objParent = obj;
    }

    void OnClick()
    {
        if (m_objParent)
        {
            m_objParent.SendMessage("OnClick");
        }
    }
}
