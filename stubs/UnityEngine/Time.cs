// Stand-in for the Unity engine: Time, simulated and never read from the wall clock. EngineHost advances
// it one frame at a time (EngineHost.FrameTime of real time, scaled by timeScale for game time).
namespace UnityEngine
{
    public class Time
    {
        internal static double now, real, fixedNow;
        internal static float frameDelta, scale = 1f, fixedStep = 0.02f;
        internal static int frames;
        internal static bool inFixed;   // during FixedUpdate, time and deltaTime are the fixed step's

        public static float time { get { return (float)(inFixed ? fixedNow : now); } }
        public static float deltaTime { get { return inFixed ? fixedStep : frameDelta; } }
        public static float fixedDeltaTime { get { return fixedStep; } set { fixedStep = value; } }
        public static float timeScale { get { return scale; } set { scale = value; } }
        public static float realtimeSinceStartup { get { return (float)real; } }
        public static int frameCount { get { return frames; } }

        internal static void Reset()
        {
            now = real = fixedNow = 0;
            frameDelta = 0f;
            scale = 1f;
            fixedStep = 0.02f;
            frames = 0;
            inFixed = false;
        }
    }
}
