using UnityEngine;

namespace BRIDAVEX
{
    public static class CommonTools
    {
        /// <summary>
        /// Keeps what depends only on the bias, so the exponent is worked out again only when the
        /// bias changes.
        /// </summary>
        public class BiasLerpContext
        {
            public float lastBias = -1f;
            public float lastExponent = 1f;
        }

        /// <summary>
        /// Bias curve from 0 to 1: x^k with k = ln(bias) / ln(0.5). Bias 0.5 is linear; below it
        /// the curve sags (0.25 gives x²), above it the curve bulges (0.75 gives about x^0.415).
        /// f(0) = 0 and f(1) = 1 for any bias in (0, 1).
        /// </summary>
        public static float BiasedLerp(float x, float bias, BiasLerpContext context)
        {
            if (bias != context.lastBias)
            {
                context.lastBias = bias;
                context.lastExponent = (float)(System.Math.Log(bias) / System.Math.Log(0.5));
            }
            return Mathf.Pow(x, context.lastExponent);
        }

        /// <summary>
        /// Same direction, magnitude m turned into ln(1 + m), so long debug lines stay readable.
        /// </summary>
        public static Vector3 Lin2Log(Vector3 v)
        {
            return v.normalized * (float)System.Math.Log(1.0 + v.magnitude);
        }
    }
}
