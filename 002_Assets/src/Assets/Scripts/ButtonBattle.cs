/*
 * Fills one level button of a stage. SetLevel must run first, because Init compares the player's
 * star count with that level to pick the finish mark, the intro text, the grey background and
 * whether the button can be clicked.
 */
using UnityEngine;

public class ButtonBattle : MonoBehaviour 
{
	public UISprite m_pobjBackground ;
	public StringIDLabel m_pobjOption;
	public GameObject m_pobjFinish;
	public StringIDLabel m_lbChangleLevel;
	public UILabel m_lbLevel;
	private int m_n32Level = 0;
	public void SetLevel(int n32Level) {
		m_n32Level = n32Level;
	}
	
	public void Init(MapDataBase.StageData stageData, int n32Star, int n32Index)
	{
		MapDataBase.Level lvl = stageData.GetLevel(m_n32Level) ;
		if(n32Star <= m_n32Level) {
			Destroy(m_pobjFinish.gameObject);
			m_lbChangleLevel.gameObject.SetActive(true);
			m_lbLevel.gameObject.SetActive(true);
			m_lbLevel.text = StageIntroLevelSystem.Instance.GetIntroLevel(stageData.ID,n32Index);
		}
		else {
			m_lbChangleLevel.gameObject.SetActive(false);
			m_lbLevel.gameObject.SetActive(false);
		}
		if(n32Star < m_n32Level)
		{
			m_pobjBackground.spriteName = "grey_bk";
		}
		
		// Only the level equal to the star count is clickable. With 2 stars, level 2 is enabled
		// and levels 0, 1 and 3 are not.
		if(n32Star == m_n32Level)
		{
			this.collider.enabled = true;
		}
		else
		{
			this.collider.enabled = false;
		}
		
		m_pobjOption.text  = lvl.AchievementText;
	}
}
