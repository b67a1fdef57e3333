using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The protected constructor stops other classes from creating instances with new. The state it
/// manages is static, so every caller shares the same arrays, coins and turbo.
/// </summary>
public class GlobalManager : Singleton<GlobalManager> {

    public static ObscuredByte FiveLapGumball = 0;
    public static ObscuredByte FiveLapDarwin = 0;
    public static ObscuredByte FiveLapAnais = 0;
    public static ObscuredByte FiveLapNicole = 0;
    public static ObscuredByte FiveLapRichard = 0;
    public static ObscuredByte FiveLapPenny = 0;
    public static ObscuredByte FiveLapTobias = 0;
    public static ObscuredByte FiveLapBananaJoe = 0;
    public static ObscuredByte FiveLapRocky = 0;

    public static ObscuredByte ThreeLapFourGRC = 0;
    public static ObscuredByte ThreeLapBuggy = 0;
    public static ObscuredByte ThreeLapBuggyXXX = 0;
    public static ObscuredByte ThreeLapGumballCar5 = 0;
    public static ObscuredByte ThreeLapGumballCar6 = 0;
    public static ObscuredByte ThreeLapJeep = 0;
    public static ObscuredByte ThreeLapMonster = 0;
    public static ObscuredByte ThreeLapRaceCar = 0;
    public static ObscuredByte ThreeLapSpeedBuggy = 0;
    public static ObscuredByte ThreeLapYellowTruck = 0;
    public static ObscuredByte ThreeLapMonsterTruck = 0;

    public static ObscuredBool TimeTrialBackyard = false;
    public static ObscuredBool TimeTrialGumballsRoom = false;
    public static ObscuredBool TimeTrialCaffeteria = false;
    public static ObscuredBool TimeTrialSchoolHall = false;
    public static ObscuredBool TimeTrialPlayground = false;
    public static ObscuredBool TimeTrialHauntedHouse = false;
    public static ObscuredBool TimeTrialSpaceroad = false;
    public static ObscuredBool TimeTrialMoonRoad = false;

    /// <summary>
    /// Prices are private instance fields. They reach the public static cost arrays only through
    /// LoadCarCosts, LoadCharacterCosts and LoadTrackCosts, so those arrays hold zeros until
    /// LoadSettings has run. The starter item in each group (index 0) costs 0, and every other item
    /// costs 200.
    /// </summary>
    private ObscuredInt Gumball_Cost = (ObscuredInt)0;
    private ObscuredInt Darwin_Cost = (ObscuredInt)200;
    private ObscuredInt Anais_Cost = (ObscuredInt)200;
    private ObscuredInt Nicole_Cost = (ObscuredInt)200;
    private ObscuredInt Richard_Cost = (ObscuredInt)200;
    private ObscuredInt Penny_Cost = (ObscuredInt)200;
    private ObscuredInt Tobias_Cost = (ObscuredInt)200;
    private ObscuredInt BananaJoe_Cost = (ObscuredInt)200;
    private ObscuredInt Rocky_Cost = (ObscuredInt)200;

    private ObscuredInt FourGRC_Cost = (ObscuredInt)0;
    private ObscuredInt Buggy_Cost = (ObscuredInt)200;
    private ObscuredInt BuggyXXX_Cost = (ObscuredInt)200;
    private ObscuredInt GumballCar5_Cost = (ObscuredInt)200;
    private ObscuredInt GumballCar6_Cost = (ObscuredInt)200;
    private ObscuredInt Jeep_Cost = (ObscuredInt)200;
    private ObscuredInt Monster_Cost = (ObscuredInt)200;
    private ObscuredInt MonsterTruck_Cost = (ObscuredInt)200;
    private ObscuredInt RaceCar_Cost = (ObscuredInt)200;
    private ObscuredInt SpeedBuggy_Cost = (ObscuredInt)200;
    private ObscuredInt YellowTruck_Cost = (ObscuredInt)200;

    private ObscuredInt Backyard_Cost = (ObscuredInt)0;
    private ObscuredInt GumballsRoom_Cost = (ObscuredInt)200;
    private ObscuredInt Caffeteria_Cost = (ObscuredInt)200;
    private ObscuredInt SchoolHall_Cost = (ObscuredInt)200;
    private ObscuredInt Playground_Cost = (ObscuredInt)200;
    private ObscuredInt HauntedHouse_Cost = (ObscuredInt)200;
    private ObscuredInt Spaceroad_Cost = (ObscuredInt)200;

    public static float AudioVolume = 0.5f;
    public static float MusicVolume = 0.5f;

    /// <summary>
    /// Both values change through AddCoins and AddTurbo, and each of those writes the new total to
    /// prefs right away.
    /// </summary>
    public static ObscuredInt Coins = (ObscuredInt)0;
    public static ObscuredInt Turbo = 0;

    /// <summary>
    /// Each array is indexed by the private constants declared below. Cars fill all 11 slots (0 to
    /// 10), characters use indices 0 to 8, and tracks use 0 to 7.
    /// </summary>
    public static ObscuredBool[] CarsUnlocked = new ObscuredBool[11];
    public static ObscuredInt[] CarsCost = new ObscuredInt[11];

    public static ObscuredBool[] CharactersUnlocked = new ObscuredBool[11];
    public static ObscuredInt[] CharactersCost = new ObscuredInt[11];

    public static ObscuredBool[] TracksUnlocked = new ObscuredBool[8];
    public static ObscuredInt[] TracksCost = new ObscuredInt[8];

    [HideInInspector]
    public bool isRateAppOpen = false;

    /// <summary>
    /// The three groups reuse the same small numbers, and each group indexes only its own arrays.
    /// The enum overloads translate GameplayManager enum values through switch statements, so the
    /// enum order does not need to match these indices.
    /// </summary>
    private const int Gumball = 0, Darwin = 1, Anais = 2, Nicole = 3, Richard = 4, Penny = 5, Tobias = 6, BananaJoe = 7, Rocky = 8;
    private const int FourGRC = 0, Buggy = 1, BuggyXXX = 2, GumballCar5 = 3, GumballCar6 = 4, Jeep = 5, Monster = 6, RaceCar = 7, SpeedBuggy = 8, YellowTruck = 9, MonsterTruck = 10;
    private const int Backyard = 0, GumballsRoom = 1, Caffeteria = 2, SchoolHall = 3, Playground = 4, HauntedHouse = 5, Spaceroad = 6, MoonRoad = 7;

    [HideInInspector]
    public string ApplicationID = "com.bratetia.gumballracing.premium";
    [HideInInspector]
    public string FacebookPictureURI = string.Empty;

    [HideInInspector]
    public int sceneToBeLoaded;

    [HideInInspector]
    private ObscuredBool isPremium = (ObscuredBool)true;

    protected GlobalManager() {
    }

    void OnEnable() {
    }

    /// <summary>
    /// Only moves isPremium one way. A false argument clears it, while a true argument leaves it as
    /// it is, so it cannot be set back to true here. It always reloads everything afterwards, so
    /// the premium overrides in LoadCars, LoadCharacters and LoadTracks reflect the new value.
    /// </summary>
    public void SetIsPremium(ObscuredBool isPrem) {
        if (!isPrem) {
            isPremium = (ObscuredBool)false;
		}

		LoadSettings();
    }

    public ObscuredBool GetIsPremium() {
        return isPremium;
    }

    /// <summary>
    /// The unlock loaders read isPremium, so it must be settled first. The cost loaders copy prices
    /// into the static arrays that BuyCar and BuyCharacter read.
    /// </summary>
    public void LoadSettings() {
        LoadCars();
        LoadTurbo();
        LoadCoins();
        LoadCarCosts();

        LoadCharacters();

        LoadCharacterCosts();


        LoadTracks();
        LoadTrackCosts();
    }

    /// <summary>
    /// Any enum value without a case here falls through and returns false.
    /// </summary>
    public bool GetIsCarAvailable(GameplayManager.ECarTypes carType) {
        switch (carType) {
            case GameplayManager.ECarTypes.FourGRC: return GetIsCarAvailable(FourGRC);
            case GameplayManager.ECarTypes.Buggy: return GetIsCarAvailable(Buggy);
            case GameplayManager.ECarTypes.BuggyXXX: return GetIsCarAvailable(BuggyXXX);
            case GameplayManager.ECarTypes.GumballCar5: return GetIsCarAvailable(GumballCar5);
            case GameplayManager.ECarTypes.GumballCar6: return GetIsCarAvailable(GumballCar6);
            case GameplayManager.ECarTypes.Jeep: return GetIsCarAvailable(Jeep);
            case GameplayManager.ECarTypes.Monster: return GetIsCarAvailable(Monster);
            case GameplayManager.ECarTypes.MonsterTruck: return GetIsCarAvailable(MonsterTruck);
            case GameplayManager.ECarTypes.RaceCar: return GetIsCarAvailable(RaceCar);
            case GameplayManager.ECarTypes.SpeedBuggy: return GetIsCarAvailable(SpeedBuggy);
            case GameplayManager.ECarTypes.YellowTruck: return GetIsCarAvailable(YellowTruck);
        }
        return false;
    }

    /// <summary>
    /// There is no bounds check, unlike GetIsTrackAvailable(int). An index outside 0 to 10 throws
    /// IndexOutOfRangeException.
    /// </summary>
    public bool GetIsCarAvailable(int num) {
        return CarsUnlocked[num];
    }

    void LoadCarCosts() {
        CarsCost[FourGRC] = FourGRC_Cost;
        CarsCost[Buggy] = Buggy_Cost;
        CarsCost[BuggyXXX] = BuggyXXX_Cost;
        CarsCost[GumballCar5] = GumballCar5_Cost;
        CarsCost[GumballCar6] = GumballCar6_Cost;
        CarsCost[Jeep] = Jeep_Cost;
        CarsCost[Monster] = Monster_Cost;
        CarsCost[RaceCar] = RaceCar_Cost;
        CarsCost[SpeedBuggy] = SpeedBuggy_Cost;
        CarsCost[YellowTruck] = YellowTruck_Cost;
        CarsCost[MonsterTruck] = MonsterTruck_Cost;
    }
    void LoadCars() {
        // The starter car is forced on and is never stored in or read from prefs.
        CarsUnlocked[FourGRC] = true;
        CarsUnlocked[Buggy] = ObscuredPrefs.GetBool("Buggy_Unlocked", false);
        CarsUnlocked[BuggyXXX] = ObscuredPrefs.GetBool("BuggyXXX_Unlocked", false);
        CarsUnlocked[GumballCar5] = ObscuredPrefs.GetBool("GumballCar5_Unlocked", false);
        CarsUnlocked[GumballCar6] = ObscuredPrefs.GetBool("GumballCar6_Unlocked", false);
        CarsUnlocked[Jeep] = ObscuredPrefs.GetBool("Jeep_Unlocked", false);
        CarsUnlocked[Monster] = ObscuredPrefs.GetBool("Monster_Unlocked", false);
        CarsUnlocked[RaceCar] = ObscuredPrefs.GetBool("RaceCar_Unlocked", false);
        CarsUnlocked[SpeedBuggy] = ObscuredPrefs.GetBool("SpeedBuggy_Unlocked", false);
        CarsUnlocked[YellowTruck] = ObscuredPrefs.GetBool("YellowTruck_Unlocked", false);
        CarsUnlocked[MonsterTruck] = ObscuredPrefs.GetBool("MonsterTruck_Unlocked", false);

        // Premium overrides the stored flags for indices 1 to 10, in memory only. A later SaveCars
        // writes these true values to prefs.
        if (isPremium)
        {
            CarsUnlocked[1] = true;
            CarsUnlocked[2] = true;
            CarsUnlocked[3] = true;
            CarsUnlocked[4] = true;
            CarsUnlocked[5] = true;
            CarsUnlocked[6] = true;
            CarsUnlocked[7] = true;
            CarsUnlocked[8] = true;
            CarsUnlocked[9] = true;
            CarsUnlocked[10] = true;
        }
    }
    /// <summary>
    /// The cost comes from CarsCost, so LoadSettings must have run. Example: with Coins 250 and a
    /// cost of 200, the check passes, the car is unlocked and saved, and Coins becomes 50. With
    /// Coins 150, nothing changes and the method returns false.
    /// </summary>
    public bool BuyCar(int carNum) {
        if (BuyWithCoins(CarsCost[carNum])) {
            UnlockCar(carNum);
            // Deducts the price by adding a negative amount. AddCoins then saves the new balance,
            // which is a second flush after UnlockCar's.
            AddCoins((ObscuredInt)(-1 * (int)CarsCost[carNum]));// lose coins
            // The readable car name becomes part of the logged event's label.
            FlurryHandler.Instance.service.LogEvent(string.Format("Car {0} Bought", GetCarName(carNum)));

            return true;
        } else {
            return false;
        }
    }
    /// <summary>
    /// An index outside the known cars falls to the default label rather than throwing.
    /// </summary>
    public string GetCarName(int carNum) {
        switch (carNum) {
            case FourGRC:
                return "Princess Party";
            case Buggy:
                return "Bugzie";
            case BuggyXXX:
                return "Eighter";
            case GumballCar5:
                return "Tornado";
            case GumballCar6:
                return "Gas Blaster";
            case Jeep:
                return "Duster";
            case Monster:
                return "Hammer";
            case RaceCar:
                return "Burger Boy";
            case SpeedBuggy:
                return "The Dart";
            case YellowTruck:
                return "Surfs Up!";
            case MonsterTruck:
                return "Monstah Wheels";
            default:
                return "FourGRC";
        }
    }
    /// <summary>
    /// Persists at once, because SaveCars writes every car flag and flushes.
    /// </summary>
    void UnlockCar(int carNum) {
        CarsUnlocked[carNum] = true;

        SaveCars();
    }
    /// <summary>
    /// There is no FourGRC case, since that car is always unlocked on load. An unmatched value
    /// changes nothing but still saves.
    /// </summary>
    void UnlockCar(GameplayManager.ECarTypes carType) {
        switch (carType) {
            case GameplayManager.ECarTypes.Buggy:
                CarsUnlocked[Buggy] = true;
                break;
            case GameplayManager.ECarTypes.BuggyXXX:
                CarsUnlocked[BuggyXXX] = true;
                break;
            case GameplayManager.ECarTypes.GumballCar5:
                CarsUnlocked[GumballCar5] = true;
                break;
            case GameplayManager.ECarTypes.GumballCar6:
                CarsUnlocked[GumballCar6] = true;
                break;
            case GameplayManager.ECarTypes.Jeep:
                CarsUnlocked[Jeep] = true;
                break;
            case GameplayManager.ECarTypes.Monster:
                CarsUnlocked[Monster] = true;
                break;
            case GameplayManager.ECarTypes.MonsterTruck:
                CarsUnlocked[MonsterTruck] = true;
                break;
            case GameplayManager.ECarTypes.RaceCar:
                CarsUnlocked[RaceCar] = true;
                break;
            case GameplayManager.ECarTypes.SpeedBuggy:
                CarsUnlocked[SpeedBuggy] = true;
                break;
            case GameplayManager.ECarTypes.YellowTruck:
                CarsUnlocked[YellowTruck] = true;
                break;
        }

        SaveCars();
    }

    /// <summary>
    /// Index 0 is not written, because LoadCars forces it on.
    /// </summary>
    public void SaveCars() {
        ObscuredPrefs.SetBool("Buggy_Unlocked", CarsUnlocked[Buggy]);
        ObscuredPrefs.SetBool("BuggyXXX_Unlocked", CarsUnlocked[BuggyXXX]);
        ObscuredPrefs.SetBool("GumballCar5_Unlocked", CarsUnlocked[GumballCar5]);
        ObscuredPrefs.SetBool("GumballCar6_Unlocked", CarsUnlocked[GumballCar6]);
        ObscuredPrefs.SetBool("Jeep_Unlocked", CarsUnlocked[Jeep]);
        ObscuredPrefs.SetBool("Monster_Unlocked", CarsUnlocked[Monster]);
        ObscuredPrefs.SetBool("MonsterTruck_Unlocked", CarsUnlocked[MonsterTruck]);
        ObscuredPrefs.SetBool("RaceCar_Unlocked", CarsUnlocked[RaceCar]);
        ObscuredPrefs.SetBool("SpeedBuggy_Unlocked", CarsUnlocked[SpeedBuggy]);
        ObscuredPrefs.SetBool("YellowTruck_Unlocked", CarsUnlocked[YellowTruck]);

        Save();
    }

    public bool GetIsTrackAvailable(GameplayManager.ETracks trackType) {
        switch (trackType) {
            case GameplayManager.ETracks.BackyardA: return GetIsTrackAvailable(Backyard);
            case GameplayManager.ETracks.GumballsRoomA: return GetIsTrackAvailable(GumballsRoom);
            case GameplayManager.ETracks.CaffeteriaA: return GetIsTrackAvailable(Caffeteria);
            case GameplayManager.ETracks.SchoolHallA: return GetIsTrackAvailable(SchoolHall);
            case GameplayManager.ETracks.PlayGroundA: return GetIsTrackAvailable(Playground);
            case GameplayManager.ETracks.HauntedHouseA: return GetIsTrackAvailable(HauntedHouse);
            case GameplayManager.ETracks.SpaceRoadA: return GetIsTrackAvailable(Spaceroad);
            case GameplayManager.ETracks.MoonTrack: return GetIsTrackAvailable(MoonRoad);
        }
        return false;
    }

    /// <summary>
    /// An index of 8 or more returns false instead of throwing. A negative index still throws.
    /// </summary>
    public bool GetIsTrackAvailable(int num) {
        if (num < TracksUnlocked.Length)
            return TracksUnlocked[num];
        else
            return false;
    }

    /// <summary>
    /// Sets the flag in memory, then writes the matching pref for indices 1 to 6. Index 0 and index
    /// 7 get no pref, so they reload from LoadTracks' own rules. Unlike SaveTracks, this method
    /// does not call Save.
    /// </summary>
    public void UnlockTrack(int num) {

        TracksUnlocked[num] = true;

        switch (num) {
            case GumballsRoom:
                ObscuredPrefs.SetBool("GumballsRoom_Unlocked", true);
                break;
            case Caffeteria:
                ObscuredPrefs.SetBool("Caffeteria_Unlocked", true);
                break;
            case SchoolHall:
                ObscuredPrefs.SetBool("SchoolHall_Unlocked", true);
                break;
            case Playground:
                ObscuredPrefs.SetBool("Playground_Unlocked", true);
                break;
            case HauntedHouse:
                ObscuredPrefs.SetBool("HauntedHouse_Unlocked", true);
                break;
            case Spaceroad:
                ObscuredPrefs.SetBool("Spaceroad_Unlocked", true);
                break;
        }
    }

    /// <summary>
    /// Index 7 is neither forced nor read from prefs here. It keeps whatever value it already holds
    /// in memory, which is false at startup.
    /// </summary>
    void LoadTracks() {
        TracksUnlocked[Backyard] = true;
        TracksUnlocked[GumballsRoom] = ObscuredPrefs.GetBool("GumballsRoom_Unlocked");
        TracksUnlocked[Caffeteria] = ObscuredPrefs.GetBool("Caffeteria_Unlocked");
        TracksUnlocked[SchoolHall] = ObscuredPrefs.GetBool("SchoolHall_Unlocked");
        TracksUnlocked[Playground] = ObscuredPrefs.GetBool("Playground_Unlocked");
        TracksUnlocked[HauntedHouse] = ObscuredPrefs.GetBool("HauntedHouse_Unlocked");
        TracksUnlocked[Spaceroad] = ObscuredPrefs.GetBool("Spaceroad_Unlocked");

        // Premium turns on indices 1 to 6 only. Index 7 is left as described above.
        if (isPremium)
        {
            TracksUnlocked[1] = true;
            TracksUnlocked[2] = true;
            TracksUnlocked[3] = true;
            TracksUnlocked[4] = true;
            TracksUnlocked[5] = true;
            TracksUnlocked[6] = true;
        }
    }

    /// <summary>
    /// Index 7 has no price field, so its cost stays 0.
    /// </summary>
    void LoadTrackCosts() {
        TracksCost[Backyard] = Backyard_Cost;
        TracksCost[GumballsRoom] = GumballsRoom_Cost;
        TracksCost[Caffeteria] = Caffeteria_Cost;
        TracksCost[SchoolHall] = SchoolHall_Cost;
        TracksCost[Playground] = Playground_Cost;
        TracksCost[HauntedHouse] = HauntedHouse_Cost;
        TracksCost[Spaceroad] = Spaceroad_Cost;
    }

    public void SaveTracks() {
        ObscuredPrefs.SetBool("GumballsRoom_Unlocked", TracksUnlocked[GumballsRoom]);
        ObscuredPrefs.SetBool("Caffeteria_Unlocked", TracksUnlocked[Caffeteria]);
        ObscuredPrefs.SetBool("SchoolHall_Unlocked", TracksUnlocked[SchoolHall]);
        ObscuredPrefs.SetBool("Playground_Unlocked", TracksUnlocked[Playground]);
        ObscuredPrefs.SetBool("HauntedHouse_Unlocked", TracksUnlocked[HauntedHouse]);
        ObscuredPrefs.SetBool("Spaceroad_Unlocked", TracksUnlocked[Spaceroad]);

        Save();
    }

    public ObscuredInt GetCoins() {
        return Coins;
    }
    public ObscuredInt GetTurbo() {
        return Turbo;
    }

    /// <summary>
    /// Follows the same check, unlock, then deduct sequence as BuyCar, but logs no event.
    /// </summary>
    public bool BuyCharacter(int charNum) {
        if (BuyWithCoins(CharactersCost[charNum])) {
            UnlockCharacter(charNum);
            AddCoins((ObscuredInt)(-1 * (int)CharactersCost[charNum]));// lose coins
            return true;
        } else {
            return false;
        }
    }

    public void UnlockCharacter(int charNum) {
        CharactersUnlocked[charNum] = true;
        SaveCharacters();
    }

    public bool GetIsCharacterAvailable(GameplayManager.ECharacters character) {
        switch(character) {
            case GameplayManager.ECharacters.Gumball: return GetIsCharacterAvailable(Gumball);
            case GameplayManager.ECharacters.Darwin: return GetIsCharacterAvailable(Darwin);
            case GameplayManager.ECharacters.Anais: return GetIsCharacterAvailable(Anais);
            case GameplayManager.ECharacters.Nicole: return GetIsCharacterAvailable(Nicole);
            case GameplayManager.ECharacters.Richard: return GetIsCharacterAvailable(Richard);
            case GameplayManager.ECharacters.Penny: return GetIsCharacterAvailable(Penny);
            case GameplayManager.ECharacters.Tobias: return GetIsCharacterAvailable(Tobias);
            case GameplayManager.ECharacters.BananaJoe: return GetIsCharacterAvailable(BananaJoe);
            case GameplayManager.ECharacters.Rocky: return GetIsCharacterAvailable(Rocky);
        }
        return false;
    }

    public bool GetIsCharacterAvailable(int charNum) {
        return CharactersUnlocked[charNum];
    }

    public string GetCharacterName(int charNum) {
        switch (charNum) {
            case Gumball:
                return "Gumball";
            case Darwin:
                return "Darwin";
            case Anais:
                return "Anais";
            case Nicole:
                return "Nicole";
            case Richard:
                return "Richard";
            case Penny:
                return "Penny";
            case Tobias:
                return "Tobias";
            case BananaJoe:
                return "BananaJoe";
            case Rocky:
                return "Rocky";
            default:
                return "Gumball";
        }
    }
    
    /// <summary>
    /// Indices 0 to 2 are always on. SaveCharacters writes keys for indices 1 and 2, but those keys
    /// are not read back here.
    /// </summary>
    void LoadCharacters() {
        CharactersUnlocked[Gumball] = true;
        CharactersUnlocked[Darwin] = true;
        CharactersUnlocked[Anais] = true;
        CharactersUnlocked[Nicole] = ObscuredPrefs.GetBool("Nicole_Unlocked", false);
        CharactersUnlocked[Richard] = ObscuredPrefs.GetBool("Richard_Unlocked", false);
        CharactersUnlocked[Penny] = ObscuredPrefs.GetBool("Penny_Unlocked", false);
        CharactersUnlocked[Tobias] = ObscuredPrefs.GetBool("Tobias_Unlocked", false);
        CharactersUnlocked[BananaJoe] = ObscuredPrefs.GetBool("BananaJoe_Unlocked", false);
        CharactersUnlocked[Rocky] = ObscuredPrefs.GetBool("Rocky_Unlocked", false);

        // Premium turns on indices 3 to 8 in memory. A later SaveCharacters persists them.
        if (isPremium)
        {
            CharactersUnlocked[3] = true;
            CharactersUnlocked[4] = true;
            CharactersUnlocked[5] = true;
            CharactersUnlocked[6] = true;
            CharactersUnlocked[7] = true;
            CharactersUnlocked[8] = true;
        }
    }

    void LoadCharacterCosts() {
        CharactersCost[Gumball] = Gumball_Cost;
        CharactersCost[Darwin] = Darwin_Cost;
        CharactersCost[Anais] = Anais_Cost;
        CharactersCost[Nicole] = Nicole_Cost;
        CharactersCost[Richard] = Richard_Cost;
        CharactersCost[Penny] = Penny_Cost;
        CharactersCost[Tobias] = Tobias_Cost;
        CharactersCost[BananaJoe] = BananaJoe_Cost;
        CharactersCost[Rocky] = Rocky_Cost;
    }

    public void SaveCharacters() {
        //Gumball 0 is always loaded
        ObscuredPrefs.SetBool("Darwin_Unlocked", CharactersUnlocked[Darwin]);
        ObscuredPrefs.SetBool("Anais_Unlocked", CharactersUnlocked[Anais]);
        ObscuredPrefs.SetBool("Nicole_Unlocked", CharactersUnlocked[Nicole]);
        ObscuredPrefs.SetBool("Richard_Unlocked", CharactersUnlocked[Richard]);
        ObscuredPrefs.SetBool("Penny_Unlocked", CharactersUnlocked[Penny]);
        ObscuredPrefs.SetBool("Tobias_Unlocked", CharactersUnlocked[Tobias]);
        ObscuredPrefs.SetBool("BananaJoe_Unlocked", CharactersUnlocked[BananaJoe]);
        ObscuredPrefs.SetBool("Rocky_Unlocked", CharactersUnlocked[Rocky]);

        Save();
    }
    
    /// <summary>
    /// If no turbo value has been stored yet, it defaults to 0.
    /// </summary>
    void LoadTurbo() {
        Turbo = ObscuredPrefs.GetInt("AmountOfTurbo", 0);
        Debug.Log("Turbo: " + Turbo);
    }

    /// <summary>
    /// If no coin value has been stored yet, it defaults to 0.
    /// </summary>
    void LoadCoins() {
        Coins = (ObscuredInt)ObscuredPrefs.GetInt("AmountOfCoins", 0);
        Debug.Log("Coins: " + Coins);
    }

    /// <summary>
    /// The amount may be negative. There is no clamping, so the total can drop below zero, and it
    /// is saved immediately.
    /// </summary>
    public void AddTurbo(ObscuredInt amount) {
        Turbo = (int)Turbo + (int)amount;

        SaveTurbo();
    }

    public void AddCoins(ObscuredInt amount) {
        // There is no lower bound. Buy methods avoid a negative balance by calling BuyWithCoins
        // first.
        Coins = (ObscuredInt)(((int)Coins) + (int)amount);

        SaveCoins();
    }

    /// <summary>
    /// Only compares and deducts nothing; callers subtract through AddCoins. Example: Coins 200
    /// with amount 200 returns true because the test is &gt;=.
    /// </summary>
    public bool BuyWithCoins(ObscuredInt amount) {
        return Coins >= (int)amount;
    }

    /// <summary>
    /// Turbo is not part of this save. Each of the four calls already flushes, so the final Save
    /// flushes once more.
    /// </summary>
    public void SaveSettings() {
        SaveCars();
        SaveCharacters();
        SaveTracks();

        SaveCoins();

        Save();
    }

    /// <summary>
    /// Writes the current total and flushes. The log text is the same whether the amount went up or
    /// down.
    /// </summary>
    public void SaveTurbo() {
        ObscuredPrefs.SetInt("AmountOfTurbo", Turbo);

        Save();

        Debug.Log("Increasing Turbo, you now have: " + Turbo);
    }

    /// <summary>
    /// Writes the current total and flushes. The log text is the same whether the amount went up or
    /// down.
    /// </summary>
    public void SaveCoins() {
        ObscuredPrefs.SetInt("AmountOfCoins", Coins);

        Save();

        Debug.Log("Increasing coins, you now have: " + Coins);
    }

    /// <summary>
    /// Turbo is not reset. If isPremium is still true, the next LoadSettings turns the premium
    /// items back on in memory.
    /// </summary>
    public void ResetAll() {
        ResetCars();
        ResetCoins();
        ResetCharacters();
        ResetTracks();

        Save();
    }
    public void ResetCars() {
        int length = CarsUnlocked.Length;

        // Starts at 1 so the loop skips the starter car, which is then set on explicitly.
        for (int i = 1; i < length; i++) {
            CarsUnlocked[i] = false;
        }

        CarsUnlocked[FourGRC] = true;


        SaveCars();
    }
    public void ResetCharacters() {
        int length = CharactersUnlocked.Length;

        // Starts at 3, so indices 1 and 2 keep their current values. LoadCharacters forces indices
        // 0 to 2 on regardless.
        for (int i = 3; i < length; i++) {
            CharactersUnlocked[i] = false;
        }

        CharactersUnlocked[Gumball] = true;

        SaveCharacters();
    }
    public void ResetTracks() {
        int length = TracksUnlocked.Length;

        // Starts at 1 so the loop skips the starter track, which is then set on explicitly.
        for (int i = 1; i < length; i++) {
            TracksUnlocked[i] = false;
        }

        TracksUnlocked[Backyard] = true;

        SaveTracks();
    }

    /// <summary>
    /// Changes memory only, with no save. A later LoadSettings restores the stored flags unless
    /// SaveCars runs first.
    /// </summary>
    public void UnlockAllCars() {
        for (int i = 0, length = CarsUnlocked.Length; i < length; i++) {
            CarsUnlocked[i] = true;
        }
    }

    /// <summary>
    /// Changes memory only, with no save. Slots 9 and 10 are set as well, though no character uses
    /// them.
    /// </summary>
    public void UnlockAllCharacters() {
        for (int i = 0, length = CharactersUnlocked.Length; i < length; i++) {
            CharactersUnlocked[i] = true;
        }
    }

    /// <summary>
    /// Changes memory only. Index 7 is not persisted even by SaveTracks.
    /// </summary>
    public void UnlockAllTracks() {
        for (int i = 0, length = TracksUnlocked.Length; i < length; i++) {
            TracksUnlocked[i] = true;
        }
    }

    /// <summary>
    /// Sets the balance to 0 and saves it straight away.
    /// </summary>
    public void ResetCoins() {
        Coins = (ObscuredInt)0;

        SaveCoins();

    }
    /// <summary>
    /// This is the single point where pending ObscuredPrefs writes are flushed to storage.
    /// </summary>
    void Save() {
        ObscuredPrefs.Save();
    }
}
