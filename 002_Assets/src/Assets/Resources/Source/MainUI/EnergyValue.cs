/*
 * Writes the user's energy as current/max text into this object's UILabel on Start and whenever
 * user info arrives or changes.
 */
using UnityEngine;

public class EnergyValue : MonoBehaviour {

    UILabel m_pobjLabel = null;

    // Use this for initialization
    void Start()
    {
        SetValue();
    }

    void OnGetUserInfo(Response ret)
    {
        SetValue();
    }

    private void OnUpdateUserInfo()
    {
        SetValue();
    }

    private void SetValue()
    {
        if (UserData.Instance.Info == null)
        {
            return;
        }

        if (m_pobjLabel == null)
        {
            m_pobjLabel = gameObject.GetComponent<UILabel>();
        }

        int n32Energy = UserData.Instance.Info.Energy;
        int n32EnergyMax = UserData.Instance.Info.EnergyMax;

        // Both branches write the same text, so energy above the maximum is shown unclamped, for
        // example 120/100.
        if (n32EnergyMax < n32Energy)
        {
            m_pobjLabel.text = n32Energy.ToString();
        }
        else
        {
            m_pobjLabel.text = n32Energy.ToString();
        }

        m_pobjLabel.text += "/" + n32EnergyMax.ToString();
    }
	
}
