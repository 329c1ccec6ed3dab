/*
 * Hands work from any thread to the main thread: actions gather in one list under its lock, and
 * RunQueued takes them all at once and runs them in order.
 */
using System.Collections.Generic;

public static class Loom
{
    private static readonly List<System.Action> s_listActions = new List<System.Action>();

    public static void QueueOnMainThread(System.Action action)
    {
        lock (s_listActions)
        {
            s_listActions.Add(action);
        }
    }

    // Called each frame on the main thread (GameClient.Update).
    public static void RunQueued()
    {
        System.Action[] actions;
        lock (s_listActions)
        {
            actions = s_listActions.ToArray();
            s_listActions.Clear();
        }

        foreach (System.Action action in actions)
        {
            action();
        }
    }
}
