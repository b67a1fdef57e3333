/*
 * Animates a sine scale modifier. Its offset scrolls at 2 units per second, and its multiplier
 * (0.75·sin t)² + 0.5 pulses between 0.5 and 1.0625.
 */
using UnityEngine;

[AddComponentMenu("")]
public class AlterSineMeshModifier : MonoBehaviour {
    
    public SplineSineScaleModifier meshModifier;

    void Update() {

        meshModifier.offset += 2 * Time.deltaTime;
        meshModifier.sinMultiplicator = Mathf.Sin(Time.time) * 0.75f;
        meshModifier.sinMultiplicator = meshModifier.sinMultiplicator * meshModifier.sinMultiplicator + 0.5f;

    }

}
