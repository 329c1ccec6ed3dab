/// <summary>
/// Two public counters: a list page starting at 1 and an amount of 10.
/// </summary>
public class LegionsOp
{
    public int m_n32CurListPage = 1;
    public int m_n32GetAmount = 10;
}
