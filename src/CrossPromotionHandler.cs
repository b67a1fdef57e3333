/*
 * Shows a cross-promotion icon to non-premium players. Start either reuses promo data cached in
 * ObscuredPrefs for up to five days or fetches JSON holding game, icon and url. The JSON path
 * hands the downloaded text to GetSpriteFromServer, which loads the icon into the Image, sets
 * imageGet and saves the data and time again. OnLevelWasLoaded and Update keep the canvas visible
 * only in build index 1, and Update also limits it to the main menu section. PromoPressed opens
 * the link once the icon has loaded.
 */
using UnityEngine;
using System.Collections;
using FyberPlugin.LitJson;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

/// <summary>
/// Filled either from the JSON keys game, icon and url or from the cached prefs.
/// </summary>
internal class QUARORIOPromotionalJson
{
    public string Url;
    public string Icon;
    public string Game;
}

public class CrossPromotionHandler : MonoBehaviour {
    public GameObject CanvasObject;
	public bool isPremium = false;
	public string url = "http://www.promo-cdn.example/quarorio_cdn/gumrace.json";
	public Image img;
	QUARORIOPromotionalJson promo;
	bool imageGet = false;
    /// <summary>
    /// Time of the last successful icon download, read back from prefs.
    /// </summary>
    DateTime previousTime;
    /// <summary>
    /// Last loaded level index; Update only manages the canvas while this is 1.
    /// </summary>
    int currentLevel = 0;

	void Start()
	{
		// Stays hidden until an icon has loaded.
		CanvasObject.SetActive (false);
		isPremium = Singleton<GlobalManager>.Instance.GetIsPremium ();

		if (isPremium == true) {
			return;
		}

		string savedImageUrl = ObscuredPrefs.GetString("PromoImageURL", "none");
		string savedMarket = ObscuredPrefs.GetString("PromoMarket", "none");
		string savedName = ObscuredPrefs.GetString("PromoGameTitle", "none");

        // A missing or unparsable saved time forces a fresh fetch. Data saved six days ago is
        // older than five days and is also refetched. Otherwise the cached values are used unless
        // any of them still holds "none".
        if(DateTime.TryParse(ObscuredPrefs.GetString("PromoTime", "none"), out previousTime))
        {
            TimeSpan span = DateTime.Now - previousTime;

            if (span.TotalDays > 5)
            {
                StartCoroutine(GetJsonFromServer());
            }
            else if (savedImageUrl.Equals("none") || savedMarket.Equals("none") || savedName.Equals("none"))
			{
				StartCoroutine(GetJsonFromServer());
			}
			else 
			{
				// Rebuilds promo from the cache; GetSpriteFromServer's empty default argument
				// keeps this object instead of parsing JSON.
				promo = new QUARORIOPromotionalJson();
				promo.Icon = savedImageUrl;
				promo.Url = savedMarket;
				promo.Game = savedName;

				StartCoroutine(GetSpriteFromServer());
			}
        }
        else
        {
	    StartCoroutine(GetJsonFromServer());
        }

	}

	IEnumerator GetJsonFromServer()
	{
		WWW www = new WWW(url);
		yield return www;

		// When the request fails nothing further happens, so imageGet stays false and the canvas
		// stays hidden.
		if (www.error == null) {
			StartCoroutine(GetSpriteFromServer(www.data));
		} else {
			Debug.Log("Could not load JSON");
		}

	}

	IEnumerator GetSpriteFromServer (string jsonString = "")
	{
		// Only a non-empty JSON string replaces promo; the cached path arrives here with an empty
		// string.
		if (!jsonString.Equals (string.Empty)) {
			JsonData jsonValue = JsonMapper.ToObject (jsonString);

			promo = new QUARORIOPromotionalJson ();
			promo.Game = jsonValue ["game"].ToString ();
			promo.Icon = jsonValue ["icon"].ToString ();
			promo.Url = jsonValue ["url"].ToString ();

		}

		WWW www = new WWW (promo.Icon);
		yield return www;


		if (www.error == null) {
			// The whole texture becomes the sprite, pivoted at its bottom-left corner.
			img.sprite = Sprite.Create (www.texture, new Rect (0, 0, www.texture.width, www.texture.height), new Vector2 (0, 0));
			imageGet = true;
            // Shown at once only when already in build index 1; a later load of that level is
            // handled by OnLevelWasLoaded.
            if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 1)
            {
                CanvasObject.SetActive(true);
            }

			// Writing the time here restarts the five-day cache window after every successful
			// download.
			ObscuredPrefs.SetString ("PromoImageURL", promo.Icon);
			ObscuredPrefs.SetString ("PromoMarket", promo.Url);
			ObscuredPrefs.SetString ("PromoGameTitle", promo.Game);
			ObscuredPrefs.SetString ("PromoTime", DateTime.Now.ToString());

		} else {
			Debug.Log ("Didn't load image properly");
		}
	}

	public void PromoPressed()
	{
		if (imageGet && promo != null) {
			FlurryHandler.Instance.service.LogEvent("QUARORIO Promotional Icon Clicked");
			// A link of five characters or fewer is not opened.
			if(promo.Url.Length > 5)
				Application.OpenURL (promo.Url);
		}
	}

	void OnLevelWasLoaded(int level)
	{
		if (isPremium == true) {
			return;
		}

        currentLevel = level;
		// Any other level, or a level loaded before the icon is ready, hides the canvas.
		if (imageGet == true && level == 1) {
			if (CanvasObject.activeInHierarchy == false) {
				CanvasObject.SetActive (true);
			}
		}
		else
		{
			if (CanvasObject.activeInHierarchy) {
				CanvasObject.SetActive (false);
			}
		}

	}

	void Update()
	{
		if (isPremium == true) {
			return;
		}

        // Within level 1 the canvas follows the main menu section and is hidden in every other
        // section.
        if (imageGet == true && currentLevel == 1 ) {
			if (MainMenuManager.instance.currentSection == MainMenuManager.sections.mainMenu) {
				if (CanvasObject.activeInHierarchy == false) {
					CanvasObject.SetActive (true);
				}
			} else {
				if (CanvasObject.activeInHierarchy) {
					CanvasObject.SetActive (false);
				}
			}
		}
	}
}
