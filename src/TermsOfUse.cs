/*
 * Shows the terms-of-use object on the first launch without the PlayerPrefs key. For premium users
 * this object is deactivated instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class TermsOfUse : MonoBehaviour
{
	public GameObject _termsOfUse;

	private void Awake()
	{
		if(((GlobalManager) Singleton<GlobalManager>.Instance).GetIsPremium() == true)
		{
			gameObject.SetActive(false);
			return;
		}
		
		string key_System = "First time (2)";

		if(PlayerPrefs.HasKey(key_System) == false)
		{
			// The key is stored before showing, so later launches skip the panel.
			PlayerPrefs.SetInt(key_System, 1);
			_termsOfUse.SetActive(true);
		}
	}
	
	private void Update()
	{

	}
}
