/*
 * Shows one card in the main store: name, attack, first HP value, wait time, quality stars, race
 * and head picture. It can show the card as a whole card or as a fragment. SetCardID fills the
 * view and records the id and fragment flag. OnClick later uses these two values to open the
 * matching detail view.
 */
using UnityEngine;

public class StoreCard : MonoBehaviour {

	private string m_strID;

	public UITexture m_texHeaderPic;
	public StringIDLabel m_labelRace;

	public UILabel m_labelAtk;
	public UILabel m_labelHp;
	public UILabel m_labelName;
	public UILabel m_labelTimeWait;
	public CardQualityManager m_cardQualityManager;
	public StringIDLabel m_labelTxt1;

	public GameObject m_objFrag;

	private bool m_isFrag;
	public GameObject[] buttonTag = new GameObject[2];

	private void Awake()
	{
		m_labelTxt1.stringID = "faction";
		// For English, the faction label, the attack and HP labels and both button tags are moved
		// to fixed offsets.
		if( GameClient.Instance.m_strLanguage == "en" )
		{
			m_labelTxt1.transform.localPosition = new Vector3(189.5f, -32.41f, -4f);
			buttonTag[0].transform.localPosition = new Vector3(531.7f, -32.5f, -4f);
			m_labelAtk.transform.localPosition = new Vector3(593.1f, -32.5f, -4f);
			m_labelHp.transform.localPosition = new Vector3(592.9f, 21.2f, -4f);
			buttonTag[1].transform.localPosition = new Vector3(546.2f, 22.15f, -4f);
		}
	}

	public void SetCardID( string id )
	{
		SetCardID( id, false);
	}

	public void SetCardID( string id, bool isFrag )
	{
		// The id is stored before the lookup. For an unknown id the method returns early, so the
		// labels and m_isFrag still hold their old values while a click uses the new id.
		m_strID = id;

		CardInfo cardInfo = CardDataBase.Instance.GetCardForID( id );
		if( cardInfo == null )
		{
			return;
		}

		if (isFrag)
		{
			m_labelName.text = cardInfo.CardName + LanguageSystem.Instance.IDTable.GetUIString("chip");
		}
		else
		{
			m_labelName.text = cardInfo.CardName;
		}
		m_labelName.color = cardInfo.StarColor;
		m_labelAtk.text = cardInfo.Attack.ToString();
		m_labelHp.text = cardInfo.HpArray[ 0 ].ToString();
		m_labelTimeWait.text = cardInfo.Wait;
		m_cardQualityManager.gameObject.SetActive(true);
		m_cardQualityManager.setCardQuality(cardInfo.Star, CardQualityManager.IconSize.Null);

		// Race codes "1" to "4" select a faction text, and "98" and "99" select items. Any other
		// code keeps "kindom".
		string strRace = "kindom";
		switch(cardInfo.Race)
		{
		case "1":
			strRace = "kindom";
			break;
		case "2":
			strRace = "senlin";
			break;
		case "3":
			strRace = "manghuan";
			break;
		case "4":
			strRace = "hell";
			break;
		case "98":
		case "99":
			strRace = "items";
			break;
		}

		m_labelRace.stringID = strRace;

		m_isFrag = isFrag;
		if( isFrag )
		{
			m_objFrag.SetActive(true);
		}
		else
		{
			m_objFrag.SetActive(false);
		}

		// The callback only sets the texture when the asset loaded and the UITexture reference is
		// still set.
		ResourceSystem.Load( Common.GetCardHeadPath( cardInfo.CardId ), delegate( Object asset ) 
		                    {
			if( asset != null && m_texHeaderPic != null )
			{
				m_texHeaderPic.mainTexture = asset as Texture;
			}
		});

	}

	private void OnClick()
	{
		// The m_isFrag flag from the last successful SetCardID decides whether the fragment detail
		// view or the full card detail view opens.
		if( m_isFrag )
		{

			IxleniaCardDetails.CreateBaseFragID( m_strID, null );
		}
		else
		{

			IxleniaCardDetails.CreateBaseCardID( m_strID, null, null, null, false );

		}
	}
}
