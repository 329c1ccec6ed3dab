/*
 * Wraps one thief record from a JSON reply and reads each field from the held JsonData each time a
 * property is asked for, so nothing is copied when the Thief is built. Numeric fields go through
 * their text and int.Parse, so a value that is not integer text throws when its property is read,
 * not at construction.
 */
using LitJson;

public class Thief
{
    private JsonData m_pobjData;

    public Thief(JsonData data)
    {
        m_pobjData = data;
    }

    public string ID
    {
        get { return m_pobjData["UserThievesId"].ToString(); }
    }

    public int Type
    {
        get { return int.Parse(m_pobjData["Type"].ToString()); }
    }

    public string TypeID
    {
        get { return m_pobjData["TypeId"].ToString(); }
    }

    public int HP
    {
        get { return int.Parse(m_pobjData["HP"].ToString()); }
    }

    public int HPMax
    {
        get { return int.Parse(m_pobjData["HPMax"].ToString()); }
    }

    public int Round
    {
        get { return int.Parse(m_pobjData["Round"].ToString()); }
    }

    public string NickName
    {
        get { return m_pobjData["NickName"].ToString(); }
    }

    public string LastAttackerName
    {
        get { return m_pobjData["LastAttackerName"].ToString(); }
    }

    public string Avatar
    {
        get { return m_pobjData["Avatar"].ToString(); }
    }

    public string Sex
    {
        get { return m_pobjData["Sex"].ToString(); }
    }

    public int Status
    {
        get { return int.Parse(m_pobjData["Status"].ToString()); }
    }

    public int FleeTime
    {
        get { return int.Parse(m_pobjData["FleeTime"].ToString()); }
    }

    /// <summary>
    /// Dead at zero or below (HP 0 or -5 both count), whatever HPMax says.
    /// </summary>
    public bool isDead
    {
        get { return HP <= 0; }
    }
}
