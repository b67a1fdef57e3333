using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Handles all the dialogs and texts sent to the screen for info
/// </summary>
public class Gumball_ShowGameDesc : MonoBehaviour
{
    /// <summary>
    /// The text box to show the game description in
    /// </summary>
    public Text _text;
    
    /// <summary>
    /// Gets the transform where all the other UI are
    /// </summary>
	private IEnumerator Start()
	{
        // Child 0 holds the popup. It is shown only when a description key is found, and hidden
        // again four seconds later.
        Transform elements = transform.GetChild(0);

        string desc = string.Empty;
        Dictionary<string, string> dialogs = Singleton<LocalizationManager>.Instance.dialogs;
        // With no localized dialogs loaded, the coroutine ends and the panel is left as it was.
        if (dialogs.Count == 0)
            yield break;

        switch (Singleton<GameplayManager>.Instance.CurrentGameMode)
        {
            case GameplayManager.EGameMode.Elimination:
                desc = "TimeTrialDialog";
                break;
            case GameplayManager.EGameMode.Practice:
                desc = "NormalRaceDialog";
                break;
            case GameplayManager.EGameMode.TimeTrial:
                desc = "TimeTrialDialog";
                break;
            case GameplayManager.EGameMode.Tournament:
                break;
            case GameplayManager.EGameMode.VersusRace:
                desc = "1v1Dialog";
                break;
            case GameplayManager.EGameMode.NormalRace:
                desc = "NormalRaceDialog";
                break;
            case GameplayManager.EGameMode.Arena:
                desc = "ArenaDialog";
                break;
            default:
                break;
        }
        // Tournament and any unlisted mode leave desc empty, so no popup is shown.
        if (desc.Length == 0)
            yield break;
        elements.gameObject.SetActive(true);

        // Keys are looked up in lower case, e.g. "TimeTrialDialog" becomes "timetrialdialog". A
        // key missing from dialogs throws KeyNotFoundException.
        string dialogToShow = desc.ToLower();
        _text.text = dialogs[dialogToShow];

        // WaitForSeconds uses scaled game time, so a timeScale of 0 keeps the popup up.
        yield return new WaitForSeconds(4f);
        elements.gameObject.SetActive(false);
	}
	
	void Update()
	{
	
	}
}
