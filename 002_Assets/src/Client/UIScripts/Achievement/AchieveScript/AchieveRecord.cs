/*
 * Fills one achievement row from a definition's JSON, then switches it to a reached or unfinished
 * look from the user's progress. Init sets the texts, reward, texture and language layout, and it
 * stores the required amount. Select compares progress against that stored amount, so Init must
 * run first. Update keeps the click collider sized to the background every frame.
 */
using UnityEngine;
using LitJson;

public class AchieveRecord : MonoBehaviour {
	public UILabel m_objRecordName;
	public UITexture m_objTex;
	public StringIDLabel m_objContent;
	public UISprite m_objBackground;
	public GameObject[] buttonTag = new GameObject[2];
	public GameObject m_objFrame;
	public BoxCollider m_objColider;
	public UILabel m_objAmount;
	public UISprite m_objBackground_scroll;
	public UISprite m_objAward_icon;
	public UILabel m_objAward;
	public StringIDLabel m_objStatus;
	private string m_strAmount;

	public void Init(LitJson.JsonData data)
	{
		m_objContent.text = data["Condition"].ToString();
		// When both Coins and Cash are nonzero, Cash is applied second and overwrites the icon and
		// the amount.
		if (data.Contains("Coins") && data["Coins"].ToString() != "0")
		{
			m_objAward_icon.spriteName = "icon_coin_2";
			m_objAward.text = "x" + data["Coins"].ToString();
		}
		if (data.Contains("Cash") && data["Cash"].ToString() != "0")
		{
			m_objAward_icon.spriteName = "icon_dimond_2";
			m_objAward.text = "x" + data["Cash"].ToString();
		}

        if (data.Contains("Level") && data["Level"] != null)
        {
            string achievement = data["Level"].ToString();
            if (achievement != null)
            {
                // Grades D through SS prefix the name with the UI strings startLv_1 to startLv_6.
                // Any other grade leaves the name label unchanged, and so does a missing Level
                // key.
                switch (achievement)
                {
                case "D":
                    m_objRecordName.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("startLv_1") + "-" + data["Name"].ToString();
                    break;
                case "C":
                    m_objRecordName.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("startLv_2") + "-" + data["Name"].ToString();
                    break;
                case "B":
                    m_objRecordName.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("startLv_3") + "-" + data["Name"].ToString();
                    break;
                case "A":
                    m_objRecordName.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("startLv_4") + "-" + data["Name"].ToString();
                    break;
                case "S":
                    m_objRecordName.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("startLv_5") + "-" + data["Name"].ToString();
                    break;
                case "SS":
                    m_objRecordName.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("startLv_6") + "-" + data["Name"].ToString();
                    break;
                }
            }
        }
        else if (data.Contains("Level") && data["Level"] == null)
        {
            m_objRecordName.text = data["Name"].ToString();
        }

		int achievementId = int.Parse(data["AchievementId"].ToString());
		string id = data["AchievementId"].ToString();

		// Ids from 32 up that are listed below share another achievement's texture; for example 49
		// loads texture 19. Unlisted ids keep their own number.
		if (achievementId >= 32)
		{
			switch(achievementId)
			{
				case 36:
				case 37: id = "16"; break;
				case 38:
				case 44: id = "7"; break;
				case 39:
				case 40: id = "17"; break;
				case 41:
				case 42: id = "4"; break;
				case 43: id = "6"; break;
				case 45: id = "8"; break;
				case 46:
				case 47: id = "5"; break;
				case 48:
				case 49:
				case 50:
				case 51:
				case 52:
				case 53: id = "19"; break;
				case 54: id = "30"; break;
				case 55: id = "25"; break;
				case 56:
				case 57: id = "17"; break;
				case 58: id = "25"; break;
				case 76: id = "18"; break;
				case 78: id = "17"; break;
			}
		}
		// Ids 59 to 75 all use texture 1, while ids below 32, such as 20, load texture 20.
		if (achievementId > 58 && achievementId < 76) id = "1";
		ResourceSystem.Load("Imgs/AchievementTex/" + id, delegate(Object asset) {
			m_objTex.mainTexture = asset as Texture;
		});
		// Kept as text for Select, which parses it to compare against progress.
		m_strAmount = data["Amount"].ToString();
		// A one-step achievement hides its counter, and Select treats a hidden counter as reached
		// whatever number it gets.
		if (data["Amount"].ToString() == "1")
		{
			m_objAmount.gameObject.SetActive(false);
		}

		// English text needs smaller fonts and shifted positions, so the row's labels are resized
		// and moved only for that language.
		if (GameClient.Instance.m_strLanguage == "en")
		{
			buttonTag[0].GetComponent<StringIDLabel>().FontSize = new Vector2(30f,30f);
			buttonTag[0].transform.localPosition = new Vector3(288, 0 ,-2);
			buttonTag[1].GetComponent<StringIDLabel>().FontSize = new Vector2(28f,28f);
			buttonTag[1].transform.localPosition = new Vector3(291, -45.57f ,-2);
			m_objStatus.FontSize = new Vector2(32f,32f);
			m_objContent.transform.localPosition = new Vector3(294.7f, 0f,-2);
			m_objContent.GetComponent<StringIDLabel>().FontSize = new Vector2(28f,28f);
			m_objContent.lineWidth = 350;
			m_objAward_icon.transform.localPosition = new Vector3(320.4f, -47.7f, 0f);
			m_objAward.transform.localPosition = new Vector3(352, -44.8f ,-2);
		}
	}

	void Update()
	{
		// Runs every frame: the collider is 650 wide, 10 taller than the background's vertical
		// scale, and centred at x 320.
		m_objColider.size = new Vector3(650f, m_objBackground.transform.localScale.y + 10f, m_objBackground.transform.localScale.z);
		m_objColider.center = new Vector3(320f, m_objColider.center.y, m_objColider.center.z);
	}

	/// <summary>
	/// Applies the reached look first and reverts to gray with the unfinished text only when the
	/// goal is missed; for example, amount 5 and num 3 shows 3/5 and returns false. Both strings
	/// are parsed as integers, so non-numeric input throws.
	/// </summary>
	public bool Select(string num)
	{
		DebugLog.Log("num:" + num + "  m_objAmount:" + m_objAmount.text + "  m_strAmount:" + m_strAmount);
		m_objBackground.spriteName = "yellow_short";
		m_objBackground_scroll.spriteName = "green_scroll";
		m_objAmount.text = num + "/" + m_strAmount;
		m_objStatus.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("reached");
		if (!m_objAmount.gameObject.activeSelf)
			return true;

		if (int.Parse(m_strAmount) <= int.Parse(num))
			return true;

		m_objStatus.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("dwarfNotFin");
		m_objBackground.spriteName = "gray_short";
		m_objBackground_scroll.spriteName = "gray_scroll";
		return false;
	}

}
