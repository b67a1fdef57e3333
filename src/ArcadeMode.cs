/*
 * Tracks arcade progress, meaning the level index, car and character, and stores it in
 * ObscuredPrefs under the ArcadeLevel, ArcadeCar and ArcadeCharacter keys. LoadProgress reads
 * those keys into the fields, then pushes the car and character into GameplayManager's first
 * player slot with three laps. NextLevel starts whatever currentLevel holds, so progress must be
 * loaded or advanced first.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ArcadeMode {

    #region Private_Parameters
    private ObscuredInt currentLevel = 0;
    private ObscuredInt currentCar = 0;
    private ObscuredInt currentCharacter = 0;
    private ObscuredInt maxLevel = 4;
    #endregion

    #region Public_Methods
    /// <summary>
    /// Increments the level and saves immediately, so a restart resumes at the next level.
    /// </summary>
    public void LevelCompleted()
    {
        currentLevel++;
        SaveProgress();
    }

    public void NextLevel()
    {
        Singleton<GameplayManager>.Instance.SetAmountOfLaps(3);
        Singleton<GameplayManager>.Instance.StartGame(currentLevel);
    }

    public void ResetProgress()
    {
        currentLevel = 0;
        currentCar = 0;
        currentCharacter = 0; 
        SaveProgress();
    }

    /// <summary>
    /// The Get methods refresh the fields as a side effect, and LoadProgress relies on that before
    /// using them.
    /// </summary>
    public void LoadProgress()
    {
        this.GetLevel();
        this.GetCar();
        this.GetCharacter();
        Singleton<GameplayManager>.Instance.SetCar(currentCar, GameplayManager.EPlayerType.Player, 0);
        Singleton<GameplayManager>.Instance.SetCharacter(currentCharacter, GameplayManager.EPlayerType.Player, 0);
        Singleton<GameplayManager>.Instance.SetAmountOfLaps(3);
    }

    public int GetLevel()
    {
        currentLevel = ObscuredPrefs.GetInt("ArcadeLevel",0);
        return currentLevel;
    }

    public int GetCar()
    {
        currentCar = ObscuredPrefs.GetInt("ArcadeCar");
        return currentCar;
    }

    public int GetCharacter()
    {
        currentCharacter = ObscuredPrefs.GetInt("ArcadeCharacter");
        return currentCharacter;
    }

    /// <summary>
    /// Also sets the TournamentOngoing flag. The saved car and character come from
    /// GameplayManager's first slot, not from the fields, so ResetProgress persists level 0 but the
    /// currently selected car and character.
    /// </summary>
    public void SaveProgress()
    {
        ObscuredPrefs.SetInt("TournamentOngoing", 1);
        SaveLevel(currentLevel);
        SaveCar((int)Singleton<GameplayManager>.Instance.Cars[0]);
        SaveCharacter((int)Singleton<GameplayManager>.Instance.Characters[0]);
        ObscuredPrefs.Save();
    }

    private void SaveLevel(int level)
    {
        ObscuredPrefs.SetInt("ArcadeLevel", level);
    }

    private void SaveCar(int car)
    {
        ObscuredPrefs.SetInt("ArcadeCar", car);
    }

    private void SaveCharacter(int character)
    {
        ObscuredPrefs.SetInt("ArcadeCharacter", character);
    }

    public void SetShouldReset(bool val)
    {
        ObscuredPrefs.SetBool("ShouldReset", val);
        ObscuredPrefs.Save();
    }

    /// <summary>
    /// Defaults to true when nothing has been stored yet.
    /// </summary>
    public bool GetShouldReset()
    {
        return ObscuredPrefs.GetBool("ShouldReset",true);
    }
    #endregion
}
