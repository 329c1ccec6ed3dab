/*
 * Wraps one rune's JSON record, exposing its fields through properties that read and parse the
 * record on each access. Only ExpArray is parsed once, in the constructor, into an int array.
 * ComparerByStar orders runes for RuneDataBase.GetRunes by star, then property, then ID.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class RuneInfo
{
	private LitJson.JsonData m_pobjData;
	private int[] m_zn32ExpArray;
	public static int m_cn32MaxLevel = 5;

	public static readonly int[] m_zn32RuneBaseChg = new int[] { 10, 12, 20, 30, 40 };

	public RuneInfo( LitJson.JsonData data )
	{
		m_pobjData = data;
		// ExpArray stays null when the key is missing or the list is empty.
		if( m_pobjData.Contains("ExpArray") && m_pobjData["ExpArray"].Count > 0)
		{
			m_zn32ExpArray = new int[m_pobjData["ExpArray"].Count];
			for(int i = 0; i < m_pobjData["ExpArray"].Count; i++)
			{
				m_zn32ExpArray[i] = int.Parse(m_pobjData["ExpArray"][i].ToString());
			}
		}
	}
	
	public class ComparerByStar : IComparer<RuneInfo>
	{
		public int Compare( RuneInfo x, RuneInfo y )
		{
            // Example: star 3, property 2, id 15 against star 3, property 1, id 40 gives 0 + 1000
            // - 25 = 975, so the first rune sorts later. Star takes precedence over property, and
            // property over ID, while property differences stay under 100 and ID differences under
            // 1000. Property and RuneId must parse as integers.
            int nStarCompare = x.Star - y.Star;
            int nPropertyCompare = int.Parse(x.Property) - int.Parse(y.Property);
            int nIdCompare = int.Parse(x.RuneId) - int.Parse(y.RuneId);
            return nStarCompare * 100000 + nPropertyCompare * 1000 + nIdCompare;
		}
	}

	public string RuneId
	{
		get { return m_pobjData["RuneId"].ToString(); }
	}

	public string RuneName
	{
		get { return m_pobjData["RuneName"].ToString(); }
	}

	public int Star
	{
		// The star count is read from the Color field.
		get { return int.Parse( m_pobjData["Color"].ToString() ); }
	}

    public Color StarColor
    {
        get
        {
            // Out-of-range stars are clamped before indexing, so 7 stars uses index 4 and 0 stars
            // uses index 0.
            int nStar = Mathf.Clamp(Star,1, 5);
            return CardInfo.m_StarColor[nStar - 1];
        }
    }

	public string Property
	{
		get { return m_pobjData["Property"].ToString(); }
	}

	public string LockSkill1
	{
		get { return m_pobjData["LockSkill1"].ToString(); }
	}

	public string LockSkill2
	{
		get { return m_pobjData["LockSkill2"].ToString (); }
	}

	public string LockSkill3
	{
		get { return m_pobjData["LockSkill3"].ToString (); }
	}

	public string LockSkill4
	{
		get { return m_pobjData["LockSkill4"].ToString (); }
	}

	public string LockSkill5
	{
		get { return m_pobjData["LockSkill5"].ToString (); }
	}

	public int SkillTimes
	{
		get { return int.Parse(m_pobjData["SkillTimes"].ToString()); }
	}

	public string Condition
	{
		get 
		{
			// The template is looked up through the UI string table, and the condition text, rune
			// name and skill count are passed in that order for the $0, $1 and $2 markers.
			string pstrText = "$0时,发动$1(每局最多发动$2次)";
			string[] pstrParam = new string[] { m_pobjData["Condition"].ToString(), RuneName, SkillTimes.ToString() };
			string strDescrip = Common.FillString(Singleton<LanguageSystem>.Instance.IDTable.GetUIString(pstrText), pstrParam);
			return strDescrip;
		}
	}

	public int Price
	{
		get { return int.Parse(m_pobjData["Price"].ToString()); }
	}

	public int BaseExp
	{
		get { return int.Parse(m_pobjData["BaseExp"].ToString()); }
	}

	public string Fragment
	{
		get { return m_pobjData["Fragment"].ToString(); }
	}

	public int[] ExpArray
	{
		get { return m_zn32ExpArray; }
	}
}
