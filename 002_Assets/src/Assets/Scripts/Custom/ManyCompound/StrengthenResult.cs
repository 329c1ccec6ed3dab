/*
 * Builds the result or preview panel after a card or rune is enhanced, or after a card is evolved
 * or washed. Each Init method sets the title from the language table and looks the item up in
 * UserData, using Cards or Runes first and CardGroup only when those are null. It then
 * instantiates an element prefab under m_Cardparent and a detail prefab under m_ParentObj, fills
 * the experience bar and fires the EnterStrengthResult guide event. InitCard and InitRune store
 * the ID, level and exp, so OnGUIClickDefDetails can later open the detail view for that item;
 * m_bIsCard picks which lookup it uses.
 */
using UnityEngine;

public class StrengthenResult : MonoBehaviour
{
    /// <summary>
    /// Selects the localized title. Each Init method accepts only its own pair of values and logs
    /// any other value, but it still builds the panel.
    /// </summary>
    public enum TitleType
    {
        StrengthCard,
        StrengthCardPreview,
        StrengthRune,
        StrenghtRunePreview,
        EvolutionCard,
        EvolutionCardPreview,
        WashCard,
        WsshCardPreview,
    }
	public Transform m_Cardparent;
	public GameObject m_objCardElement;
    public GameObject m_objRuneElement;

    public GameObject m_StrengthenCardObj;
    public GameObject m_StrengthenRuneObj;
	public GameObject m_EvolutionWashObj;

    public UISprite m_uisprExpRed;
    public UILabel m_labeExpNum;
	
	public UILabel m_uilabLevel;
	public StringIDLabel m_labelTitle;

    public Transform m_ParentObj;
	
	public StringIDLabel m_stringID1;
	
	private string m_strID;
	private int m_n32level;
	private int m_n32exp; 

    private bool m_bIsCard = true;
	
	void Awake()
	{
		// Set in Awake so the details label has its text before any Init call; InitEvolutionCard
		// later hides this label's parent.
		m_stringID1.stringID = "viewDetails";	
	}

	/// <summary>
	/// level1 and level2 are the levels before and after; both go to StrengthenCardObj. The card
	/// element, the level label and the bar use level2 and the given exp, not the stored record.
	/// </summary>
	public void InitCard(TitleType type,string id,int exp,int level1,int level2)
	{
        if (type == TitleType.StrengthCard)
        {
            m_labelTitle.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("enhanceResult");
        }
        else if (type == TitleType.StrengthCardPreview)
        {
            m_labelTitle.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("enhancePreview");
        }
        else
        {
            DebugLog.Log("Wrong Type");
        }

		
		UserCardInfo m_UserCardInfo = null;
		if(UserData.Instance.Cards != null)
		{
			m_UserCardInfo = UserData.Instance.Cards.GetUserCardInfo(id);			
		}
		else if(UserData.Instance.CardGroup != null)
		{
			m_UserCardInfo = UserData.Instance.CardGroup.GetUserCardInfo(id);
		}
		
		// Without a user record nothing is instantiated and m_strID keeps its earlier value, so
		// OnGUIClickDefDetails does nothing unless some Init call succeeded.
		if(m_UserCardInfo == null)
		{
			DebugLog.LogError("userCard == null");
			return;
		}
		
        m_bIsCard = true;
        m_strID = id;
		m_n32level = level2;
		m_n32exp = exp;
		
		GameObject tempObj = Instantiate(m_objCardElement) as GameObject;
		tempObj.transform.parent = m_Cardparent;
		tempObj.transform.localPosition = new Vector3(0,0,-1);
		tempObj.transform.localScale = new Vector3(1,1,1);
		tempObj.name = "CardElement_" + m_strID;
		
		m_uilabLevel.text = "Lv."+level2.ToString();
		
		UICardElement element = tempObj.GetComponent<UICardElement>();
		element.setCard(m_UserCardInfo.UserCardId, level2,false);
		
		GameObject StrengthenObj = Instantiate(m_StrengthenCardObj) as GameObject;
		StrengthenObj.transform.parent = this.m_ParentObj;
		StrengthenObj.transform.localPosition = Vector3.zero;
		StrengthenObj.transform.localScale = Vector3.one;
		
		StrengthenObj.gameObject.SetActive(true);
		
		StrengthenCardObj obj = StrengthenObj.GetComponent<StrengthenCardObj>();
        obj.Init(id, exp, level1, level2);
		
		CardInfo info = Singleton<CardDataBase>.Instance.GetCardForID(m_UserCardInfo.CardId);
		int tempLevel = level2 + 1;

        // Evolved cards use the higher cap, CardInfo.m_cn32MaxLevel2.
        int nMaxLevel = m_UserCardInfo.Evolution ? CardInfo.m_cn32MaxLevel2 : CardInfo.m_cn32MaxLevel;
		if(tempLevel > nMaxLevel)
		{
			m_uisprExpRed.fillAmount = 1;
			m_labeExpNum.text = "max";
		}
		else
		{
			// The bar shows progress within the current level: exp above ExpArray[level2], divided
			// by the gap to the next entry. For example, with ExpArray[3]=100, ExpArray[4]=250 and
			// exp 160 at level 3, the fill is 60/150 = 0.4 and the label reads "60/150".
			m_uisprExpRed.fillAmount = (float)(exp - info.ExpArray[level2])  /  (float)(info.ExpArray[tempLevel] - info.ExpArray[tempLevel-1]);
			m_labeExpNum.text = (exp - info.ExpArray[level2]).ToString() + "/" + (info.ExpArray[tempLevel] - info.ExpArray[tempLevel-1]).ToString();
		}

        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterStrengthResult);
	}

	/// <summary>
	/// Shows the evolution or wash outcome from the stored user card rather than from passed
	/// levels. The skill strings and wash count go to EvolutionWashObj, and the element is drawn at
	/// skill level CardInfo.m_cn32SkillLevel2. This method does not set m_strID, m_n32level or
	/// m_bIsCard.
	/// </summary>
	public void InitEvolutionCard(TitleType type ,string id, string strSkillNew, string strSkillLevel ,string strSkillOld, int washTime, bool isPreview)
	{
		if (type == TitleType.EvolutionCard)
		{
			m_labelTitle.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("evolutionResult");
		}
		else if (type == TitleType.EvolutionCardPreview)
		{
			m_labelTitle.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("evolutionPreview");
		}
		else if (type == TitleType.WashCard)
		{
			m_labelTitle.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("SuccinctResult");
		}
		else if(type == TitleType.WsshCardPreview)
		{
			m_labelTitle.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("SuccinctPreview");
		}
        else
        {
            DebugLog.Log("Wrong Type");
        }
		// Hides the object that holds the label set in Awake.
		m_stringID1.transform.parent.gameObject.SetActive(false);
		
		UserCardInfo m_UserCardInfo = null;
		if(UserData.Instance.Cards != null)
		{
			m_UserCardInfo = UserData.Instance.Cards.GetUserCardInfo(id);			
		}
		else if(UserData.Instance.CardGroup != null)
		{
			m_UserCardInfo = UserData.Instance.CardGroup.GetUserCardInfo(id);
		}
		
		if(m_UserCardInfo == null)
		{
			DebugLog.LogError("userCard == null");
			return;
		}
		
		GameObject tempObj = Instantiate(m_objCardElement) as GameObject;
		tempObj.transform.parent = m_Cardparent;
		tempObj.transform.localPosition = new Vector3(0,0,-1);
		tempObj.transform.localScale = new Vector3(1,1,1);
		tempObj.name = "CardElement_" + m_strID;
		
		UICardElement element = tempObj.GetComponent<UICardElement>();
		element.setCard(m_UserCardInfo.UserCardId, CardInfo.m_cn32SkillLevel2, false, true);
		
		CardInfo cInfo = Singleton<CardDataBase>.Instance.GetCardForID(m_UserCardInfo.CardId);

		m_uilabLevel.text = "Lv."+m_UserCardInfo.Level.ToString();
		
		GameObject StrengthenObj = Instantiate(m_EvolutionWashObj) as GameObject;
		StrengthenObj.transform.parent = this.m_ParentObj;
		StrengthenObj.transform.localPosition = Vector3.zero;
		StrengthenObj.transform.localScale = Vector3.one;
		EvolutionWashObj obj = StrengthenObj.GetComponent<EvolutionWashObj>();
		obj.Init(id,strSkillNew,strSkillLevel,strSkillOld, washTime, isPreview);
		
		int tempLevel = m_UserCardInfo.Level + 1;
		
		// The cap here is always the evolved one, whatever the card's Evolution flag says.
		int nMaxLevel = CardInfo.m_cn32MaxLevel2;
		if(tempLevel > nMaxLevel)
		{
			m_uisprExpRed.fillAmount = 1;
			m_labeExpNum.text = "max";
		}
		else
		{
			// Same per-level fraction as in InitCard, but taken from the record's stored Level and
			// Exp.
			m_uisprExpRed.fillAmount = (float)(m_UserCardInfo.Exp - cInfo.ExpArray[m_UserCardInfo.Level])  /  (float)(cInfo.ExpArray[tempLevel] - cInfo.ExpArray[tempLevel-1]);
			m_labeExpNum.text = (m_UserCardInfo.Exp - cInfo.ExpArray[m_UserCardInfo.Level]).ToString() + "/" + (cInfo.ExpArray[tempLevel] - cInfo.ExpArray[tempLevel-1]).ToString();
		}

        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterStrengthResult);
	}

    /// <summary>
    /// Rune counterpart of InitCard; it clears m_bIsCard, so the details view uses the rune lookup.
    /// </summary>
    public void  InitRune(TitleType type, string id, int exp, int level1, int level2)
    {
        if (type == TitleType.StrengthRune)
        {
            m_labelTitle.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("enhanceResult");
        }
        else if (type == TitleType.StrenghtRunePreview)
        {
            m_labelTitle.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("enhancePreview");
        }
        else
        {
            DebugLog.Log("Wrong Type");
        }
		
		UserRuneInfo m_UserRuneInfo = null;
		if(UserData.Instance.Runes != null)
		{
			m_UserRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(id);			
		}
		else if(UserData.Instance.CardGroup != null)
		{
			m_UserRuneInfo = UserData.Instance.CardGroup.GetUserRuneInfo(id);
		}
		
		if(m_UserRuneInfo == null)
		{
			DebugLog.LogError("userruneInfo == null");
			return;
		}
		
        m_bIsCard = false;
        m_strID = id;
        m_n32level = level2;
        m_n32exp = exp;

        GameObject tempObj = Instantiate(m_objRuneElement) as GameObject;
		tempObj.transform.parent = m_Cardparent;
		tempObj.transform.localPosition = new Vector3(0,0,-1);
		tempObj.transform.localScale = new Vector3(1,1,1);
        tempObj.name = "RuneElement_" + m_strID;

        m_uilabLevel.text = "Lv." + level2.ToString();

        UIRuneElement element = tempObj.GetComponent<UIRuneElement>();
		element.setRune(m_UserRuneInfo.UserRuneId, level2,false);

        GameObject StrengthenObj = Instantiate(m_StrengthenRuneObj) as GameObject;
        StrengthenObj.transform.parent = this.m_ParentObj;
        StrengthenObj.transform.localPosition = Vector3.zero;
        StrengthenObj.transform.localScale = Vector3.one;

        StrengthenObj.gameObject.SetActive(true);

        StrengthenRuneObj obj = StrengthenObj.GetComponent<StrengthenRuneObj>();
        obj.Init(id, exp, level1, level2);

        RuneInfo info = Singleton<RuneDataBase>.Instance.GetRuneForID(m_UserRuneInfo.RuneId);
        int tempLevel = level2 + 1;
        // Compares with >= against RuneInfo.m_cn32MaxLevel, whereas the card paths use >, so the
        // bar reads "max" as soon as the next level reaches the cap.
        if (tempLevel >= RuneInfo.m_cn32MaxLevel)
        {
            m_uisprExpRed.fillAmount = 1;
            m_labeExpNum.text = "max";
        }
        else
        {
            m_uisprExpRed.fillAmount = (float)(exp - info.ExpArray[level2]) / (float)(info.ExpArray[tempLevel] - info.ExpArray[tempLevel - 1]);
            m_labeExpNum.text = (exp - info.ExpArray[level2]).ToString() + "/" + (info.ExpArray[tempLevel] - info.ExpArray[tempLevel - 1]).ToString();
        }

        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterStrengthResult);
    }

    /// <summary>
    /// Opens the detail window for the item last stored by InitCard or InitRune, with the saved
    /// level and exp rather than the record's. Only the evolution, wash and skill values come from
    /// the record, which is looked up in Cards or Runes.
    /// </summary>
    void OnGUIClickDefDetails()
    {
        if (string.IsNullOrEmpty(m_strID))
        {
            return;
        }

        if (m_bIsCard)
        {
            UserCardInfo m_userCardInfo = UserData.Instance.Cards.GetUserCardInfo(m_strID);
            IxleniaCardDetails.CreateBaseCardID(m_userCardInfo.CardId, m_n32level, m_n32exp, null, null, true, m_userCardInfo.Evolution, m_userCardInfo.WashTime, m_userCardInfo.SkillNew, null);
        }
        else
        {
            UserRuneInfo m_userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(m_strID);
            IxleniaCardDetails.CreateBaseRuneID(m_userRuneInfo.RuneId, m_n32level, m_n32exp, null, null, null, true);
        }
    }

	/// <summary>
	/// Asks UISystem to step back from this panel's object.
	/// </summary>
	private void OnClickBackButton()
	{
		UISystem.Instance.Backward(this.gameObject);
	}
}
