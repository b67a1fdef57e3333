/*
 * Runs a 60-second countdown that appears only in Arena mode. Awake shows or hides the label, and
 * Update starts a one-time fade-in. Once the match has started, Update counts down by frame time,
 * flashes a coloured warning number near 30 and 10 seconds and during the last three, and calls
 * EndDemolition when time runs out. The main label is rewritten only when the rounded-up second
 * changes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DemolitionTimer : MonoBehaviour {

    /// <summary>
    /// The Text on this same object, fetched in Awake.
    /// </summary>
    Text timerText;
    private float timer = 60;
    /// <summary>
    /// Last second shown; starting at 0 makes the first match frame refresh the label.
    /// </summary>
    private int prevIntNum = 0;
    private bool fadeStarted = false;
    public Text warningTimerText = null;
    [Tooltip("Timer colours, 1st is 30secs, 2nd 10secs, 3rd for last 3secs")]
    public Color[] timerColours = new Color[3] ;
    // Use this for initialization
    void Awake ()
    {
        timerText = GetComponent<Text>();
        if (Singleton<GameplayManager>.Instance.CurrentGameMode == GameplayManager.EGameMode.Arena)
        {
            timerText.enabled = true;
            timerText.text = Singleton<LocalizationManager>.Instance.GetText(LocalizationManager.DialogName.TimeLeft) + ": " + Mathf.CeilToInt(timer).ToString();
        }
        else
        {
            timerText.enabled = false;
        }
    }

    // Update is called once per frame
    void Update ()
    {
	    if(Singleton<GameplayManager>.Instance.CurrentGameMode == GameplayManager.EGameMode.Arena)
        {
            if(fadeStarted == false)
            {
                StartCoroutine(FadeText());
                fadeStarted = true;
            }
            if (Singleton<GameplayManager>.Instance.MatchStarted)
            {
                // Each early warning lasts one second: at 29.4 it shows "30" in the first colour.
                // Below 3 it stays up until zero.
                if(timer < 30 && timer >= 29)
                {
                    warningTimerText.gameObject.SetActive(true);
                    warningTimerText.text = Mathf.CeilToInt(timer).ToString();
                    warningTimerText.color = timerColours[0];
                }
                else if (timer < 10 && timer >= 9)
                {
                    warningTimerText.gameObject.SetActive(true);
                    warningTimerText.text = Mathf.CeilToInt(timer).ToString();
                    warningTimerText.color = timerColours[1];
                }
                else if (timer < 3 && timer > 0)
                {
                    warningTimerText.gameObject.SetActive(true);
                    warningTimerText.text = Mathf.CeilToInt(timer).ToString();
                    warningTimerText.color = timerColours[2];
                }
                else
                {
                    warningTimerText.gameObject.SetActive(false);
                }



                // After reaching zero the timer is clamped, and EndDemolition is called on every
                // later frame while MatchStarted stays true.
                if (timer > 0)
                {
                    timer -= Time.deltaTime;
                }
                else
                {
                    timer = 0;
                    Singleton<GameplayManager>.Instance.EndDemolition();
                }

                // Rounding up makes 59.2 show 60 and 0.1 show 1.
                var currIntNum = Mathf.CeilToInt(timer);

                if(prevIntNum != currIntNum)
                {
                    prevIntNum = currIntNum;
                    timerText.text = Singleton<LocalizationManager>.Instance.GetText(LocalizationManager.DialogName.TimeLeft) + ": " + prevIntNum.ToString();
                }
            }
        }
	}

    /// <summary>
    /// Waits a second and enlarges the font, then raises alpha by 0.03 every 0.03 seconds, 34 steps
    /// ending near 0.99. The final line sets full opacity.
    /// </summary>
    IEnumerator FadeText()
    {
        yield return new WaitForSeconds(1f);
        timerText.fontSize = 50;
        float fadeValue = 0.0f;
        Color c = timerText.color;
        while (fadeValue < 1f)
        {
            yield return new WaitForSeconds(0.03f);
            c.a = fadeValue;
            timerText.color = c;
            fadeValue = fadeValue + 0.03f;
        }
        c.a = 1;
        timerText.color = c;
    }
}
