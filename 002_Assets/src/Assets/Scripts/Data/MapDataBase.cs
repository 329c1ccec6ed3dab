/*
 * Builds an in-memory index of maps, their stages and each stage's levels from one JSON array.
 * That array is either read back from the DataBaseStorage cache at construction or fetched by
 * Refresh. Process takes at most m_n32MapStageNum maps, slots each MapData into MapArray by its
 * Rank, and fills two lookup dictionaries keyed by map ID and stage ID. MapData in turn slots its
 * StageData by rank, and StageData slots each Level by its 1-based Level number. Most properties
 * read their JSON node on access, so bad field values only fail when a property is read.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class MapDataBase : Singleton<MapDataBase> {

	public enum STAGE_TYPE
	{
		GAME_OVER = 4,
	}

	public class MapData
	{
		private int m_n32StarMax;
		private StageData[] m_szStages;
		private JsonData m_pobjData;
		private int m_n32BossStage = -1;
		private int m_n32MazeStage = -1;

		/// <summary>
		/// Stages are stored by their Rank, not by array order, so ranks must be unique and run
		/// from 0 to count-1; a rank that is never used leaves a null slot. If several stages are
		/// boss or maze stages, the last one in array order is remembered. StarMax adds up the
		/// level counts: stages with 3, 3 and 0 levels give 6.
		/// </summary>
		public MapData( JsonData data )
		{
			m_pobjData = data;
			m_szStages = new StageData[ m_pobjData["MapStageDetails"].Count ];
			JsonData stageDatas = m_pobjData["MapStageDetails"];
			for( int i = 0; i < stageDatas.Count; i++ )
			{
				JsonData pobjStageData = stageDatas[i];
				StageData stageData = new StageData( pobjStageData );
				m_szStages[stageData.Rank] = stageData;

				if( stageData.isBoss )
				{
					m_n32BossStage = stageData.Rank;
				}
				if ( stageData.isMaze )
				{
				    m_n32MazeStage = stageData.Rank;
				}
				m_n32StarMax += stageData.LevelCount;
			}
		}

		public StageData Get( int index )
		{
			// An index past the end gives null, but a negative index is not checked and throws.
			if( m_szStages == null || index >= m_szStages.Length )
				return null;
			return m_szStages[index];
		}

		public StageData LastStage
		{
			get
			{
				if( m_szStages == null || m_szStages.Length == 0 )
					return null;
                // This is the slot with the highest rank, so it is null if no stage used that
                // rank.
                return m_szStages[m_szStages.Length -1];
			}
		}

		public string ID
		{
			get { return m_pobjData["MapStageId"].ToString(); }
		}

		public string Name
		{
			get { return m_pobjData["Name"].ToString(); }
		}

		public int Rank
		{
			get { return int.Parse(m_pobjData["Rank"].ToString()); }
		}

		public int Reward
		{
			get { return int.Parse(m_pobjData["EverydayReward"].ToString()); }
		}

        public int MazeFloor
        {
            get { return int.Parse(m_pobjData["MazeCount"].ToString()); }
        }

		public int NeedStar
		{
			get { return int.Parse(m_pobjData["NeedStar"].ToString()); }
		}

		public string Prev
		{
			get { return m_pobjData["Prev"].ToString(); }
		}

		public string Next
		{
			get { return m_pobjData["Next"].ToString(); }
		}

		public int StageCount
		{
			get { return m_szStages.Length; }
		}

		public StageData BossStage
		{
			// A value of -1 means no boss stage was seen, and the property then returns null; the
			// maze stage below works the same way.
			get { return (m_n32BossStage >= 0 && m_n32BossStage < m_szStages.Length) ? m_szStages[m_n32BossStage] : null; }
		}

		public StageData MazeStage
		{
			get { return (m_n32MazeStage >= 0 && m_n32MazeStage < m_szStages.Length) ? m_szStages[m_n32MazeStage] : null; }
		}

		public int StarMax
		{
			get { return m_n32StarMax; }
		}

        public bool hasMaze
		{
			get
			{
				// Checks every slot for a maze stage rather than relying on m_n32MazeStage.
				foreach (var stage in m_szStages)
				{
					if (stage.isMaze)
					{
						return true;
					}
				}
				return false;
			}
		}

	}

	public class StageData
	{

		private Level[] m_szLevels;
		private JsonData m_pobjData;

		/// <summary>
		/// When Levels is null the level array stays null, so LevelCount is 0 and GetLevel returns
		/// null.
		/// </summary>
		public StageData( JsonData data )
		{
			m_pobjData = data;
			if (data["Levels"] == null)
				return;
			m_szLevels = new Level[ data["Levels"].Count ];
			for( int i = 0; i < m_szLevels.Length; i++ )
			{
				LitJson.JsonData pobjLevelData = data["Levels"][i];
				// The 1-based Level number sets the slot, so level 1 goes to index 0; the numbers
				// must cover 1..count exactly or the indexing throws or leaves gaps.
				int n32Index = int.Parse( pobjLevelData["Level"].ToString() ) - 1;
				m_szLevels[n32Index] = new Level( pobjLevelData );
			}

		}

		/// <summary>
		/// Takes a 0-based index, which is the level's Level number minus one.
		/// </summary>
		public Level GetLevel( int n32Index )
		{
			if( m_szLevels == null || n32Index >= m_szLevels.Length )
				return null;
			return m_szLevels[n32Index];
		}

		public string ID
		{
			get { return m_pobjData["MapStageDetailId"].ToString(); }
		}

		public string Name
		{
			get { return m_pobjData["Name"].ToString(); }
		}

		public string MapID
		{
			get { return m_pobjData["MapStageId"].ToString(); }
		}

		public int Rank
		{
			get { return int.Parse( m_pobjData["Rank"].ToString() ); }
		}

		public int Type
		{
			get { return int.Parse( m_pobjData["Type"].ToString() ); }
		}

		public bool isMaze
		{
			// Type codes used here are 0 branch, 1 trunk, 2 boss and 3 maze; isTrunk is also true
			// for boss stages.
			get { return Type == 3; }
		}

        //主幹線
        public bool isTrunk
		{
			get { return Type == 1 || isBoss; }
		}

        //NPC對戰
		public bool isBoss
		{
			get { return Type == 2; }
		}

        //副本
		public bool isBranch
		{
			get { return Type == 0; }
		}

		public string Icon
		{
			get { return m_pobjData["Icon"].ToString(); }
		}

		public string Fighter
		{
			get { return m_pobjData["FightName"].ToString(); }
		}

		public string FighterFace
		{
			get { return m_pobjData["FightImg"].ToString(); }
		}

		public int X
		{
			get { return int.Parse(m_pobjData["X"].ToString()); }
		}

		public int Y
		{
			get { return int.Parse(m_pobjData["Y"].ToString()); }
		}

		public string Prev
		{
			get { return m_pobjData["Prev"].ToString(); }
		}

		public string Next
		{
			get { return m_pobjData["Next"].ToString(); }
		}
        public string NextBranch 
        { 
            get { return m_pobjData["NextBranch"].ToString(); } 
        }

		public int LevelCount
		{
			get { return m_szLevels == null ? 0 : m_szLevels.Length; }
		}

		public bool hasLevel
		{
			get { return LevelCount != 0; }
		}

		public LitJson.JsonData DialoguePrev
		{
			get { return m_pobjData["Dialogue"]; }
		}

		public LitJson.JsonData DialoguePost
		{
			get { return m_pobjData["DialogueAfter"]; }
		}
	}

	public class Level
	{
		private JsonData m_pobjData;

		public Level( JsonData data )
		{
			m_pobjData = data;
		}

		public string StageID
		{
			get { return m_pobjData["MapStageDetailId"].ToString(); }
		}

		public int ID
		{
			get { return int.Parse( m_pobjData["Level"].ToString() ); }
		}

		public int HeroLevel
		{
			get { return int.Parse( m_pobjData["HeroLevel"].ToString() ); }
		}

		public string CardList
		{
			get { return m_pobjData["CardList"].ToString(); }
		}

		public string RuneList
		{
			get { return m_pobjData["RuneList"].ToString(); }
		}

		public string AchievementID
		{
			get { return m_pobjData["AchievementId"].ToString(); }
		}

		public string AchievementText
		{
			get { return m_pobjData["AchievementText"].ToString(); }
		}

		public int Energy
		{
			get { return int.Parse( m_pobjData["EnergyExpend"].ToString() ); }
		}

		public int EnergyExplore
		{
			get { return int.Parse(m_pobjData["EnergyExplore"].ToString()); }
		}

		public string BonusWin
		{
			get { return m_pobjData["BonusWin"].ToString(); }
		}

		public string BonusLose
		{
			get { return m_pobjData["BonusLose"].ToString(); }
		}

		public string AddedBonus
		{
			get { return m_pobjData["AddedBonus"].ToString(); }
		}

        //第一次完成
		public string FirstBonusWin
		{
			get { return m_pobjData["FirstBonusWin"].ToString(); }
		}

		public bool FirstBlood
		{
			// True when the first-win bonus string is non-empty.
			get { return !string.IsNullOrEmpty(FirstBonusWin); }
		}

		public string BonusExplore
		{
			get { return m_pobjData["BonusExplore"].ToString(); }
		}

		public string Hint
		{
			get { return m_pobjData["Hint"].ToString(); }
		}


	}

	private bool m_bLoaded;
	private LitJson.JsonData m_pobjMapStages;
	private HttpClient.OnResponse m_pfunOnUpdated;
	private MapData[] m_szMaps;

	private Dictionary<string, StageData> m_dictStages;
	private Dictionary<string, MapData> m_dictMaps;

	/// <summary>
	/// When the language table exists but has no "map" key, the constructor logs an error and
	/// returns early, so the cache is not read and IsLoaded stays false. When the table is null,
	/// the current m_n32MapStageNum is kept as it is. Cached data is used only if it parses to a
	/// JSON array.
	/// </summary>
	public MapDataBase()
	{
		m_dictStages = new Dictionary<string, StageData>();
		m_dictMaps = new Dictionary<string, MapData>();

		if (FunctionCtlSystem.m_objLanguageTable != null)
		{
			if (FunctionCtlSystem.m_objLanguageTable.Contains("map"))
			{
                GameClient.Instance.m_n32MapStageNum = int.Parse(FunctionCtlSystem.m_objLanguageTable["map"].ToString());
			}
			else
			{
				Debug.LogError("Can't find Key: map in FunctionCtlSystem");
                return;
			}
		}

		if( DataBaseStorage.HasKey("GetMapStageALL") )
		{
			m_pobjMapStages = LitJson.JsonMapper.ToObject( DataBaseStorage.GetString( "GetMapStageALL" ) );
			if( m_pobjMapStages.IsArray )
			{
				Process();
				m_bLoaded = true;
			}
		}
	}

	public bool IsLoaded
	{
		get { return m_bLoaded; }
	}

	public MapData[] MapArray
	{
		get { return m_szMaps; }
	}

	public MapData GetMapData( string mapID )
	{
		MapData mapData;
		if( m_dictMaps.TryGetValue( mapID, out mapData ) )
			return mapData;
		return null;
	}

	public StageData GetStageData( string stageID )
	{
		StageData stageData;
		if( m_dictStages.TryGetValue( stageID, out stageData ) )
			return stageData;
		return null;
	}

	/// <summary>
	/// Clears the loaded state before the request and posts the current map limit as stageNum;
	/// callbacks pile up as in the other data tables.
	/// </summary>
	public void Refresh( HttpClient.OnResponse callback )
	{
        m_pfunOnUpdated += callback;
		m_bLoaded = false;
		m_pobjMapStages = null;
        WWWForm form = new WWWForm();
        form.AddField("stageNum", GameClient.Instance.m_n32MapStageNum);
		HttpClient.Instance.Request( "mapstage.php?do=GetMapStageALL", form, OnGetStage );
	}

	/// <summary>
	/// A successful reply is cached and indexed before the callbacks run, so callbacks see a loaded
	/// table; a failed reply leaves the table unloaded.
	/// </summary>
	private void OnGetStage( Response ret )
	{
		if( ret.Success )
		{
			m_pobjMapStages = ret.Data;

			DataBaseStorage.SetString( "GetMapStageALL", m_pobjMapStages.ToJson() );
			
			Process();
			
			m_bLoaded = true;
		}
		if( m_pfunOnUpdated != null )
		{
			m_pfunOnUpdated( ret );
			m_pfunOnUpdated = null;
		}
	}
    
	/// <summary>
	/// Requires m_pobjMapStages to be set. The number of slots is the smaller of the array length
	/// and the limit: with 12 maps and a limit of 8 there are 8 slots, taken from the first 8 array
	/// entries. A map whose Rank is 8 or more is logged and skipped, which leaves some slot null.
	/// Both dictionaries are rebuilt from scratch, and a repeated map ID or stage ID makes
	/// Dictionary.Add throw.
	/// </summary>
	public void Process()
	{
		int n32MapCount = Mathf.Min(m_pobjMapStages.Count, GameClient.Instance.m_n32MapStageNum);

		m_szMaps = new MapData[n32MapCount];
		m_dictMaps.Clear();
		m_dictStages.Clear();

		for( int i = 0; i < n32MapCount; i++ )
		{
            if (i >= GameClient.Instance.m_n32MapStageNum)
            {
                continue;
            }

			JsonData pobjMapData = m_pobjMapStages[i];
			MapData mapData = new MapData( pobjMapData );

			int n32Rank = int.Parse( pobjMapData["Rank"].ToString() );

			if( n32Rank >= m_szMaps.Length ) 
			{
				DebugLog.LogError( "MapUI rank out of range" );
				continue;
			}
			m_szMaps[n32Rank] = mapData;

			m_dictMaps.Add( pobjMapData["MapStageId"].ToString(), mapData );
			for( int j = 0; j < mapData.StageCount; j++ )
				m_dictStages.Add( mapData.Get( j ).ID, mapData.Get( j ) );
		}
		
		DebugLog.Log( "Map count: " + MapArray.Length + " stage count: " + m_dictStages.Count );
	}
}
