/*
 * SkillData wraps one skill's JSON record with properties that parse on read, and SkillDataBase
 * keeps all skills indexed by SkillId. The table loads at construction from the "AllSkills"
 * storage key when that holds a non-empty array. Refresh fetches the table from the server,
 * rebuilds the index, saves a copy, and then fires the queued callbacks. Where that copy is
 * written depends on GameClient's language setting.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using System.IO;

public class SkillData
{
	private LitJson.JsonData m_pobjData;
	
	public SkillData(LitJson.JsonData data)
	{
		m_pobjData = data;
	}

	public string SkillId
	{
		get { return m_pobjData["SkillId"].ToString(); }
	}

	public string Name
	{
		get { return m_pobjData["Name"].ToString(); }
	}

	public int Type
	{
		get { return int.Parse(m_pobjData["Type"].ToString());}
	}

	public int LanchType
	{
		get { return int.Parse(m_pobjData["LanchType"].ToString());}
	}

	public int LanchCondition
	{
		get { return int.Parse(m_pobjData["LanchCondition"].ToString());}
	}

	public int LanchConditionValue
	{
		get { return int.Parse(m_pobjData["LanchConditionValue"].ToString());}
	}

	public int AffectType
	{
		get { return int.Parse(m_pobjData["AffectType"].ToString());}
	}

	public int AffectValue
	{
		get { return int.Parse(m_pobjData["AffectValue"].ToString());}
	}

	public int AffectValue2
	{
		get { return int.Parse(m_pobjData["AffectValue2"].ToString());}
	}

	public int SkillCategory
	{
		get { return int.Parse(m_pobjData["SkillCategory"].ToString());}
	}

	public string Desc
	{
		get { return m_pobjData["Desc"].ToString(); }
	}

	public int RacePacketRoll
	{
		get { return int.Parse(m_pobjData["RacePacketRoll"].ToString());}
	}
}

public class SkillDataBase : Singleton<SkillDataBase>
{
	private const string m_cstrSkillDatasKey = "AllSkills";
	private bool m_bLoaded;
	private LitJson.JsonData m_szSkillDatas;
	private Dictionary<string, SkillData> m_dictSkillDatas = new Dictionary<string, SkillData>();
	private HttpClient.OnResponse m_pfunOnUpdated;
	
	public SkillDataBase()
	{
		if(!DataBaseStorage.HasKey(m_cstrSkillDatasKey))
		{
			return;
		}

		string str = DataBaseStorage.GetString(m_cstrSkillDatasKey);
		m_szSkillDatas = LitJson.JsonMapper.ToObject(str);
		if( m_szSkillDatas.IsArray && m_szSkillDatas.Count > 0 ) 
		{
			m_bLoaded = true;
			InitSkillDatas();
		}
	}

	public bool IsLoaded
	{
		get { return m_bLoaded; }
	}

	public void Refresh(HttpClient.OnResponse callback)
	{
		// Callbacks are combined, so every caller that asks before the reply arrives is notified
		// once by the first response.
		m_pfunOnUpdated += callback;
		NetSGetAllSkill ();
	}
	
	private void NetSGetAllSkill()
	{
		m_bLoaded = false;
		m_szSkillDatas = null;
		
		HttpClient.Instance.Request( "card.php?do=GetAllSkill", null, NetRGetAllSkill );
		return;
	}
	
	/// <summary>
	/// The index is rebuilt and IsLoaded is set before the array check, which only controls whether
	/// a copy is saved.
	/// </summary>
	private void NetRGetAllSkill(Response ret)
	{
		if( ret.Success )
		{
			m_bLoaded = true;
			m_szSkillDatas = ret.Data["Skills"];
			InitSkillDatas();
			DebugLog.Log( "Skills:" + m_szSkillDatas.Count );

            if ( m_szSkillDatas.IsArray && m_szSkillDatas.Count > 0 )
			{
                // For the "ru" language the JSON is written as UTF-8 to a Skill_ file named after
                // the game under persistentDataPath, and FileMode.Create replaces any earlier
                // file. For other languages it goes to DataBaseStorage.
                if (GameClient.Instance.m_strLanguage == "ru")
                {
                    FileStream file = null;
                    byte[] dataToWrite = System.Text.Encoding.UTF8.GetBytes(m_szSkillDatas.ToJson());
                    file = File.Open(Application.persistentDataPath + "/Skill_" + GameClient.Instance.m_strGameName + ".txt", FileMode.Create);
                    file.Write(dataToWrite, 0, dataToWrite.Length);
                    file.Flush();
                    file.Close();
                }
                else
                {
                    DataBaseStorage.SetString(m_cstrSkillDatasKey, m_szSkillDatas.ToJson());
                }                
			}
		}
		
		if (m_pfunOnUpdated != null) 
		{
			m_pfunOnUpdated(ret);
			m_pfunOnUpdated = null;
		}
	}	
	/// <summary>
	/// A repeated SkillId makes Dictionary.Add throw partway through, leaving the index incomplete.
	/// </summary>
	private void InitSkillDatas()
	{
		m_dictSkillDatas.Clear ();

		for (int i = 0; i < m_szSkillDatas.Count; ++i) 
		{
			SkillData skillData = new SkillData(m_szSkillDatas[i]);
			m_dictSkillDatas.Add(skillData.SkillId, skillData);
		}
	}

	/// <summary>
	/// Returns null for a null or empty id as well as for an unknown one, so callers need only one
	/// null check.
	/// </summary>
	public SkillData GetSkillData(string id)
	{
		if (m_dictSkillDatas != null 
		    && !string.IsNullOrEmpty(id) 
		    && m_dictSkillDatas.ContainsKey(id))
		{
			return m_dictSkillDatas[id];
		}
		else 
			return null;
	}
}
