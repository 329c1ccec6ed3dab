/// <summary>
/// Holds the LegionDutyType enum, whose five values run from 1 to 5.
/// </summary>
public static class Utils
{
    public enum LegionDutyType
    {
        Capital = 1,
        Subcapital = 2,
        Chamberlain = 3,
        Manipular = 4,
        Centurion = 5,
    }
}
