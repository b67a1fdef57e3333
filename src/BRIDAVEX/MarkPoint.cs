/*
 * Plain data for one mark sample: position, normal, tangent, the posl/posr pair, an intensity and
 * lastIndex.
 */
using UnityEngine;

namespace BRIDAVEX
{
    public class MarkPoint
    {
        public int lastIndex = 0;
        public float intensity = 0f;

        public Vector3 pos = Vector3.zero;
        public Vector3 normal = Vector3.zero;
        public Vector4 tangent = Vector4.zero;
        public Vector3 posl = Vector3.zero, posr = Vector3.zero;
    }
}
