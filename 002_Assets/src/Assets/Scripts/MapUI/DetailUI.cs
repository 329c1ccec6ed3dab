/*
 * Fills the stage window from the map database and the user's stage record: name, opponent, an
 * opponent face loaded asynchronously, and one level button per level. The stage's star count is
 * written to the static StageUI.m_n32StarCount before the buttons are built, and each button also
 * receives it. Clicking any level closes the window and asks MapUI to start the battle for this
 * stage.
 */
using UnityEngine;

// The stage window ("MapStage/StageUI"): the stage's opponent and levels; the next level to beat starts the battle.
public class DetailUI : MonoBehaviour
{
    public UILabel m_pobjName = null;
    public UILabel m_pobjFighter = null;
    public UITexture m_pobjFighterFace = null;
    public UIGrid m_pobjGrid = null;
    public GameObject m_pobjLevelPrefab = null;

    private MapUI m_pobjMapUI = null;
    private string m_strStageID = null;

    public void Init(MapUI pobjMapUI, string strStageID)
    {
        m_pobjMapUI = pobjMapUI;
        m_strStageID = strStageID;

        MapDataBase.StageData stageData = Singleton<MapDataBase>.Instance.GetStageData(strStageID);
        UserStage userStage = UserData.Instance.Stages.GetStage(strStageID);
        // A stage with no user record counts as 0 stars.
        StageUI.m_n32StarCount = userStage == null ? 0 : userStage.Star;

        m_pobjName.text = stageData.Name;
        m_pobjFighter.text = stageData.Fighter;
        ResourceSystem.Load(Common.GetCardHeadPath(stageData.FighterFace), delegate(Object texture)
        {
            // The window may be gone when the texture arrives, so the face is set only if both the
            // texture and the widget still exist.
            if (texture != null && m_pobjFighterFace != null)
            {
                m_pobjFighterFace.mainTexture = texture as Texture;
            }
        });

        for (int i = 0; i < stageData.LevelCount; i++)
        {
            GameObject pobjLevel = Instantiate(m_pobjLevelPrefab) as GameObject;
            pobjLevel.transform.parent = m_pobjGrid.transform;
            pobjLevel.transform.localPosition = Vector3.zero;
            pobjLevel.transform.localScale = Vector3.one;
            pobjLevel.name = i.ToString();

            ButtonBattle button = pobjLevel.GetComponent<ButtonBattle>();
            button.SetLevel(i);
            button.Init(stageData, StageUI.m_n32StarCount, i);
            UIEventListener.Get(pobjLevel).onClick = OnClickLevel;
        }
        m_pobjGrid.Reposition();
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterStageUI);
    }

    /// <summary>
    /// The clicked level object is not read: every level starts the same stage.
    /// </summary>
    void OnClickLevel(GameObject pobjLevel)
    {
        UISystem.Instance.Backward(gameObject);
        m_pobjMapUI.StartBattle(m_strStageID);
    }

    void OnReturn()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
