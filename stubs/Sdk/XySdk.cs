// Stand-in for the XY iOS platform SDK.
public static class XySdk
{
    public static void loginQuickly()
    {
    }

    public static void showLogin()
    {
    }

    public static void showCenter()
    {
    }

    public static void exchangeGoods(string price, string billno)
    {
    }

    public static string openuid()
    {
        return string.Empty;
    }

    public static string token()
    {
        return string.Empty;
    }

    public static string xyname()
    {
        return string.Empty;
    }
}
