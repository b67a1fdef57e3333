using UnityEngine;

namespace BRIDAVEX
{
    /// <summary>
    /// Tire particles emitter referenced by GroundMaterial and TireFxData; nothing on it is called.
    /// </summary>
    public class TireParticleEmitter : MonoBehaviour
    {
    }
}
