// Stand-in for the Unity engine: Debug. Each log call writes one line to standard output and appends it
// to EngineHost.Log; drawing lines and rays does nothing (nothing is rendered).
namespace UnityEngine
{
    public class Debug
    {
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { EngineHost.WriteLog(Text(message)); }
        public static void LogWarning(object message) { EngineHost.WriteLog("Warning: " + Text(message)); }
        public static void LogError(object message) { EngineHost.WriteLog("Error: " + Text(message)); }

        // A script's exception: logged on one line (type, message, where) and kept in EngineHost.Exceptions.
        internal static void LogException(System.Exception e)
        {
            EngineHost.Exceptions.Add(e);
            string where = e.StackTrace == null ? "" : " " + e.StackTrace.Split('\n')[0].Trim();
            EngineHost.WriteLog(e.GetType().Name + ": " + e.Message + where);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
    }
}
