/// <summary>
/// The value is a string, so compare it with text, not with an int.
/// </summary>
public static class GameConst
{
    // DailyFirstPay status of a day already paid: the next welfare comes the next day.
    public const string canGetWelfareNext = "1";
}
