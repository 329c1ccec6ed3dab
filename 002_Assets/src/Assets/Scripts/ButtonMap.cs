/*
 * Drives one map button on the world map. SetUnLock binds the MapUI. For cleared maps it also
 * shows the counter-attack mark and redraws through OnSelected, which picks the background for the
 * selected, cleared or uncleared state. UnLock can attach a tip effect that Update removes about a
 * second later; a click or selection removes it sooner.
 */
using UnityEngine;

public class ButtonMap : MonoBehaviour 
{
	private string m_strMapID;
	public UISprite m_pobjBackground;
	public UILabel m_pobjID;
	public UIButton m_pobjButton;
	public UISprite m_pobjCounterAttack;
	public Color m_colorSelected;
	public Color m_colorUnSelected;
	public float m_fHeightAdjust;
	
	[HideInInspector]
	public MapUI m_pobjMap;
	
	private bool m_bSelected;	
	private float mTime = 0;
	private bool bHaveEffect = false;		
	private Effect m_pobjButtonEffect;
	private bool m_beActive = true;  //地图是否过关
	
	public string ID
	{
		get{return m_strMapID;}
		set{m_strMapID = value; m_pobjID.text = value;}
	}
	
	public bool HaveEffect
	{
		set{bHaveEffect = value;}
		get{return bHaveEffect;}
	}
	
	public void SetUnLock(MapUI pMap)
	{
		SetUnLock(pMap, true);
	}	
	public void SetUnLock(MapUI pMap, bool beActive)
	{
		m_beActive = beActive;
		m_pobjMap = pMap;
		
		// When beActive is false, only the stored flag and the map change. The background stays as
		// it is until OnSelected runs.
		if(beActive == true)
		{
			m_pobjBackground.spriteName = "valid_map_bk";
			if(UserData.Instance.Stages.GetMap(ID).hasCounter)
			{
				m_pobjCounterAttack.gameObject.SetActive(true);
			}
			else
			{
				m_pobjCounterAttack.gameObject.SetActive(false);
			}
			OnSelected(m_bSelected);
		}
	}
	
	void Update () 
	{
		if(HaveEffect == true)
		{
			// mTime starts at 0 and counts down until it drops to -1 or below, so the effect lasts
			// about one second of frame time.
			if(mTime > -1) 
			{
				mTime -= Time.deltaTime;
			}
			else
			{
				DestroyEffect();
				HaveEffect = false;
				mTime = 0;
			}
		}			
	}
	public void UnLock(MapUI pMap, bool beCreateEffect)
	{
	    if(beCreateEffect == true)
		{
			CreateEffect();
			HaveEffect = true;
		}
		SetUnLock(pMap);
	}	
	
	void OnClick()
	{
		DestroyEffect();
		if(m_pobjMap == null)
		{
			return;
		}
		m_pobjMap.LoadMap(m_strMapID);
	}

	public void OnSelected(bool selected)
	{
		if(selected)
		{
			DestroyEffect();
			m_pobjBackground.spriteName = "select_map_bk";
		}else
		{
			// Both branches set the same unselected colour; only the background differs between
			// cleared and uncleared maps.
			if(m_beActive == true)
			{
				m_pobjButton.defaultColor = m_colorUnSelected;
				m_pobjBackground.spriteName = "valid_map_bk";
			}else
			{
				m_pobjButton.defaultColor = m_colorUnSelected;
				m_pobjBackground.spriteName = "invalid_map_bk";
			}
			
			
		}
		m_bSelected = selected;
		m_pobjButton.UpdateColor(true, true);
	}
	
	
	void CreateEffect()
	{
		// While an effect exists, no second one is created.
		if(m_pobjButtonEffect != null)
		{
			return;
		}
		
		Effect.Create("Misc/Square_tip" ,(effect)=>{ 
			m_pobjButtonEffect = effect;
			m_pobjButtonEffect.transform.parent = this.transform;
			m_pobjButtonEffect.transform.localPosition = Vector3.zero;
			m_pobjButtonEffect.transform.localScale = Vector3.one;
		});
	}
	
	void DestroyEffect()
	{
		if(m_pobjButtonEffect == null)
		{
			return;
		}
		GameObject.Destroy(m_pobjButtonEffect.gameObject);
		m_pobjButtonEffect = null;
	}
}
