// Stand-in for the PP assistant iOS platform SDK.
public static class PpPluginSdk
{
    public static void showLogin()
    {
    }

    public static void showCenter()
    {
    }

    public static void exchangeGoods(int amount, string billno, string title, string roleId, int zoneId)
    {
    }
}
