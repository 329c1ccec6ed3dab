/*
 * Drives a roulette betting panel. Init stores the RouletteInterface parent, collects the bet
 * buttons and other buttons under two roots and hooks token clicks, after which one token is
 * current and highlighted. Single-bet mode shows the cover and highlights the parent's Roller.
 * Lock ends that mode and disables every collected button, and Clear(true) restores them for a new
 * round.
 */
#pragma warning disable 0219
#pragma warning disable 0414
using UnityEngine;
public class BetPanel : MonoBehaviour
{
	public ButtonToken[] m_szTokens;
	public BetPanelCover m_pobjCover;
	public UIButton m_pobjRepeatButton;
	public UIButton m_pobjConfirmButton;
	public UIButton m_pobjSingleButton;
	public UIButton m_pobjResetButton;
	public Color m_colorDark = new Color(0.2f, 0.2f, 0.2f, 1);

	public bool InSingleBet
	{
		get { return m_bInSingleBet; }
	}

	public int CurrentToken
	{
		get { return m_nCurrentToken; }
		// A repeat or out-of-range index is ignored, so the old token is dimmed and the new one
		// highlighted only on a real change; with 5 tokens, setting 5 or -1 keeps the current
		// token.
		set 
		{
			if(m_nCurrentToken == value)
				return;

			if( value < 0 || value >= m_szTokens.Length)
				return;

			m_szTokens[m_nCurrentToken].Active(false);

			m_nCurrentToken = value;

			m_szTokens[m_nCurrentToken].Active(true);
		}
	}
	
	private int m_nCurrentToken;
	private bool m_bInSingleBet;

	// other
	public Transform m_pobjBetButtonRoot;
	private ButtonBet[] m_szBetButtons;
	public Transform m_pobjOtherButtonRoot;
	private UIButton[] m_szOtherButtons;

	private RouletteInterface m_pobjParent;

	public void Init(RouletteInterface parent)
	{
		m_pobjParent = parent;

		// Without includeInactive, GetComponentsInChildren collects only active children. The
		// arrays are filled only here, so Init must run before Lock, Clear or LightUP.
		m_szBetButtons = m_pobjBetButtonRoot.GetComponentsInChildren<ButtonBet>();
		m_szOtherButtons = m_pobjOtherButtonRoot.GetComponentsInChildren<UIButton>();

		foreach( ButtonBet btn in m_szBetButtons )
			btn.Init(parent);

		// Guards the default index 0 against an empty array or an unassigned slot.
		if( m_szTokens.Length > m_nCurrentToken && m_szTokens[m_nCurrentToken] != null )
			m_szTokens[m_nCurrentToken].Active(true);

		foreach( ButtonToken token in m_szTokens )
		{
			if( token == null )
				continue;

			token.OnClickEvent += this.OnClickToken;
		}
	}

	void OnClickToken()
	{
		// The token event carries no sender, so the clicked token is found by matching its
		// GameObject with the NGUI selected object.
		if( UICamera.selectedObject == null )
			return;

		for( int i = 0; i<m_szTokens.Length;i++)
			if( m_szTokens[i].gameObject == UICamera.selectedObject )
			{
				CurrentToken = i;
				break;
			}
	}

	void OnSingleBet()
	{
		if( m_bInSingleBet )
			return;
		
		if( !m_pobjParent.CanBet )
			return;

		m_bInSingleBet = true;

		m_pobjCover.Show(true);

		m_pobjParent.Roller.HightLight(true);
	}

	void OnFinishSingleBet()
	{
		if( !m_bInSingleBet )
			return;
		
		m_bInSingleBet = false;

		m_pobjCover.Hide();

		m_pobjParent.Roller.HightLight(false);
	}

	public void Lock()
	{
		OnFinishSingleBet();

		for( int i = 0 ; i < m_szBetButtons.Length; i++)
			m_szBetButtons[i].isEnabled = false;

		for( int i = 0; i < m_szOtherButtons.Length; i++)
			m_szOtherButtons[i].isEnabled = false;
	}

	public void Clear(bool newRound)
	{
		if( newRound )
		{
			m_pobjCover.Hide();

			for( int i = 0; i < m_szOtherButtons.Length; i++)
				m_szOtherButtons[i].isEnabled = true;
		}

		for( int i = 0 ; i < m_szBetButtons.Length; i++)
		{
			m_szBetButtons[i].Clear();

			if( newRound )
				m_szBetButtons[i].isEnabled = true;
		}
	}

	public void UpdateStatus()
	{
		m_pobjRepeatButton.isEnabled = m_pobjParent.CanRepeat;
		m_pobjConfirmButton.isEnabled = m_pobjParent.CanConfirm;
		m_pobjSingleButton.isEnabled = m_pobjParent.CanBet;
		m_pobjResetButton.isEnabled = m_pobjParent.CanConfirm;
	}

	public void LightUP(int nBetID)
	{
		for( int i = 0 ; i < m_szBetButtons.Length; i++)
		{
			if( m_szBetButtons[i].m_nBetID == nBetID )
			{
				m_szBetButtons[i].LightUP(true);
				break;
			}
		}
	}
}
