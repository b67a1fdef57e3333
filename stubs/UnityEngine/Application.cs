// Stand-in for the Unity engine: Application (system language set by the host, OpenURL logged and
// recorded in EngineHost.OpenedUrls, runInBackground, persistentDataPath = EngineHost.PrefsFolder).
using System.IO;

namespace UnityEngine
{
    public class Application
    {
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage { get { return EngineHost.SystemLanguage; } }

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(EngineHost.PrefsFolder);
                return EngineHost.PrefsFolder;
            }
        }

        public static void OpenURL(string url)
        {
            EngineHost.OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }
    }

    // The languages the game tells apart, with Unity's values; Unknown is what a device reports otherwise.
    public enum SystemLanguage
    {
        Arabic = 1, English = 10, French = 14, German = 15, Italian = 21, Portuguese = 28, Russian = 30,
        Spanish = 34, Turkish = 37, Unknown = 42
    }
}
