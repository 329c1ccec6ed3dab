/*
 * Shows one bet spot's token count and highlight, linking a UIButton to the parent's Bet call and
 * bet table through m_nBetID.
 */
#pragma warning disable 0219
#pragma warning disable 0414
using UnityEngine;

public class ButtonBet : MonoBehaviour {
	
	public int m_nBetID;
	public UILabel m_pobjBetCount;
	private UIButton m_pobjButton;
	private Color m_colorDisabled;

	public bool isEnabled 
	{ 
		get 
		{
			return m_pobjButton.isEnabled;
		}
		set
		{
			m_pobjButton.isEnabled = value;
		}
	}

	private RouletteInterface m_pobjParent;

	public void Init( RouletteInterface parent)
	{
		m_pobjParent = parent;

		m_pobjButton = GetComponent<UIButton>();

		m_pobjButton.disabledColor = new Color(0.3f,0.3f,0.3f,1);

		// Keeps the grey tint so that Clear and LightUP(false) can restore it after LightUP(true)
		// has set the disabled color to white.
		m_colorDisabled = m_pobjButton.disabledColor;

		Clear();
	}

	public void Clear()
	{
		m_pobjBetCount.text = string.Empty;

		m_pobjBetCount.gameObject.SetActive(false);

		m_pobjButton.disabledColor = m_colorDisabled;

		LightUP(false);
	}

	public void SetBetToken(int count)
	{
		// A count of zero or less leaves the label as it was.
		if( count <= 0 )
			return;
		
		m_pobjBetCount.text = count.ToString();

		m_pobjBetCount.gameObject.SetActive(true);
		
		LightUP(false);
	}
	
	void OnClick()
	{
		if( m_pobjParent != null )
			SetBetToken(m_pobjParent.Bet(m_nBetID));
	}

	void OnRefreshTokens()
	{
		// If the table has no entry for this id, the count label is hidden.
		if( m_pobjParent != null && m_pobjParent.m_dictBetTable.ContainsKey(m_nBetID) )
		{
			SetBetToken(m_pobjParent.m_dictBetTable[m_nBetID]);
		}
		else
			m_pobjBetCount.gameObject.SetActive(false);
	}

	public void LightUP(bool enable)
	{
		// Whitens the color that matches the button's current state, then calls UpdateColor so the
		// change is redrawn.
		if( enable )
		{
			if( isEnabled )
				m_pobjButton.defaultColor = Color.white;
			else
				m_pobjButton.disabledColor = Color.white;

			m_pobjButton.UpdateColor(isEnabled,true);
		}
		else
		{
			if( !isEnabled )
				m_pobjButton.disabledColor = m_colorDisabled;
			
			m_pobjButton.UpdateColor(isEnabled,true);
		}
	}
}
