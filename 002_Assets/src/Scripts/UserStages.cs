/*
 * Tracks a player's progress through stages and maps, using JsonData records and the layout in
 * MapDataBase. UserStages builds one UserMap per entry in MapDataBase.Instance.MapArray, then
 * wraps each JSON record as a UserStage, indexes it by stage ID and slots it into its map by rank.
 * UserMap derives star totals and finish and unlock state from its slots, and it reads the
 * previous map through UserData.Instance.Stages.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class UserStage
{
    /// <summary>
    /// Properties read and write this record directly, so setting Star or CounterTime changes the
    /// JsonData that was passed in.
    /// </summary>
    JsonData m_pobjData = null;
	public UserStage( JsonData data )
	{
        m_pobjData = data;
    }

    public virtual string ID
    {
        get {
            return m_pobjData["MapStageDetailId"].ToString();
        }
    }

    public string MapID
    {
        get
        {
            return m_pobjData["MapStageId"].ToString();
        }
    }

    public int Star
    {
        get {
            // int.Parse throws if the stored text is not an integer.
            return int.Parse(m_pobjData["FinishedStage"].ToString());
        }
        set {
            m_pobjData["FinishedStage"] = value;
        }
    }

	public int CounterTime
	{
		get {
			return int.Parse(m_pobjData["CounterAttackTime"].ToString());
		}
		set {
			m_pobjData["CounterAttackTime"] = value;
		}
	}

	public bool hasCounter
	{
		get {
			// With CounterTime 1000, an Epoch of 999 gives false and an Epoch of 1000 gives true.
			// Setting true does nothing, and setting false writes 0.
			return CounterTime > 0 && Common.Epoch >= CounterTime;
		}
		set {
			if (value)
				return;
			CounterTime = 0;
		}
	}

}

public class UserMap
{
	string m_strMapID;
	UserStage[] m_szStages;

	public UserMap(string mapID)
	{
		m_strMapID = mapID;
		MapDataBase.MapData m  = MapDataBase.Instance.GetMapData(ID);
		// Slots are indexed by stage rank, so AddStage needs each rank in 0..StageCount-1; empty
		// slots stay null and are skipped below.
		m_szStages = new UserStage[m.StageCount];
	}

	public void AddStage( UserStage stage )
	{
		MapDataBase.StageData s = MapDataBase.Instance.GetStageData( stage.ID );
		m_szStages[s.Rank] = stage;
	}

	public string ID
	{
		get { return m_strMapID; }
	}

	public int Star
	{
		get {
			int rst = 0;
			foreach( UserStage s in m_szStages )
			{
				if(s != null)
				{
					rst+=s.Star;
				}
			}
			return rst;
		}
	}

	public bool isFinish
	{
		get {
			MapDataBase.MapData m  = MapDataBase.Instance.GetMapData(ID);
			// A map counts as finished once its boss stage has a record with at least one star.
			if( m_szStages[m.BossStage.Rank] == null) return false;
			return m_szStages[m.BossStage.Rank].Star > 0;
		}
	}

	public bool isActive
	{
		get {
			MapDataBase.MapData o  = MapDataBase.Instance.GetMapData(ID);
			MapDataBase.MapData p  = MapDataBase.Instance.GetMapData(o.Prev);
			// When Prev has no map data, the map is treated as the first one and the getter
			// returns true.
			if( p == null) return true;
			UserMap pm = UserData.Instance.Stages.GetMap(o.Prev);
			return pm.isFinish;
		}
	}

	public bool isOpen
	{
		get {
			MapDataBase.MapData o  = MapDataBase.Instance.GetMapData(ID);
			MapDataBase.MapData p  = MapDataBase.Instance.GetMapData(o.Prev);
			if( p == null) return true;
			UserMap pm = UserData.Instance.Stages.GetMap(o.Prev);
			// This also needs enough stars in the previous map: a finished previous map with 7
			// stars against NeedStar 9 stays closed.
			return pm.isFinish && pm.Star >= o.NeedStar;
		}
	}

	public bool hasCounter
	{
		get {
			foreach( UserStage s in m_szStages )
			{
				if( s != null && s.hasCounter ) return true;
			}
			return false;
		}
	}

}

public class UserStages
{
    JsonData m_pobjData = null;
    Dictionary<string, UserStage> m_pobjUserStages = null;
	Dictionary<string, UserMap> m_pobjUserMaps = null;

    public UserStages(JsonData data)
    {
        m_pobjData = data;
        m_pobjUserStages = new Dictionary<string, UserStage>();
		m_pobjUserMaps = new Dictionary<string, UserMap>();

		// Maps are created before stages are read so that AddStage finds them; an unknown MapID or
		// a repeated stage ID throws.
		for( int i = 0 ; i < MapDataBase.Instance.MapArray.Length ; i++ )
		{
			UserMap m = new UserMap(MapDataBase.Instance.MapArray[i].ID);
			m_pobjUserMaps.Add( m.ID , m );
		}


        if( m_pobjData == null ) return;
        for (int i = 0; i < m_pobjData.Count; i++)
        {
            JsonData info = m_pobjData[i];
            UserStage c = new UserStage(info);
            m_pobjUserStages.Add(c.ID, c);
			m_pobjUserMaps[c.MapID].AddStage(c);
        }
    }

    public UserStage GetStage(string stageID)
    {
        UserStage value;
        if (m_pobjUserStages.TryGetValue(stageID, out value))
            return value;
        return null;
    }

	public UserMap GetMap( string mapID )
	{
		UserMap value = null;
		if( m_pobjUserMaps.TryGetValue(mapID,out value) ) return value;
		return null;
	}

    public int Count
    {
        get
        {
            return m_pobjUserStages.Count;
        }
    }

    public bool IsStageActive(string stageID)
    {
        UserStage userStage = GetStage(stageID);
        if (userStage != null)
            return true;

        MapDataBase.StageData stageData = MapDataBase.Instance.GetStageData(stageID);
        if (stageData == null)
            return false;

		UserMap userMap = GetMap(stageData.MapID);
		if(stageData.isMaze)
		{
			return userMap.isFinish;
		}

		if(!stageData.hasLevel) return false;

        MapDataBase.StageData prevStageData = MapDataBase.Instance.GetStageData(stageData.Prev);
        UserStage prevStage = GetStage(stageData.Prev);
        if (stageData.isBranch)
        {
            // A branch stage needs its previous stage fully starred, so LevelCount 3 needs Star 3;
            // a main stage needs only one star on its previous stage, or no previous stage.
            return prevStage != null && prevStage.Star >= prevStageData.LevelCount;
        }
        else
            return prevStageData == null || ( prevStage != null && prevStage.Star > 0 );
    }

    /// <summary>
    /// Records a stage with one star and no counter time, only in the two dictionaries and not in
    /// the constructor's JsonData array; an existing ID throws.
    /// </summary>
    public UserStage CreateStage(string stageID)
    {
        MapDataBase.StageData stageData = MapDataBase.Instance.GetStageData(stageID);
        JsonData n = new JsonData();
        n["MapStageDetailId"] = stageID;
        n["MapStageId"] = stageData.MapID;
        n["FinishedStage"] = 1;
        n["CounterAttackTime"] = 0;
        UserStage c = new UserStage(n);
        m_pobjUserStages.Add(c.ID, c);
		m_pobjUserMaps[c.MapID].AddStage(c);
        return c;
    }
}
