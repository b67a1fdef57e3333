// Stand-in for the Unity engine: Animation, Animator and WrapMode. Nothing is animated: the
// requests are stored (how often an Animation was played, which Animator triggers were set).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    public class Animation : Behaviour
    {
        public int playCount;   // Play calls so far

        // Plays the default clip; reports that it started.
        public bool Play() { playCount++; return true; }
    }

    public class Animator : Behaviour
    {
        // One list per animator, also for animators cloned by Instantiate.
        private static readonly ConditionalWeakTable<Animator, List<string>> triggerLists = new ConditionalWeakTable<Animator, List<string>>();

        // Every trigger set on this animator, in order.
        public List<string> triggers { get { return triggerLists.GetValue(this, a => new List<string>()); } }

        public void SetTrigger(string name) { triggers.Add(name); }
    }
}
