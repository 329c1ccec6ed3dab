/*
 * Shows one rune in the fight UI and plays its activation effects. Init binds the rune and enables
 * clicks, TakeEffect plays the effects once until Disable resets it, and a click pauses the battle
 * while the rune details are shown.
 */
using UnityEngine;

public class FightRune : MonoBehaviour 
{
	public UISprite m_pobjSprite;
	private Fighter.Rune m_pobjRune;
	private Effect m_pobjEffectEnable;
	private bool m_bTakeEffect = false;
	
	void Awake() 
	{
		// Keeps the icon from taking clicks until Init enables the button's collider.
		transform.GetChild(0).collider.enabled = false;
	}
	
	public void Init(Fighter.Rune pobjRune)
	{
		m_pobjRune = pobjRune;
        UIButton button = transform.GetComponentInChildren<UIButton>();
        button.collider.enabled = true;
        button.UpdateColor(isEnabled:true, instant:true);
		m_pobjSprite.gameObject.SetActive(true);
		m_pobjSprite.spriteName = "rune_active_"+m_pobjRune.m_pobjRuneData.Property;
	}
	
	public void TakeEffect(Callback cb)
	{
		// After the first activation, the callback still runs on the next tick, so the caller's
		// sequence continues without replaying the effects.
		if (m_bTakeEffect)
		{	
			GameClient.Instance.NextTick(cb);
			return;
		}
		
		m_bTakeEffect = true;
		
		// The glow is kept in m_pobjEffectEnable so that Disable can remove it.
		Effect.Create("fx_rune_active", delegate(Effect effect) {
			m_pobjEffectEnable = effect;
			m_pobjEffectEnable.transform.parent = m_pobjSprite.transform.parent;
			m_pobjEffectEnable.transform.localPosition = Vector3.zero;
		});
		
		// The property-specific effect shows the rune name at the battleground's effect locator
		// and receives the caller's callback.
		Effect.Create("fx_rune_"+m_pobjRune.m_pobjRuneData.Property, delegate(Effect effect) {
			effect.BroadcastMessage("Format", new string[1]{m_pobjRune.m_pobjRuneData.RuneName});
			effect.transform.parent = m_pobjRune.m_pobjOwner.m_pobjBattleGround.m_pobjFSEffectLocator;
			effect.transform.localPosition = Vector3.zero;
			effect.SetCallback(cb);
		});
	}
	
	public void Disable()
	{
		m_bTakeEffect = false;
		if (m_pobjEffectEnable!=null)
		{
			Destroy(m_pobjEffectEnable.gameObject);
			m_pobjEffectEnable = null;
		}
		m_pobjSprite.spriteName = "rune_deactive_"+m_pobjRune.m_pobjRuneData.Property;
	}
	
	void OnClick() 
	{
		if (m_pobjRune == null)
		{
			return;
		}
		// The battle stays paused until the details view calls back, which resumes it.
		m_pobjRune.m_pobjOwner.m_pobjBattleGround.Wrapper.Pause();
		IxleniaCardDetails.CreateBaseRuneID(m_pobjRune.ProtoType,
                                           m_pobjRune.Level,
		                                   0, 
		                                   null,
		                                   null,
		                                   delegate(string id, int btnid)
		{
			m_pobjRune.m_pobjOwner.m_pobjBattleGround.Wrapper.Resume();
			return;
		},false);
	}
}
