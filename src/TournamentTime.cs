using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The tournament cooldown. Starting a tournament race locks the tournament for
/// GameplayManager.TournamentTimeSpan of real time; winning it (or the reset button) ends the
/// lock. The end time is kept in the prefs, so it survives a restart.
/// </summary>
public class TournamentTime
{
    private const string endTimeKey = "TournamentEndTime";

    public void StartedTournament()
    {
        System.DateTime endTime = System.DateTime.Now + Singleton<GameplayManager>.Instance.TournamentTimeSpan;
        ObscuredPrefs.SetString(endTimeKey, endTime.Ticks.ToString());
        ObscuredPrefs.Save();
    }

    public bool CanPlayTournament()
    {
        return TimeLeft() <= System.TimeSpan.Zero;
    }

    /// <summary>
    /// The time left as "hh:mm:ss" (00:00:00 once the cooldown is over).
    /// </summary>
    public string GetTimeLeft()
    {
        System.TimeSpan left = TimeLeft();
        if (left < System.TimeSpan.Zero)
        {
            left = System.TimeSpan.Zero;
        }
        return string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
    }

    public void ResetTournament()
    {
        ObscuredPrefs.SetString(endTimeKey, "0");
        ObscuredPrefs.Save();
    }

    private System.TimeSpan TimeLeft()
    {
        long endTicks = long.Parse(ObscuredPrefs.GetString(endTimeKey, "0"));
        return new System.DateTime(endTicks) - System.DateTime.Now;
    }
}
