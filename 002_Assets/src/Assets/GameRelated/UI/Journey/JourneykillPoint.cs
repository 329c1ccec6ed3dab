/*
 * Shows the journey point-reward breakdown for one journey. Init posts the userJourneyId and
 * raises the loading mask. OnAckGetJourneyPoint lowers the mask, then either fills the labels from
 * the reply or destroys the panel if the request failed. The achieved point targets are kept as
 * one underscore-joined string, which OnClickClose splits again to queue one bonus each before
 * refreshing the parent JourneyInterface and destroying the panel.
 */
using UnityEngine;

public class JourneykillPoint : MonoBehaviour {

    public UILabel   m_labelTitle;
    public StringIDLabel m_strlabel0;
    public StringIDLabel m_strlabel1;
    public StringIDLabel m_strlabel2;
    public StringIDLabel m_strlabel3;
    public StringIDLabel m_strlabel4;
    public UILabel   m_label0;                   
    public UILabel   m_label1; 
    public UILabel   m_label2; 
    public UILabel   m_label3; 
    public UILabel   m_label4;       
    public UILabel   m_labelTotal;  

    /// <summary>
    /// Underscore-joined achieved target levels from the reply. It stays empty when the reply lacks
    /// achievedPointsTarget or the array has no entries, and OnClickClose then skips the bonus
    /// display.
    /// </summary>
    string m_strAchievePointsTarget = string.Empty;
	
	public void Init(string userJourneyId)
	{
		WWWForm form = new WWWForm();
        form.AddField("userJourneyId",userJourneyId);
		HttpClient.Instance.Request("Journey.php?do=GetJourneyPointReward",form,OnAckGetJourneyPoint);
		UISystem.Instance.ShowLoading(null);
	}
	
	void OnAckGetJourneyPoint(Response res)
	{
		 UISystem.Instance.OnLoadOK(null);

        if (res.NetError || !res.Success)
        {
            GameObject.Destroy(gameObject);
            return;
        }

        LitJson.JsonData data = res.Data;
        // Each of the five award categories shows its value, except that a value of exactly "0"
        // leaves the label blank. The total below is shown even when it is 0.
        if (data["pointAward"]["kill"].ToString() != "0")
        {
            m_label0.text = data["pointAward"]["kill"].ToString();
        }
        else {m_label0.text = string.Empty;}

        if (data["pointAward"]["finder"].ToString() != "0")
        {
            m_label1.text = data["pointAward"]["finder"].ToString();
        }
        else {m_label1.text = string.Empty;}

        if (data["pointAward"]["mvp"].ToString() != "0")
        {
            m_label2.text = data["pointAward"]["mvp"].ToString();
        }
        else {m_label2.text = string.Empty;}

        if (data["pointAward"]["lastAttack"].ToString() != "0")
        {
            m_label3.text = data["pointAward"]["lastAttack"].ToString();
        }
        else {m_label3.text = string.Empty;}

        if (data["pointAward"]["card"].ToString() != "0")
        {
            m_label4.text = data["pointAward"]["card"].ToString();
        }
        else {m_label4.text = string.Empty;}

        m_labelTotal.text = data["pointAward"]["totalPoint"].ToString();

        // Grade must parse as an int. Grades 1 to 5 all show the boss nickname, and any other
        // grade leaves the title text as it was.
        switch (int.Parse(data["bossInfo"]["Grade"].ToString()))
        {
            case 1: m_labelTitle.text = data["bossInfo"]["NickName"].ToString(); break;
            case 2: m_labelTitle.text = data["bossInfo"]["NickName"].ToString(); break;
            case 3: m_labelTitle.text = data["bossInfo"]["NickName"].ToString(); break;
            case 4: m_labelTitle.text = data["bossInfo"]["NickName"].ToString(); break;
            case 5: m_labelTitle.text = data["bossInfo"]["NickName"].ToString(); break;
            default: break;
        }

        if (data.Contains("achievedPointsTarget"))
        {
            // Joins every entry but the last with a trailing underscore and appends the last one
            // bare, so [2, 5, 7] gives "2_5_7". An empty array runs no loop iterations, since
            // Count - 1 is -1, and the Count check skips the tail.
            for (int i = 0; i < data["achievedPointsTarget"].Count - 1; i++)
            {
                m_strAchievePointsTarget += data["achievedPointsTarget"][i].ToString() + "_";
            }

            if (data["achievedPointsTarget"].Count != 0)
            {
                m_strAchievePointsTarget += data["achievedPointsTarget"][data["achievedPointsTarget"].Count - 1].ToString();    
            }
        }
    }

    void OnClickClose()
    {
        if (!string.IsNullOrEmpty(m_strAchievePointsTarget))
        {
            string []pointLevel = m_strAchievePointsTarget.Split('_');
            for (int i = 0; i < pointLevel.Length; i++)
            {
                BonusShow.AddBonus("JourneyPointLevel_" + pointLevel[i]);
            }

            // The parent refresh and the destroy wait for the bonus display's callback, so the
            // panel stays alive while the bonuses are shown.
            BonusShow.Show((ret) =>
            {
                gameObject.transform.parent.GetComponent<JourneyInterface>().Refresh();
                GameObject.Destroy(gameObject);
            });
        }
        else
        {
            gameObject.transform.parent.GetComponent<JourneyInterface>().Refresh();
            GameObject.Destroy(gameObject);
        }
    }
}
