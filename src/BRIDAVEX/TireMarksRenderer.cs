using UnityEngine;

namespace BRIDAVEX
{
    /// <summary>
    /// Tire marks drawer referenced by GroundMaterial and TireFxData; nothing on it is called.
    /// </summary>
    public class TireMarksRenderer : MonoBehaviour
    {
    }
}
