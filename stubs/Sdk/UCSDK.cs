// Stand-in for the UC platform SDK's state.
public class UCSDK
{
    public static readonly UCSDK Instance = new UCSDK();
    public bool Inited;
    public bool Uninited;
}
