/*
 * Serializable per-surface settings that tie a physic material to grip, drag, a surface type and
 * optional tire mark and particle components.
 */
using UnityEngine;

namespace BRIDAVEX
{
    [System.Serializable]
    public class GroundMaterial
    {
        public enum SurfaceType
        { 
            Hard, 
            Soft
        }

        public PhysicMaterial physicMaterial = null;
        public TireMarksRenderer marksRenderer = null;
        public TireParticleEmitter particleEmitter = null;

        public SurfaceType surfaceType = SurfaceType.Hard;
        public float grip = 1f;
        public float drag = 0.1f;
    }
}
