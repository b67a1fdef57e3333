/*
 * Deactivates its GameObject on Awake when the player has premium status.
 */
using UnityEngine;

public class DisableWithThePremum : MonoBehaviour {
	
	void Awake () {
		if (Singleton<GlobalManager>.Instance.GetIsPremium ()) {
			gameObject.SetActive(false);
		}
	}
}
