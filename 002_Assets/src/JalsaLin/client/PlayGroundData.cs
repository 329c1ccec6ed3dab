/// <summary>
/// Plain holder of two integer fields and one string field, without behaviour.
/// </summary>
public class PlayGroundData
{
    public int m_n32Tokens;
    public int m_n32Exchange;
    public string m_strSuid;
}
