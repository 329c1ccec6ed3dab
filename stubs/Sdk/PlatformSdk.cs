// Stand-in for what the platform SDKs share: sign-in, payment and product list (none signed in, nothing paid).
using LitJson;

public class PlatformSdk<T> where T : new()
{
    public static readonly T Instance = new T();

    public void Login(CallbackInt callback)
    {
        callback(-1);
    }

    public void Pay(string info, CallbackInt callback)
    {
        callback(-1);
    }

    public void GetPaymentProducts(CallbackJsonData callback)
    {
        JsonData products = new JsonData();
        products.SetJsonType(JsonType.Array);
        callback(products);
    }
}
