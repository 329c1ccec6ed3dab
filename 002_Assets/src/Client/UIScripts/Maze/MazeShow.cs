/*
 * Shows one maze floor and its progress counters, loading the floor data from the server. When no
 * stage id is given, Init sends a mystic-maze request by layer; otherwise it sends a stage request
 * for that map and layer. Both replies go to OnGetMaze, which derives the counters, fills the
 * labels and builds the Maze. DownStairs and UpStairs set m_bUpStairs and then call Init again for
 * the adjacent floor, and the next reply passes that flag to the Maze.
 */
using UnityEngine;
using LitJson;

public class MazeShow : MonoBehaviour
{
	public Maze m_pobjMaze;
	public StringIDLabel m_pobjName;
	public UISprite m_pobjDoor;
	public UILabel m_pobjLabelFloor;
	public UILabel m_pobjLabelTreasure;
	public UILabel m_pobjLabelMob;
	private string m_strStageID;
	private string m_strMapID;
	private int m_n32Floor;
	private int m_n32TreasureCount;
	private int m_n32TreasureMax;
	private int m_n32MobCount;
	private int m_n32MobMax;
	private JsonData m_pobjMazeData;
	private MapUI m_mapUI;
	private bool m_bUpStairs = true;

	public string StageID
	{
		get { return m_strStageID; }
	}

	public string MapID
	{
		get { return m_strMapID; }
	}

	public int Floor
	{
		get { return m_n32Floor; }
	}

	public int FloorMax
	{
		// Read from the latest floor reply, so it is only usable after OnGetMaze has stored data.
		get { return int.Parse(m_pobjMazeData["TotalLayer"].ToString()); }
	}

	public int TreasureCount
	{
		get { return m_n32TreasureCount; }
		set { m_n32TreasureCount = value; }
	}

	public int TreasureMax
	{
		get { return m_n32TreasureMax; }
	}

	public int MobCount
	{
		get { return m_n32MobCount; }
		set { m_n32MobCount = value; }
	}

	public int MobMax
	{
		get { return m_n32MobMax; }
	}

	public bool AllTreasureGot
	{
		// This is an equality test, not at-least, so it becomes true only when the count reaches
		// the maximum exactly.
		get { return TreasureCount == TreasureMax; }
	}

	public bool AllMobSlain
	{
		get { return MobCount == MobMax; }
	}

	public void Init(string stageID, int layer)
	{
		// Reuses the MapUI saved by an earlier call, so floor changes keep the same map.
		Init(m_mapUI, stageID, layer);
	}

	public void Init(MapUI mapUI, string stageID, int layer)
	{
		m_mapUI = mapUI;
		if (string.IsNullOrEmpty(stageID))
		{
			WWWForm form = new WWWForm();
			form.AddField("Layer", layer.ToString());
			HttpClient.Instance.Request("maze.php?do=MysticMazeInfo", form, OnGetMaze);
			m_n32Floor = layer;
			m_strMapID = "100";
			m_strStageID = stageID;
			m_pobjName.stringID = "Crossing_mysticmaze_1";
		}
		else
		{
			m_strStageID = stageID;
			MapDataBase.StageData stage = Singleton<MapDataBase>.Instance.GetStageData(stageID);
			m_strMapID = stage.MapID;
			m_n32Floor = layer;
			m_pobjName.stringID = "Crossing" + MapID + "_" + (stage.Rank + 1);
			UISystem.Instance.ShowLoading(gameObject);
			WWWForm form = new WWWForm();
			form.AddField("MapStageId", MapID);
			form.AddField("Layer", layer);
			HttpClient.Instance.Request("maze.php?do=Info", form, OnGetMaze);
		}
	}

	private void OnLoad(UISystem.LoadOperation op)
	{
		if (GameClient.Instance.m_strLanguage == "en")
		{
			m_pobjName.FontSize = new Vector2(40f, 40f);
		}
		// Keeps the screen in its loading state until OnGetMaze calls OnLoadOK.
		op.bInLoading = true;
	}

	private void OnTestLogin()
	{
		Init("13", 1);
	}

	private void OnGetMaze(Response ret)
	{
		UISystem.Instance.OnLoadOK(gameObject);
		if (!ret.Success)
		{
			UISystem.Instance.Backward(gameObject);
			return;
		}
		m_pobjMazeData = ret.Data;
		m_n32TreasureMax = int.Parse(m_pobjMazeData["BoxNum"].ToString());
		// Counts are totals minus remaining; for example, BoxNum 5 and RemainBoxNum 2 show 3/5.
		m_n32TreasureCount = m_n32TreasureMax - int.Parse(m_pobjMazeData["RemainBoxNum"].ToString());
		m_n32MobMax = int.Parse(m_pobjMazeData["MonsterNum"].ToString());
		m_n32MobCount = m_n32MobMax - int.Parse(m_pobjMazeData["RemainMonsterNum"].ToString());
		m_pobjLabelFloor.text = Floor + "/" + FloorMax;
		// The door appears only on the first floor.
		m_pobjDoor.gameObject.SetActive(Floor == 1);
		m_pobjLabelTreasure.text = TreasureCount + "/" + TreasureMax;
		m_pobjLabelMob.text = MobCount + "/" + MobMax;
		m_pobjMaze.Init(this, ret.Data, m_bUpStairs);
		DebugLog.Log(ret.Data.ToJson());
		Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterMazeEntrance, m_mapUI != null ? m_mapUI.m_pobjWrapper : null);
	}

	public void DownStairs()
	{
		// Does nothing on the first floor. The flag is set before Init so that the reply for the
		// lower floor passes false to Maze.Init.
		if (Floor <= 1)
			return;
		m_bUpStairs = false;
		Init(StageID, Floor - 1);
	}

	public void UpStairs()
	{
		// Does nothing on the top floor, and the check needs maze data already loaded.
		if (Floor >= FloorMax)
			return;
		m_bUpStairs = true;
		Init(StageID, Floor + 1);
	}

	public void RaiseTreasure()
	{
		TreasureCount++;
		m_pobjLabelTreasure.text = TreasureCount + "/" + TreasureMax;
	}

	public void RaiseMob()
	{
		MobCount++;
		m_pobjLabelMob.text = MobCount + "/" + MobMax;
	}

	public void FinishMaze()
	{
	}

	public void Backward()
	{
		UISystem.Instance.Backward(gameObject);
	}
}
