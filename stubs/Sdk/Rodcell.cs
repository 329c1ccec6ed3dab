// Stand-in for the Rodcell platform SDK.
using LitJson;

public class Rodcell
{
    public static readonly Rodcell Instance = new Rodcell();
    public static string loginId = string.Empty;
    public static string loginCpid = string.Empty;
    public static string loginPpid = string.Empty;

    public void GetPaymentProducts(string payID, CallbackJsonData callback)
    {
        JsonData products = new JsonData();
        products.SetJsonType(JsonType.Array);
        callback(products);
    }

    public void Pay(string info, CallbackInt callback)
    {
        callback(-1);
    }

    public void SendServerId(string id)
    {
    }
}
