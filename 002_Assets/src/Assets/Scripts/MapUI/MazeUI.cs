/*
 * Shows a maze stage's name from the map database, raises the maze guide event, and on enter opens
 * the maze view at floor 1 of the same stage.
 */
using UnityEngine;

// The maze stage window ("Maze/MazeUI"): names the maze and enters its first floor.
public class MazeUI : MonoBehaviour
{
    public StringIDLabel m_pobjName = null;

    private MapUI m_pobjMapUI = null;
    private string m_strStageID = null;

    public void Init(MapUI pobjMapUI, string strStageID)
    {
        m_pobjMapUI = pobjMapUI;
        m_strStageID = strStageID;

        MapDataBase.StageData stageData = Singleton<MapDataBase>.Instance.GetStageData(strStageID);
        // The string id is emptied and the stage name set as plain text.
        m_pobjName.stringID = string.Empty;
        m_pobjName.text = stageData.Name;
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterMaze, pobjMapUI.m_pobjWrapper);
    }

    void OnClickEnter()
    {
        UISystem.Instance.CreateLayer("Maze/MazeShow", delegate(GameObject layer)
        {
            layer.GetComponent<MazeShow>().Init(m_pobjMapUI, m_strStageID, 1);
        });
    }

    void OnReturn()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
