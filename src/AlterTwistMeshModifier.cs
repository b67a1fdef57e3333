/*
 * Each frame, advances the twist modifier's offset by 0.1 per second.
 */
using UnityEngine;

[AddComponentMenu("")]
public class AlterTwistMeshModifier : MonoBehaviour {

    public SplineTwistModifier meshModifier;
    
    void Update() {

        meshModifier.twistOffset += 0.1f * Time.deltaTime;

    }

}
