/*
 * Keeps the full rune catalogue as the raw JSON array plus RuneInfo wrappers indexed by RuneId.
 * The constructor loads it from the "AllRunes" storage key when that holds a non-empty array, and
 * Refresh replaces it from the server. Lookups work by ID through the dictionary, by name through
 * a scan, or by numeric ID through the raw JSON. GetRunes filters runes by a star and property
 * bitmask and returns them sorted with RuneInfo.ComparerByStar.
 */
using UnityEngine;
using System.Collections.Generic;

public class RuneDataBase : Singleton<RuneDataBase> {
	private const string m_cstrRuneDatasKey = "AllRunes";
	private bool m_bLoaded;
	private LitJson.JsonData m_szRuneDatas;
	private RuneInfo[] m_RuneInfos;
	private Dictionary<string, RuneInfo> m_dictRuneInfos = new Dictionary<string, RuneInfo> ();
	private HttpClient.OnResponse m_pfunOnUpdated;

	public RuneDataBase()
	{
		if (DataBaseStorage.HasKey (m_cstrRuneDatasKey))
		{
			string str = DataBaseStorage.GetString(m_cstrRuneDatasKey);
			m_szRuneDatas = LitJson.JsonMapper.ToObject(str);
			if( m_szRuneDatas.IsArray && m_szRuneDatas.Count > 0 ) 
			{
				m_bLoaded = true;
				InitRuneDatas ();
			}
		}
	}

	public bool IsLoaded
	{
		get { return m_bLoaded; }
	}

	public LitJson.JsonData GetAllRunes()
	{
		return m_szRuneDatas;
	}

	public RuneInfo GetRuneForID(string runeID)
	{
		if(m_dictRuneInfos.ContainsKey(runeID))
		{
			return m_dictRuneInfos[runeID];
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Returns the first match in dictionary enumeration order, so which rune comes back for a
	/// repeated name is not fixed.
	/// </summary>
	public RuneInfo GetRuneForName(string runeName)
	{
		foreach(RuneInfo pInfo in m_dictRuneInfos.Values)
		{
			if(pInfo.RuneName.Equals(runeName))
			{
				return pInfo;
			}
		}
		return null;
	}

	/// <summary>
	/// Compares the RuneId text with the decimal form of the number, so a stored id of "007" would
	/// not match 7.
	/// </summary>
	public LitJson.JsonData GetRuneDataForID(int runeID)
	{
		if (!m_bLoaded)
			return null;

		for (int i = 0; i < m_szRuneDatas.Count; ++i )
		{
			string strRuneId = (string)m_szRuneDatas[i]["RuneId"];

			if ( string.Equals(strRuneId, runeID.ToString()) )
			{
				return m_szRuneDatas[i];
			}
		}

		DebugLog.Log( "not find rune, id: " + runeID.ToString() );

		return null;
	}

    public void Refresh(HttpClient.OnResponse callback)
    {
        m_pfunOnUpdated += callback;
		NetSGetAllRunes ();
    }

	private void NetSGetAllRunes()
	{
		m_bLoaded = false;
		m_szRuneDatas = null;

		HttpClient.Instance.Request( "rune.php?do=GetAllRune", null, NetRGetAllRunes );
		return;
	}

	/// <summary>
	/// The cache is written only for a non-empty array, so an empty server list is kept in memory
	/// but leaves the previously stored copy for the next launch.
	/// </summary>
	private void NetRGetAllRunes(Response ret)
	{
		if( ret.Success )
		{
			m_bLoaded = true;
			m_szRuneDatas = ret.Data["Runes"];
			InitRuneDatas();
			DebugLog.Log( "Runes: " + m_szRuneDatas.Count );
            if( m_szRuneDatas.IsArray && m_szRuneDatas.Count > 0 )
			{
                DataBaseStorage.SetString(m_cstrRuneDatasKey, m_szRuneDatas.ToJson());
			}
		}

		if (m_pfunOnUpdated != null) 
		{
            m_pfunOnUpdated(ret);
			m_pfunOnUpdated = null;
		}
	}

	/// <summary>
	/// Rebuilds both the array and the dictionary; a repeated RuneId makes Dictionary.Add throw.
	/// </summary>
	private void InitRuneDatas()
	{
		m_RuneInfos = new RuneInfo[m_szRuneDatas.Count];
		m_dictRuneInfos.Clear();

		for (int i = 0; i < m_RuneInfos.Length; ++i) 
		{
			m_RuneInfos[i] = new RuneInfo(m_szRuneDatas[i]);
			m_dictRuneInfos.Add(m_RuneInfos[i].RuneId, m_RuneInfos[i]);
		}
	}

	/// <summary>
	/// Builds a bitmask for each rune from its property ("1" to "4") and star (1 to 5), and keeps
	/// the rune when all of its bits are inside the requested mask.
	/// </summary>
	public RuneInfo[] GetRunes(RuneMask mask)
	{
		var szResult = new SortList<RuneInfo>(new RuneInfo.ComparerByStar());

        foreach (string strKey in m_dictRuneInfos.Keys)
        {
            var runeInfo = m_dictRuneInfos[strKey];

            RuneMask myMask = 0;
            string strProperty = runeInfo.Property;
            if (strProperty != null)
            {
                if (s_dictPropertyMask == null)
                {
                    s_dictPropertyMask = new Dictionary<string, int>(4){{"1",0},{"2",1},{"3",2},{"4",3}};
                }
                int n32Prop;
                if (s_dictPropertyMask.TryGetValue(strProperty, out n32Prop))
                {
                    switch (n32Prop)
                    {
                        case 0:
                            myMask |= RuneMask.Property_1;
                            break;
                        case 1:
                            myMask |= RuneMask.Property_2;
                            break;
                        case 2:
                            myMask |= RuneMask.Property_3;
                            break;
                        case 3:
                            myMask |= RuneMask.Property_4;
                            break;
                    }
                }
            }
            int n32Star = runeInfo.Star;
            switch (n32Star)
            {
			case 1:
		myMask |= RuneMask.Star_1;
		break;
	case 2:
		myMask |= RuneMask.Star_2;
		break;
	case 3:
		myMask |= RuneMask.Star_3;
		break;
	case 4:
		myMask |= RuneMask.Star_4;
		break;
	case 5:
		myMask |= RuneMask.Star_5;
		break;
            }

            // Example: with a mask of Property_1|Star_3, a rune with property "1" and 3 stars
            // passes, while a 4-star rune fails on Star_4. A rune with an unknown property and
            // star has an empty mask, so it passes every filter.
            if ((mask & myMask) == myMask)
            {
				szResult.Add(runeInfo);
            }
        }

		var ret = new RuneInfo[szResult.Count];
		szResult.CopyTo(ret, 0);
		return ret;
	}
	private static Dictionary<string, int> s_dictPropertyMask;
}
