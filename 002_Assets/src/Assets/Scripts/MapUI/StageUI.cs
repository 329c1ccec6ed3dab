// The stars of the stage last opened in the stage window (DetailUI).
public class StageUI
{
    public static int m_n32StarCount = 0;
}
