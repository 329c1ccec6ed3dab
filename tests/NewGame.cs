// A game started on a device of its own (its own PlayerPrefs folder).
static class NewGame
{
    public static Host.Player Start() => new Host.Player(Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N")));
}
