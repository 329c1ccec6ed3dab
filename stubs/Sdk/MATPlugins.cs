// Stand-in for the MAT (Mobile App Tracking) plug-in; records nothing.
public static class MATPlugins
{
    public enum EventID
    {
        Open,
        Update,
        Register,
        Tutorialfinish,
    }

    public static void MATtrackAction(EventID id, int value = 0, object data = null)
    {
    }
}
