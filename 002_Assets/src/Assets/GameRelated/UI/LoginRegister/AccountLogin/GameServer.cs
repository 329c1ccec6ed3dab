/*
 * Read-only view over one game-server JSON record. The constructor keeps the given JsonData
 * reference, and every property looks up its field and converts it to a string on each access.
 * Nothing is cached, so later changes to that JsonData show through.
 */
using UnityEngine;

public class GameServer
{
    private LitJson.JsonData m_pobjData;

    public GameServer(LitJson.JsonData data)
	{
        m_pobjData = data;
	}

    /// <summary>
    /// Ports, dates and counts come back as strings too, so callers must parse them to use them as
    /// numbers.
    /// </summary>
    public string         gsChatIp      { get { return m_pobjData["gsChatIp"].ToString(); } }
    public string         gsChatPort    { get { return m_pobjData["gsChatPort"].ToString(); } }
    public string         gsCreateDate  { get { return m_pobjData["gsCreateDate"].ToString(); } }
    public string         gsDesc        { get { return m_pobjData["gsDesc"].ToString(); } }
    public string         gsId          { get { return m_pobjData["gsId"].ToString(); } }
    public string         gsIp          { get { return m_pobjData["gsIp"].ToString(); } }
    public string         gsName        { get { return m_pobjData["gsName"].ToString(); } }
    public string         gsPlatform    { get { return m_pobjData["gsPlatform"].ToString(); } }
    public string         gsPort        { get { return m_pobjData["gsPort"].ToString(); } }
    public string         gsServiceType { get { return m_pobjData["gsServiceType"].ToString(); } }
    public string         gsServiceUrl  { get { return m_pobjData["gsServiceUrl"].ToString(); } }
    public string         gsState       { get { return m_pobjData["gsState"].ToString(); } }
    public string         userCount     { get { return m_pobjData["userCount"].ToString(); } }
}
