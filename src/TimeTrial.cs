using UnityEngine;

/// <summary>
/// The player's clock in a time trial. GameplayManager creates it for the chosen track, initializes
/// it when the track loads, starts it at GO and ticks it every frame while the race runs.
/// </summary>
public class TimeTrial
{
    public GameplayManager.ETracks Track { get; private set; }

    /// <summary>
    /// Seconds since GO; it stops growing once the race is finished (GameplayManager stops calling
    /// Update).
    /// </summary>
    public float ElapsedTime { get; private set; }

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
}
