// Stand-in for the Aisi (i4) iOS platform SDK.
public static class AsSdk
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

    public static void exchangeGoods(int price, string billno, string productName, string userId, int count)
    {
    }
}
