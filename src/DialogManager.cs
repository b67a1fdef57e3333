/*
 * Singleton that types localized dialog strings into UI Text fields one character at a time. Both
 * Show methods pack the key, the canvas type and an optional suffix into an object array, then
 * restart TypeDialog by name, so a new dialog cancels one that is still typing. TypeDialog waits
 * out main menu camera transitions and looks up the lowercased key in the dictionary taken from
 * LocalizationManager in Start. It then writes to the dynamic text, to the car text for three car
 * keys, or to the static text. For Arabic the full text appears at once, followed by a half-second
 * pause.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using FyberPlugin.LitJson;
using System;
using System.Xml;
using System.Collections.Generic;

public class DialogManager : MonoBehaviour {
	public enum CanvasType
	{
		staticCanvas,
		dynamicCanvas
	}

	/// <summary>
	/// Set by the first instance's Awake; a later duplicate destroys only this component, not its
	/// GameObject.
	/// </summary>
	public static DialogManager instance;
	public Text staticCanvasText;
    public Text staticCanvasTextCar;
	public Text dynamicCanvasText;
	/// <summary>
	/// Replaced in Start by LocalizationManager's dictionary; its keys must be lowercase because
	/// TypeDialog lowercases the key it looks up.
	/// </summary>
	public Dictionary<string, string> dialogs = new Dictionary<string, string> ();
	public TextAsset dialogText;
    XmlDocument doc;
    XmlNodeList list;

	object[] coroutineParams;
    
	void Awake()
	{  
		if (instance == null) {
			instance = this;
		}
		else if (instance != this) {
			Destroy (this);
		}
	}

	void Start ()
    {
		PopulateDictionary ();
	}

    void OnDisable()
    {
        Debug.Log("Dialog Manager destroy");
    }

	void PopulateDictionary()
	{
		dialogs = Singleton<LocalizationManager>.Instance.dialogs;
	}
		
	public void ShowDialogSpecial(string dialogToShow, CanvasType type, string extraText = "")
	{
		coroutineParams = new object[]{ dialogToShow, type, extraText};
		// StopCoroutine with a name only stops coroutines started with the same string overload,
		// as on the next line.
		StopCoroutine ("TypeDialog");
		StartCoroutine ("TypeDialog", coroutineParams);
		SoundManager.instance.PlayTypingSound();       
	}
    
	public void ShowDialog(string dialogToShow, CanvasType type)
	{
		coroutineParams = new object[]{ dialogToShow, type };
		StopCoroutine ("TypeDialog");
		StartCoroutine ("TypeDialog", coroutineParams);
		SoundManager.instance.PlayTypingSound();       
	}

    public IEnumerator TypeDialog(object[] parameters)
	{
		float textSpeed = 0.02f;
		string dialogToShow = ((string)parameters [0]).ToLower();
		CanvasType type = (CanvasType)parameters [1];
		string extraText = string.Empty;
        
		// Only ShowDialogSpecial passes a third element.
		if (parameters.Length > 2) {
			extraText = (string)parameters [2];
		}

		// Polls every 0.2 seconds and silences the typing sound the Show method already started
		// until the camera settles.
		while(MainMenuManager.instance.cameraInTransition)
		{
			yield return new WaitForSeconds (0.2f);
			SoundManager.instance.StopTypingSound ();
		}

		if (SoundManager.instance) {
		    SoundManager.instance.PlayTypingSound (); 
        }           
			
		// A key missing from the dictionary throws KeyNotFoundException and ends the coroutine.
		string content = dialogs[dialogToShow] + extraText;
		bool invert = Singleton<LocalizationManager>.Instance.GetLanguage () == LocalizationManager.DeviceLanguage.Arabic;

		if (type == CanvasType.dynamicCanvas) {
			dynamicCanvasText.text = string.Empty;

			if (invert) {
				dynamicCanvasText.text = content;
				yield return new WaitForSeconds (0.5f);
			} else {
				foreach (var character in content) {
					if (invert) {
						dynamicCanvasText.text = character + dynamicCanvasText.text;
					} else {
						dynamicCanvasText.text += character;
					}
					// Spaces wait zero seconds and every other character waits textSpeed, so a
					// 50-letter line takes about one second.
					yield return new WaitForSeconds (character == ' ' ? 0f : textSpeed);
				}
			}

		} else {
			staticCanvasText.text = string.Empty;
            staticCanvasTextCar.text = string.Empty;

            // These three keys, matched after lowercasing, go to the car text field.
            if (dialogToShow == "cardialog" || dialogToShow == "carzoomedindialog" || dialogToShow == "carselecteddialog")
            {
                if (invert)
                {
                    staticCanvasTextCar.text = content;
                    yield return new WaitForSeconds(0.5f);
                }
                else
                {
                    foreach (var character in content)
                    {
                        staticCanvasTextCar.text += character;

                        if (character == ' ')
                        {
                            yield return new WaitForSeconds(0f);
                        }
                        else
                        {
                            yield return new WaitForSeconds(textSpeed);
                        }
                    }
                }
            }
            else
            {
                if (invert)
                {
                    staticCanvasText.text = content;
                    yield return new WaitForSeconds(0.5f);
                }
                else
                {
                    foreach (var character in content)
                    {
                        staticCanvasText.text += character;

                        if (character == ' ')
                        {
                            yield return new WaitForSeconds(0f);
                        }
                        else
                        {
                            yield return new WaitForSeconds(textSpeed);
                        }
                    }
                }
            }
		}          
		

		// Reached only when typing finishes; a run stopped by a new Show call never gets here.
		SoundManager.instance.StopTypingSound();
	}
}
