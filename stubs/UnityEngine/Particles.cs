// Stand-in for the Unity engine: ParticleSystem. No particles are simulated: whether it is
// playing and how many particles were emitted are stored.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public int emitted;   // particles asked for by Emit so far

        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Emit(int count) { emitted += count; }
    }
}
