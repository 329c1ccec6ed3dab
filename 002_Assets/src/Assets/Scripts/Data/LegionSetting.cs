/*
 * Holds the legion settings as one JSON object. The constructor loads it from the local
 * DataBaseStorage key "LegionSetting". Refresh replaces it with a copy fetched from the server,
 * caches that JSON string under the same key, and then fires the queued callbacks. Each accessor
 * parses one integer field on demand.
 */
using UnityEngine;
using LitJson;

public class LegionSetting : Singleton<LegionSetting> {
	private bool m_bLoaded;
	public LitJson.JsonData m_objData;
	private HttpClient.OnResponse m_pfunOnUpdated;

	public LegionSetting() {
		if(DataBaseStorage.HasKey("LegionSetting")) {
			m_objData = LitJson.JsonMapper.ToObject(DataBaseStorage.GetString("LegionSetting"));
			m_bLoaded = true;
		}
	}

	public bool IsLoaded {
		get { return m_bLoaded; }
	}

	/// <summary>
	/// Each accessor reads m_objData again on every call, so call them only while IsLoaded is true;
	/// Refresh sets the object to null until the response arrives.
	/// </summary>
	public int create_level_limit() {
		return int.Parse(m_objData["create_level_limit"].ToString());
	}

	public int join_legion_level() {
		return int.Parse(m_objData["join_legion_level"].ToString());
	}
	/// <summary>
	/// Reads the create_legion_cash field, whose key does not match this method's name.
	/// </summary>
	public int Gem_Limit()
	{
		return int.Parse(m_objData["create_legion_cash"].ToString());
	}

	public int conis_contribute_limit(){
		return int.Parse(m_objData["conis_contribute_limit"].ToString());
	}

	public int contribute_scale_coins(){
		return int.Parse(m_objData["contribute_scale_coins"].ToString());
	}

	public int contribute_scale_cash() {
		return int.Parse(m_objData["contribute_scale_cash"].ToString());
	}

	public int honor_scale_coins() {
		return int.Parse(m_objData["honor_scale_coins"].ToString());
	}

	public int honor_scale_cash(){
		return int.Parse(m_objData["honor_scale_cash"].ToString());
	}

	public int shop_clear_user_cd_time(){
		return int.Parse(m_objData["shop_clear_user_cd_time"].ToString());
	}

	public int shop_clear_user_cd_cash(){
		return int.Parse(m_objData["shop_clear_user_cd_cash"].ToString());
	}

	public int shop_clear_user_cd_add(){
		return int.Parse(m_objData["shop_clear_user_cd_add"].ToString());
	}

	public void Refresh(HttpClient.OnResponse callback) {
		// Callbacks are combined with +=, so several Refresh calls made before a reply all fire on
		// the first response, which then clears them.
		m_pfunOnUpdated += callback;
		m_bLoaded = false;
		m_objData = null;
		HttpClient.Instance.Request("legion.php?do=GetSetting", null, OnAckGetLegionSetting);
	}

	/// <summary>
	/// On failure the data stays null and IsLoaded stays false, but the callbacks still receive the
	/// failed response so callers can react.
	/// </summary>
	private void OnAckGetLegionSetting(Response ret) {
		if (ret.Success) {
			m_objData = ret.Data;
			DataBaseStorage.SetString("LegionSetting", m_objData.ToJson ());
			m_bLoaded = true;
		}

		if (m_pfunOnUpdated != null) {
			m_pfunOnUpdated(ret);
			m_pfunOnUpdated = null;
		}
	}
}
