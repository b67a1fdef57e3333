using UnityEngine;

/// <summary>
/// The player's clock in a time trial. GameplayManager creates it for the chosen track, initializes
/// it when the track loads, starts it at GO and ticks it every frame while the race runs. The
/// track's best time is kept in prefs across launches.
/// </summary>
public class TimeTrial
{
    public GameplayManager.ETracks Track { get; private set; }

    /// <summary>
    /// Seconds since GO; it stops growing once the race is finished (GameplayManager stops calling
    /// Update).
    /// </summary>
    public float ElapsedTime { get; private set; }

    /// <summary>
    /// The fastest finished run on this track; 0 while there is none.
    /// </summary>
    public float BestTime
    {
        get { return PlayerPrefs.GetFloat("TimeTrialBest" + Track, 0f); }
    }

    public TimeTrial(GameplayManager.ETracks track)
    {
        Track = track;
    }

    public void Initialize()
    {
        ElapsedTime = 0f;
    }

    public void StartTimeTrial()
    {
        ElapsedTime = 0f;
    }

    /// <summary>
    /// Called by GameplayManager every frame from GO until the finish.
    /// </summary>
    public void Update()
    {
        ElapsedTime += Time.deltaTime;
    }

    /// <summary>
    /// Called once the run is finished: a first run, or one faster than the best, becomes the best.
    /// </summary>
    public void SaveBestTime()
    {
        if (BestTime == 0f || ElapsedTime < BestTime)
        {
            PlayerPrefs.SetFloat("TimeTrialBest" + Track, ElapsedTime);
            PlayerPrefs.Save();
        }
    }
}
