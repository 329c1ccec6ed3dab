// Stand-in for the Haima platform SDK.
public class HaimaSdk
{
    public static readonly HaimaSdk Instance = new HaimaSdk();

    public void exchangeGoods(string price, int iap, string billno)
    {
    }
}
