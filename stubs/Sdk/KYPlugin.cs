// Stand-in for the KuaiYong iOS platform plug-in.
public static class KYPlugin
{
    public static void loginQuickly()
    {
    }

    public static void showAccountView()
    {
    }

    public static void showSetAccountView()
    {
    }

    public static void showPayView(string billno, string price, string cpId, string level, string productName, string key, string payType)
    {
    }
}
