// Stand-in for the Unity engine: AndroidJavaClass/AndroidJavaObject. Off Android they cannot be made:
// every use throws, as Unity's do outside an Android player (the game catches it).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        static Exception NotOnAndroid() { return new Exception("AndroidJavaObject is only available on Android."); }

        public AndroidJavaObject(string className, params object[] args) { throw NotOnAndroid(); }

        public ReturnType Call<ReturnType>(string methodName, params object[] args) { throw NotOnAndroid(); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { throw NotOnAndroid(); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
