/*
 * Wraps one card's JSON object. Most properties read and int.Parse their field on each access,
 * while the HpArray, AttackArray and ExpArray arrays are parsed once in the constructor. Static
 * tables map a star count of 1..5 to a letter and a colour. ComparerByStar orders cards by higher
 * star first, then higher race, then higher id.
 */
using UnityEngine;
using LitJson;

public class CardInfo
{
	public class ComparerByStar : System.Collections.Generic.IComparer<CardInfo>
	{
		/// <summary>
		/// Returns -r, so larger values sort first: star 5 against star 3 gives -2. Race and CardId
		/// must be numeric strings or int.Parse throws.
		/// </summary>
		public int Compare(CardInfo x, CardInfo y)
		{
			int r = x.Star - y.Star;
			if (r == 0)
			{
				r = int.Parse(x.Race) - int.Parse(y.Race);
				if (r == 0)
					r = int.Parse(x.CardId) - int.Parse(y.CardId);
			}
			return -r;
		}
	}

	public static int m_cn32SkillLevel1 = 5;
	public static int m_cn32SkillLevel2 = 10;
	public static int m_cn32SkillLevel3 = 15;

	public static int m_cn32MaxLevel = 10;
	public static int m_cn32MaxLevel2 = 15;

	public static readonly float[] m_zn32CardBaseExp = { 0.6f, 0.7f, 0.8f, 0.9f, 1.0f };//每5星级对应的经验系数
	public static readonly int[] m_zn32CardBaseChg = {2, 3, 5, 8, 10};//每5星级对应的变身间隔

	/// <summary>
	/// Indexed by star - 1 through StarLv: 1 is "D" and 5 is "S".
	/// </summary>
	public static readonly string[] m_strStarLv = { "D", "C", "B", "A", "S" };
	/// <summary>
	/// Indexed the same way as m_strStarLv, through StarColor.
	/// </summary>
	public static readonly Color[] m_StarColor = new Color[] { new Color(0.898f, 0.9843f, 0.8863f), new Color(0.3255f, 0.9843f, 0.3255f), new Color(0.262745f, 0.82353f, 0.9843f), new Color(0.79216f, 0.098f, 0.99216f), new Color(0.917647f, 0.407843f, 0.03137255f) };

	/// <summary>
	/// The card's JSON object; each property reads its key from here.
	/// </summary>
	private JsonData m_pobjData;

	private int[] m_zn32HPArray;
	private int[] m_zn32AttackArray;
	private int[] m_zn32ExpArray;

	public CardInfo(JsonData data)
	{
		m_pobjData = data;
		// Each array is built only when its key exists and is non-empty; otherwise its property
		// returns null.
		if (m_pobjData.Contains("HpArray") && m_pobjData["HpArray"].Count > 0)
		{
			//0维是升级前原始值
			m_zn32HPArray = new int[m_pobjData["HpArray"].Count];
			for (int n32Index = 0; n32Index < m_pobjData["HpArray"].Count; ++n32Index)
			{
				m_zn32HPArray[n32Index] = int.Parse(m_pobjData["HpArray"][n32Index].ToString());
			}
		}
		if (m_pobjData.Contains("AttackArray") && m_pobjData["AttackArray"].Count > 0)
		{
			//0维是升级前原始值
			m_zn32AttackArray = new int[m_pobjData["AttackArray"].Count];
			for (int n32Index = 0; n32Index < m_pobjData["AttackArray"].Count; ++n32Index)
			{
				m_zn32AttackArray[n32Index] = int.Parse(m_pobjData["AttackArray"][n32Index].ToString());
			}
		}
		if (m_pobjData.Contains("ExpArray") && m_pobjData["ExpArray"].Count > 0)
		{
			//0维是升级前原始值
			m_zn32ExpArray = new int[m_pobjData["ExpArray"].Count];
			for (int n32Index = 0; n32Index < m_pobjData["ExpArray"].Count; ++n32Index)
			{
				// Empty entries are left at 0: ["10","","30"] becomes [10,0,30].
				if (!string.IsNullOrEmpty(m_pobjData["ExpArray"][n32Index].ToString()))
				{
					m_zn32ExpArray[n32Index] = int.Parse(m_pobjData["ExpArray"][n32Index].ToString());
				}
			}
		}
	}

	#region Base
	public string CardId
	{
		get { return m_pobjData["CardId"].ToString(); }
	}
	public string CardName
	{
		get { return m_pobjData["CardName"].ToString(); }
	}
	public int Cost
	{
		get { return int.Parse(m_pobjData["Cost"].ToString()); }
	}
	/// <summary>
	/// The star count is read from the "Color" key.
	/// </summary>
	public int Star
	{
		get { return int.Parse(m_pobjData["Color"].ToString()); }
	}
	public string StarLv
	{
		get 
		{
			// Clamped so out-of-range values map to the nearest entry: 0 gives "D" and 7 gives
			// "S".
			int lv = Mathf.Clamp(Star, 1, 5);
			return m_strStarLv[lv-1];
		}
	}
	public Color StarColor
	{
		get
		{
			int lv = Mathf.Clamp(Star, 1, 5);
			return m_StarColor[lv-1];
		}
	}
	public string Race
	{
		get { return m_pobjData["Race"].ToString(); }
	}
	public int Attack
	{
		get { return int.Parse(m_pobjData["Attack"].ToString()); }
	}
	public string Wait
	{
		get { return m_pobjData["Wait"].ToString(); }
	}
	public string Skill
	{
		get { return m_pobjData["Skill"].ToString(); }
	}
	public string LockSkill1
	{
		get { return m_pobjData["LockSkill1"].ToString(); }
	}
	public string LockSkill2
	{
		get { return m_pobjData["LockSkill2"].ToString(); }
	}
	public string ImageId
	{
		get { return m_pobjData["ImageId"].ToString(); }
	}
	public string FullImageId
	{
		get { return m_pobjData["FullImageId"].ToString(); }
	}
	public int Price
	{
		get { return int.Parse(m_pobjData["Price"].ToString()); }
	}
	public int BaseExp
	{
		get { return int.Parse(m_pobjData["BaseExp"].ToString()); }
	}
	public int Glory
	{
		get { return int.Parse(m_pobjData["Glory"].ToString()); }
	}
	public int EvoCost
	{
		get { return int.Parse(m_pobjData["EvoCost"].ToString()); }
	}
	public int RacePacket{
		get { return int.Parse(m_pobjData["RacePacket"].ToString());}
	}
	public int RacePacketRoll{
		get { return int.Parse(m_pobjData["RacePacketRoll"].ToString());}
	}
	public int OnlyNum
	{
		// Returns 0 when "MaxInDeck" is absent, unlike the other properties, which do not check
		// for their key.
		get { if (m_pobjData.Contains("MaxInDeck")) { return int.Parse(m_pobjData["MaxInDeck"].ToString()); } return 0; }
	}

	public bool CanDecompose
	{
		// Only the exact value 1 counts as true.
		get { return int.Parse(m_pobjData["CanDecompose"].ToString()) == 1 ? true : false; }
	}

	public int Rank
	{
		get { return int.Parse(m_pobjData["Rank"].ToString()); }
	}

	public int Fragment
	{
		get { return int.Parse(m_pobjData["Fragment"].ToString()); }
	}

	public int ComposePrice
	{
		get { return int.Parse(m_pobjData["ComposePrice"].ToString()); }
	}
	
	public int DecomposeGet
	{
		get { return int.Parse(m_pobjData["DecomposeGet"].ToString()); }
	}
		
	public int DungeonsCard
	{
		get { return int.Parse(m_pobjData["DungeonsCard"].ToString()); }
	}
	
	public int DungeonsFrag
	{
		get { return int.Parse(m_pobjData["DungeonsFrag"].ToString()); }
	}

	public int FragMaze
	{
		get { return int.Parse(m_pobjData["FragMaze"].ToString()); }
	}

	public int FragRobber
	{
		get { return int.Parse(m_pobjData["FragRobber"].ToString()); }
	}
	
	public int FragSeniorPacket
	{
		get { return int.Parse(m_pobjData["FragSeniorPacket"].ToString()); }
	}
	
	public int FragMasterPacket
	{
		get { return int.Parse(m_pobjData["FragMasterPacket"].ToString()); }
	}
	
	public int FragNewYearPacket
	{
		get { return int.Parse(m_pobjData["FragNewYearPacket"].ToString()); }
	}
	
	public int FragMagicCard
	{
		get { return int.Parse(m_pobjData["FragMagicCard"].ToString()); }
	}

	public int FragRacePacket
	{
		get { return int.Parse(m_pobjData["FragRacePacket"].ToString()); }
	}

	//竞价排行(按星级)
	public int PriceRank
	{
		get { return int.Parse(m_pobjData["PriceRank"].ToString()); }
	}
	
	//活动宝箱
	public int ActivityPacket
	{
		get { return int.Parse(m_pobjData["ActivityPacket"].ToString()); }
	}
	//活动宝箱掉落率
	public int ActivityPacketRoll
	{
		get { return int.Parse(m_pobjData["ActivityPacketRoll"].ToString()); }
	}
	//生命
	public int[] HpArray
	{
		get { return m_zn32HPArray; }
	}
	//攻击力,弃用
	public int[] AttackArray
	{
		get { return m_zn32AttackArray; }
	}
	//经验
	public int[] ExpArray
	{
		get { return m_zn32ExpArray; }
	}
	#endregion
}
