/*
 * Shows the user's energy as the fill of this object's UISprite, recomputed on Start and when user
 * info arrives or changes.
 */
using UnityEngine;

public class ControlEnergy : MonoBehaviour {

    UISprite m_pobjSprite = null;

	// Use this for initialization
    void Start()
    {
        SetFill();
    }

    void OnGetUserInfo(Response ret)
    {
        SetFill();
    }

    private void OnUpdateUserInfo()
    {
        SetFill();
    }

    private void SetFill()
    {
        if (UserData.Instance.Info == null)
        {
            return;
        }

        if (m_pobjSprite == null)
        {
            m_pobjSprite = gameObject.GetComponent<UISprite>();
        }

        float nPro=0.0f;

        int n32Energy = UserData.Instance.Info.Energy;
        int n32EnergyMax =UserData.Instance.Info.EnergyMax;

        // The ratio is clamped to the range 0.05 to 1 so a small non-zero amount stays visible (1
        // of 100 shows 0.05), while exactly zero energy shows an empty bar.
        nPro = (float)n32Energy / (float)n32EnergyMax;

        if (nPro > 1.0f)
        {
            nPro = 1.0f;
        }

        if (nPro < 0.05f)
        {
            nPro = 0.05f;
        }
        if (n32Energy == 0)
        {
            nPro = 0;
        }

        m_pobjSprite.fillAmount = nPro;

    }
	
}
