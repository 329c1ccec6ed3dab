// Stand-in for the Wellevo platform SDK.
public class Wellevo
{
    public static readonly Wellevo Instance = new Wellevo();

    public void Login(CallbackInt callback)
    {
        callback(-1);
    }
}
