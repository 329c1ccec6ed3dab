/*
 * Fills the sign-up window from the data handed to Init and sends the entered coin bid for the
 * stored map id. On success it sends OnRefresh up the hierarchy and destroys itself. Init has to
 * run before a sign-up click, since the request uses the id it stores.
 */
using UnityEngine;
using LitJson;

// Sign-up window of a legion-war map: the legions signed up with their bids, and the own legion's bid.
public class SignUpBattleInterface : MonoBehaviour
{
    public UILabel m_pobjMapName = null;
    public UILabel m_pobjTime = null;
    public UILabel m_pobjOccupant = null;
    public UILabel m_pobjSignUpList = null;
    public UIInput m_pobjCoins = null;

    private string m_strMapId = null;

    public void Init(JsonData pobjSignUps, string strTime, string strMapName, string strMapId, string strLegionName)
    {
        m_strMapId = strMapId;
        m_pobjMapName.text = strMapName;
        m_pobjOccupant.text = strLegionName;

        int n32Seconds = 0;
        // A whole number is read as seconds, e.g. "3725" shows 01:02:05; any other text is shown
        // as given.
        m_pobjTime.text = int.TryParse(strTime, out n32Seconds) ? System.TimeSpan.FromSeconds(n32Seconds).ToString() : strTime;

        string strList = string.Empty;
        // A null or non-array list leaves the text empty; each row is name, two spaces, coins.
        for (int i = 0; pobjSignUps != null && pobjSignUps.IsArray && i < pobjSignUps.Count; i++)
        {
            strList += pobjSignUps[i]["LegionName"] + "  " + pobjSignUps[i]["Coins"] + "\n";
        }
        m_pobjSignUpList.text = strList;
    }

    void OnClickSignUp()
    {
        // An empty coin field sends nothing.
        if (string.IsNullOrEmpty(m_pobjCoins.text))
        {
            return;
        }

        WWWForm form = new WWWForm();
        form.AddField("Id", m_strMapId);
        form.AddField("Coins", m_pobjCoins.text);
        UISystem.Instance.ShowLoading(null);
        HttpClient.Instance.Request("legionattack.php?do=baoming", form, delegate(Response ret)
        {
            UISystem.Instance.OnLoadOK(null);
            if (!ret.Success)
            {
                return;
            }
            SendMessageUpwards("OnRefresh", SendMessageOptions.DontRequireReceiver);
            Destroy(gameObject);
        });
    }

    void OnClickClose()
    {
        Destroy(gameObject);
    }
}
