using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Globalization;

/// <summary>
/// The race HUD: the boost panel, the arena counters, the coins picked up, and the end-of-race
/// panels. The end flow shows what the race produced, offers the rewarded "Double" ad when one is
/// ready, credits the race's coins (doubled when the ad was watched) and, after a won tournament
/// race, starts the next tournament race.
/// </summary>
public class GameGUIManager : MonoBehaviour
{
    public static GameGUIManager instance;

    public GameObject boostPanel;

    [Header("During the race")]
    public Text demolitionKillsText;
    public Text demolitionCoinsText;
    public Text coinsPickedUpText;

    /// <summary>
    /// One panel per finishing place: 1st, 2nd, 3rd, 4th and below. The arena uses the first.
    /// </summary>
    [Header("End of the race")]
    public GameObject[] endgamePanels = new GameObject[4];
    public Text finishingPositionText;
    public Text[] lapTimeTexts;
    public Text overallTimeText;
    /// <summary>
    /// The track's best time, shown on the time trial's panel.
    /// </summary>
    public Text bestTimeText;
    public Text coinsEarnedText;
    public Text demolitionPointsText;
    public GameObject goldMedal;
    public GameObject silverMedal;
    public GameObject bronzeMedal;
    /// <summary>
    /// The offer to double the coins by watching an ad; its button calls DoubleCoins.
    /// </summary>
    public GameObject doubleCoinsOffer;
    /// <summary>
    /// Its button calls Continue (keep the coins as they are).
    /// </summary>
    public GameObject continueButton;
    /// <summary>
    /// Shown once the coins are credited when no further race follows; its button calls
    /// GoToMainMenu.
    /// </summary>
    public GameObject mainMenuButton;

    private int raceCoins;
    private bool wonTournamentRace;
    private bool coinsCredited;

    void Awake()
    {
        instance = this;
    }

    public void UpdateDemolitionKills()
    {
        demolitionKillsText.text = Singleton<GameplayManager>.Instance.DemolitionPoints.ToString();
    }

    public void UpdateDemolitionCoins()
    {
        demolitionCoinsText.text = Singleton<GameplayManager>.Instance.DemolitionCoins.ToString();
    }

    public void UpdateCoinsPickedUp(int coins)
    {
        coinsPickedUpText.text = coins.ToString();
    }

    /// <summary>
    /// The race is over and the player finished at place (0 = 1st; 3 stands for 4th and below; the
    /// arena passes 0).
    /// </summary>
    public void ShowEndgamePanels(int place)
    {
        GameplayManager gameplay = Singleton<GameplayManager>.Instance;

        boostPanel.SetActive(false);
        for (int i = 0; i < endgamePanels.Length; i++)
        {
            endgamePanels[i].SetActive(i == place);
        }

        if (gameplay.CurrentGameMode == GameplayManager.EGameMode.Arena)
        {
            int points = gameplay.DemolitionPoints;
            raceCoins = gameplay.DemolitionCoins;

            demolitionPointsText.text = points.ToString();
            goldMedal.SetActive(points >= gameplay.DemolitionPointsGold);
            silverMedal.SetActive(points >= gameplay.DemolitionPointsSilver && points < gameplay.DemolitionPointsGold);
            bronzeMedal.SetActive(points >= gameplay.DemolitionPointsBronze && points < gameplay.DemolitionPointsSilver);
        }
        else
        {
            raceCoins = gameplay.vehicleTransforms[0].GetComponent<CarStatsManager>().GetCoinAmount();

            finishingPositionText.text = (place + 1).ToString();

            // Row 0 of lapTimes holds the player's laps.
            float overallTime = 0f;
            for (int lap = 0; lap < gameplay.lapTimes.GetLength(1); lap++)
            {
                float lapTime = gameplay.lapTimes[0, lap];
                overallTime += lapTime;

                if (lap < lapTimeTexts.Length)
                {
                    lapTimeTexts[lap].text = FormatTime(lapTime);
                }
            }

            if (gameplay.CurrentGameMode == GameplayManager.EGameMode.TimeTrial)
            {
                overallTime = gameplay.timeTrial.ElapsedTime;
                gameplay.timeTrial.SaveBestTime();
                bestTimeText.text = FormatTime(gameplay.timeTrial.BestTime);
            }

            overallTimeText.text = FormatTime(overallTime);
        }

        wonTournamentRace = gameplay.CurrentGameMode == GameplayManager.EGameMode.Tournament && place == 0;
        coinsCredited = false;
        coinsEarnedText.text = raceCoins.ToString();

        // As in the menu's turbo offer, the ad is offered only when one is ready.
        doubleCoinsOffer.SetActive(raceCoins > 0 && Singleton<AdsManager>.Instance.HasRewardedAd());
        continueButton.SetActive(true);
        mainMenuButton.SetActive(false);
    }

    /// <summary>
    /// Button of the double offer: plays the rewarded ad. AdsManager reports the outcome through
    /// continueSetUpEnd (true only when the ad was watched to the end).
    /// </summary>
    public void DoubleCoins()
    {
        doubleCoinsOffer.SetActive(false);
        Singleton<AdsManager>.Instance.ShowRewardedAd(AdsManager.EAdsRewardTypes.Double, raceCoins);
    }

    /// <summary>
    /// Button to go on without the ad.
    /// </summary>
    public void Continue()
    {
        continueSetUpEnd(false);
    }

    /// <summary>
    /// Finishes the end of the race once: credits the race's coins, doubled when the Double ad was
    /// watched, then moves a won tournament on to its next race.
    /// </summary>
    public void continueSetUpEnd(bool watched)
    {
        if (coinsCredited)
            return;
        coinsCredited = true;

        int coins = watched ? raceCoins * 2 : raceCoins;
        Singleton<GlobalManager>.Instance.AddCoins(coins);
        coinsEarnedText.text = coins.ToString();

        doubleCoinsOffer.SetActive(false);
        continueButton.SetActive(false);

        GameplayManager gameplay = Singleton<GameplayManager>.Instance;
        if (wonTournamentRace)
        {
            gameplay.arcadeMode.LevelCompleted();

            // The tournament runs over the race tracks (ETracks up to SpaceRoadA); after the last
            // one there is no next race, and the finished tournament's progress is reset so the
            // menu starts a new one.
            if (gameplay.arcadeMode.GetLevel() <= (int)GameplayManager.ETracks.SpaceRoadA)
            {
                gameplay.arcadeMode.NextLevel();
                return;
            }
            gameplay.arcadeMode.ResetProgress();
        }

        mainMenuButton.SetActive(true);
    }

    /// <summary>
    /// Button back to the main menu (build index 1).
    /// </summary>
    public void GoToMainMenu()
    {
        SceneManager.LoadScene(1);
    }

    static string FormatTime(float seconds)
    {
        int minutes = (int)(seconds / 60f);
        return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00.00}", minutes, seconds - minutes * 60f);
    }
}
