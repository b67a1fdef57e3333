/*
 * Looks up surface settings by physic material in an array filled in the inspector.
 */
using UnityEngine;

namespace BRIDAVEX
{
    public class GroundMaterialManager : MonoBehaviour
    {
        public GroundMaterial[] groundMaterials = new GroundMaterial[0];

        /// <summary>
        /// Scans in order and returns the first entry whose physicMaterial equals the argument, or
        /// null when none matches, including for an empty array.
        /// </summary>
        public GroundMaterial GetGroundMaterial(PhysicMaterial physicMaterial)
        {
            for (int a = 0, b = this.groundMaterials.Length; a < b; a++)
            {
                if (this.groundMaterials[a].physicMaterial == physicMaterial)
                {
                    return this.groundMaterials[a];
                }
            }

            return null;
        }
    }
}
