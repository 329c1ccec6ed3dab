// Stand-in for UnityEngine.Application (Unity engine): a desktop player whose files live in a temp folder, its
// persistent data in the device's folder ($UNITY_PLAYERPREFS) when one is given.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.WindowsPlayer; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        // The device's own folder ($UNITY_PLAYERPREFS, as for PlayerPrefs) when one is given.
        public static string persistentDataPath
        {
            get
            {
                string device = System.Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
                return string.IsNullOrEmpty(device) ? Folder("Persistent") : Directory.CreateDirectory(Path.Combine(device, "Persistent")).FullName;
            }
        }

        public static string dataPath
        {
            get { return Folder("Data"); }
        }

        private static string Folder(string name)
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "UnityPlayer", name)).FullName;
        }

        public static string loadedLevelName
        {
            get { return EngineHost.s_strLevel; }
        }

        public static int levelCount
        {
            get { return Prefabs.Scenes.Count; }
        }

        // The scene is changed at the start of the next frame, as Unity does.
        public static void LoadLevel(string name)
        {
            if (Prefabs.Scenes.Contains(name))
            {
                EngineHost.s_strPendingLevel = name;
            }
            else
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it is not in prefabs.txt.");
            }
        }

        public static void LoadLevel(int index)
        {
            LoadLevel(index >= 0 && index < Prefabs.Scenes.Count ? Prefabs.Scenes[index] : index.ToString());
        }

        // No browser on this desktop: the address is logged.
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            EngineHost.QuitRequested = true;
        }
    }
}
