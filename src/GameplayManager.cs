/*
 * Runs the race flow for the game: it stores the menu choices (mode, track, characters, cars and
 * stat modifiers), sizes the per-racer arrays, reacts to each scene load, runs the countdown,
 * ranks racers every frame and drives the end-of-race sequence. The calls must come in order:
 * SetGameMode, then SetAmountOfAIs to size the arrays, then the per-racer setters, then StartGame,
 * which stores the target scene and loads build index 9. When a race scene loads, OnLevelWasLoaded
 * resets the flags, starts the countdown and rebuilds the positions board. The countdown sets
 * MatchStarted, which lets Update call CalculatePositions. Racers report lap, checkpoint and
 * distance into arrays indexed by racer number (0 is the human), and CalculatePositions copies
 * these into currentOrder sorted by position. EndGame hands the human car to AI control and shows
 * the results.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The Singleton&lt;GameplayManager&gt; base supplies the static Instance that RegisterComponent
/// and the tournament calls go through.
/// </summary>
public class GameplayManager : Singleton<GameplayManager> {
    /// <summary>
    /// A protected constructor means outside code cannot build this class with new.
    /// </summary>
    protected GameplayManager()
    {
       
    }
    /// <summary>
    /// Racer slot 0 always belongs to Player in the setters below; any other slot is an AI.
    /// </summary>
    public enum EPlayerType
    {
        Player,
        AI
    }

    /// <summary>
    /// The order of these values matches the numbers SetGameMode accepts (0 to 6), so
    /// LoadTournamentMode can pass (int)EGameMode.Tournament.
    /// </summary>
    public enum EGameMode
    {
        VersusRace,
        Tournament,
        TimeTrial,
        Elimination,
        Practice,
        Arena,
        NormalRace,
    }

    public EGameMode CurrentGameMode { get; private set; }

    /// <summary>
    /// Nine values, matching SetCharacter's cases 0 to 8 and the Random.Range(0, 9) used for arena
    /// AIs.
    /// </summary>
    public enum ECharacters
    {
        Gumball,
        Darwin,
        Anais,
        Nicole,
        Richard,
        Penny,
        Tobias,
        BananaJoe,
        Rocky
    }

    public ECharacters CurrentCharacter { get; private set; }

    public string[] characterNames = new string[] { "Gumball", "Darwin", "Anais", "Nicole", "Richard", "Penny", "Tobias", "Banana Joe" };

    /// <summary>
    /// Values 0 to 10 are the selectable cars. Default sits at index 11, so SetCar and
    /// Random.Range(0, 11) never pick it.
    /// </summary>
    public enum ECarTypes
    {
        FourGRC,
        Buggy,
        BuggyXXX,
        GumballCar5,
        GumballCar6,
        Jeep,
        Monster,
        RaceCar,
        SpeedBuggy,
        YellowTruck,
        MonsterTruck,
        Default
    }
    public ECarTypes CurrentCarType { get; private set; }
    public string[] carNames = new string[] { "Princess Party", "Bugzie", "Eighter", "Tornado", "Gas Blaster", "Duster", "Hammer", "Burger Boy", "The Dart","Surfs Up!", "Monstah Wheels"};

    /// <summary>
    /// SetTrack can only pick the first seven values (0 to 6). The arena values and MoonTrack are
    /// never set in this class.
    /// </summary>
    public enum ETracks
    {
        BackyardA,
        GumballsRoomA,
        CaffeteriaA,
        SchoolHallA,
        PlayGroundA,
        HauntedHouseA,
        SpaceRoadA,
        ArenaBackyardA,
        ArenaGumballsRoomA,
        ArenaCaffeteriaA,
        ArenaSchoolHallA,
        ArenaPlayGroundA,
        ArenaHauntedHouseA,

        MoonTrack,
    }
    public ETracks CurrentTrack { get; private set; }


    public VehicleClass[] vehicles;

    public TimeTrial timeTrial;

    /// <summary>
    /// Sized [racers, laps] by SetAmountOfLaps: first index is the racer number, second is the lap.
    /// </summary>
    [SerializeField]
    public float[,] lapTimes;
    /// <summary>
    /// Build index of the loaded scene. Indices 0 and 1 and the loader scene 9 are not races, 2 to
    /// 8 are races, and above 9 are arena scenes. Start and Update check this value.
    /// </summary>
    int currentLevelLoaded = 2;

    private Transform[] StartPositions;
    public bool isPaused;

    /// <summary>
    /// Per-racer selections indexed by racer number. Awake creates four slots, and SetAmountOfAIs
    /// resizes them to AmountOfPlayers in Arena mode.
    /// </summary>
    public ECharacters[] Characters { get; private set; }
    public ECarTypes[] Cars { get; private set; }
    public Sprite[] characterIcons { get; private set; }
    public Color[] characterColors { get; private set; }
    Sprite[] allCharacterIcons;

    /// <summary>
    /// AmountOfPlayers is always AmountOfAIs + 1, because the human takes slot 0.
    /// </summary>
    public int AmountOfAIs { get; private set; }
    public int AmountOfPlayers { get; private set; }
    /// <summary>
    /// Raw progress per racer number, written through SetLapNumber and SetDistanceToCheckpoint and
    /// read by CalculatePositions each frame.
    /// </summary>
    public int[] LapNumber { get; private set; }
    public int[] CheckpointNumber { get; private set; }
    public float[] DistanceToCheckpoint { get; private set; }
    public string[] CarNames { get; private set; }
    public int AmountOfLaps { get; private set; }

    public System.TimeSpan TournamentTimeSpan;

    public TournamentTime tournamentTime;

    public Transform[] vehicleTransforms;

    /// <summary>
    /// One LapClass per racer. After CalculatePositions runs, the list index is the race position
    /// (0 is the leader) and numClass holds the racer number in that position.
    /// </summary>
    [SerializeField]
    List<LapClass> currentOrder;

    /// <summary>
    /// Scratch array from CalculatePositions: currentSpot[racer] holds the count of racers ahead of
    /// that racer.
    /// </summary>
    int[] currentSpot = new int[4];

    /// <summary>
    /// Stays false through the countdown; StartCountDown sets it true at GO, and only then does
    /// Update rank racers.
    /// </summary>
    public bool MatchStarted;
    /// <summary>
    /// Counts 4, 3, 2, 1, 0 at one-second steps in StartCountDown; 0 means GO.
    /// </summary>
    [HideInInspector]
    public int countDownValue = 4;

    /// <summary>
    /// Static, so every instance shares the value. EndSequence sets it true to stop the time-trial
    /// clock, and OnLevelWasLoaded clears it.
    /// </summary>
    public static bool raceFinished = false;

    GameObject gameCanvas;
    Text[] positionsTexts;
    public List<GameObject> checkpoints;

    /// <summary>
    /// Indexed by carNum - 1 because AIs start at racer 1. CalculateDeltaCheckpointWithPlayer
    /// writes it only when both racers are on the same lap.
    /// </summary>
    public int[] deltaCheckpointWithPlayer { get; private set; }

    public Transform CameraStartTransform { get; private set; }

    /// <summary>
    /// Stat values for each racer slot. Awake and SetAmountOfAIs set every field to 1 until
    /// SetCarModifiers writes a slot; CharMods below works the same way.
    /// </summary>
    public struct CarMods {
        public float maxSpeedMod;
        public float maxAccelerationMod;
        public float turnRadiusMod;
        public float tireFrictionMod;
        public float carWeightMod;
    }

    public CarMods[] carModifiers;

    public struct CharMods
    {
        public float maxSpeedMod;
        public float maxAccelerationMod;
        public float turnRadiusMod;
        public float tireFrictionMod;
        public float carWeightMod;
    }

    public CharMods[] charModifiers;



    public bool gameStartedFromMenu;

    public ArcadeMode arcadeMode = new ArcadeMode();

    /// <summary>
    /// Sets defaults, takes the icon sprites and sizes the arrays for four racers. It also runs the
    /// scene-load setup itself when the game starts directly in a race or arena scene.
    /// </summary>
    private void Awake()
    {

        AmountOfLaps = 3;

        // Scene 0, scene 1 and the loader scene 9 are the only ones that skip the direct setup
        // below.
        int __sceneNumber = SceneManager.GetActiveScene().buildIndex;
        currentLevelLoaded = __sceneNumber;

        // The IngameIcons object is used once: its sprites are kept and the object is destroyed,
        // so a later Find returns nothing. Without it, nine empty slots keep SetCharacter's
        // indices 0 to 8 in range.
        if (GameObject.Find("IngameIcons"))
        {
            allCharacterIcons = GameObject.Find("IngameIcons").GetComponent<IngameIcons>().iconSprites;
            Destroy(GameObject.Find("IngameIcons"));
        }
        else
            allCharacterIcons = new Sprite[9];



        // Four slots cover the human plus up to three AIs, the count LoadTournamentMode uses.
        Cars = new ECarTypes[4];
        Characters = new ECharacters[4];

        characterIcons = new Sprite[4];
        characterColors = new Color[4];

        charModifiers = new CharMods[4];
        carModifiers = new CarMods[4];

        // Every slot starts with the first icon and all modifiers at 1, so a racer that never gets
        // its own setter call still holds usable values.
        for (int i = 0; i < characterIcons.Length; i++)
        {
            characterIcons[i] = allCharacterIcons[0];
            carModifiers[i].maxSpeedMod = 1;
            carModifiers[i].maxAccelerationMod = 1;
            carModifiers[i].turnRadiusMod = 1;
            carModifiers[i].tireFrictionMod = 1;
            carModifiers[i].carWeightMod = 1;
           
            charModifiers[i].maxSpeedMod = 1;
            charModifiers[i].maxAccelerationMod = 1;
            charModifiers[i].turnRadiusMod = 1;
            charModifiers[i].tireFrictionMod = 1;
            charModifiers[i].carWeightMod = 1;
        }

        // Here CurrentGameMode still holds its default (VersusRace), so the Tournament branch in
        // OnLevelWasLoaded does not reach tournamentTime before it is created on the next line.
        if (__sceneNumber != 0 && __sceneNumber != 1 && __sceneNumber != 9)
        {
            currentLevelLoaded = 2;
            OnLevelWasLoaded(SceneManager.GetActiveScene().buildIndex);
        }

        tournamentTime = new TournamentTime();
    }

    /// <summary>
    /// Must run before racers report progress, before SetAmountOfLaps and before the race scene's
    /// Start, since all of them read these sizes. Example: AIs = 3 gives 4 racers, with LapNumber,
    /// CheckpointNumber, DistanceToCheckpoint, vehicleTransforms and CarNames of length 4, and 3
    /// entries for deltaCheckpointWithPlayer.
    /// </summary>
    public void SetAmountOfAIs(int AIs)
    {
        AmountOfAIs = AIs;
        AmountOfPlayers = AmountOfAIs + 1;
        LapNumber = new int[AmountOfPlayers];
        CheckpointNumber = new int[AmountOfPlayers];
        DistanceToCheckpoint = new float[AmountOfPlayers];

        vehicleTransforms = new Transform[AmountOfPlayers];
        currentOrder = new List<LapClass>(AmountOfPlayers);
        CarNames = new string[AmountOfPlayers];
        // This uses one entry per AI, not per racer, because the human is the reference point.
        deltaCheckpointWithPlayer = new int[AmountOfAIs];

        for (int i = 0; i < AmountOfPlayers; i++)//fills up each ai's num
        {
            currentOrder.Add(new LapClass(i));
        }

        //arcade
        if (CurrentGameMode == EGameMode.Arena)
        {
            // In Arena the per-racer arrays are rebuilt at the full racer count and filled with
            // random AI picks. The human's car must already be set through SetCar, and
            // SetCharacter for the human must come after this because the arrays are replaced.
            Cars = new ECarTypes[AmountOfPlayers];
            RandomizeCarsForArena();

            Characters = new ECharacters[AmountOfPlayers];
            RandomizeCharactersForArena();

            characterIcons = new Sprite[AmountOfPlayers];
            characterColors = new Color[AmountOfPlayers];

            charModifiers = new CharMods[AmountOfPlayers];
            carModifiers = new CarMods[AmountOfPlayers];



            for (int i = 0; i < characterIcons.Length; i++)
            {
                characterIcons[i] = allCharacterIcons[0];
                carModifiers[i].maxSpeedMod = 1;
                carModifiers[i].maxAccelerationMod = 1;
                carModifiers[i].turnRadiusMod = 1;
                carModifiers[i].tireFrictionMod = 1;
                carModifiers[i].carWeightMod = 1;
                
                charModifiers[i].maxSpeedMod = 1;
                charModifiers[i].maxAccelerationMod = 1;
                charModifiers[i].turnRadiusMod = 1;
                charModifiers[i].tireFrictionMod = 1;
                charModifiers[i].carWeightMod = 1;
            }
        }
    }

    /// <summary>
    /// Slot 0 copies the human's CurrentCarType. Every other slot gets a random car.
    /// </summary>
    void RandomizeCarsForArena()
    {
        System.Array values = System.Enum.GetValues(typeof(ECarTypes));
        Cars[0] = CurrentCarType;

        for (int i = 1; i < Cars.Length; i++)
        {
            // Unity's integer Random.Range excludes the upper bound, so 0 to 10 never yields
            // Default (11).
            Cars[i] = (ECarTypes)values.GetValue(UnityEngine.Random.Range(0, 11));
        }
    }

    /// <summary>
    /// Slots 1 and up get random characters from all nine values (Range(0, 9) gives 0 to 8). Slot 0
    /// is not written here.
    /// </summary>
    void RandomizeCharactersForArena()
    {
        System.Array values = System.Enum.GetValues(typeof(ECharacters));

        for (int i = 1; i < Characters.Length; i++)
        {
            Characters[i] = (ECharacters)values.GetValue(UnityEngine.Random.Range(0, 9));
        }
    }

    public int GetAmountOfAIs()
    {
        return AmountOfAIs;
    }

    public int GetAmountOfPlayers()
    {
        return AmountOfPlayers;
    }

    /// <summary>
    /// Collects the track's checkpoint objects in child order. CalculateDeltaCheckpointWithPlayer
    /// uses their count as the lap length. Arena returns before anything is built.
    /// </summary>
    public void GetCheckpoints()
    {
        if (CurrentGameMode == EGameMode.Arena)
            return;
        
        checkpoints = new List<GameObject>();

        // Throws if the scene has no object with this exact name.
        Transform container = GameObject.Find("Checkpoint Container A").transform;

        // k caches childCount once, so the list follows the container's child order from 0 up.
        for (int k = container.childCount, l = 0; l < k; l++)
        {
            if (CurrentGameMode == EGameMode.Arena)
                container.GetChild(l).GetChild(0).GetComponent<MeshRenderer>().enabled = false;
                
            checkpoints.Add(container.GetChild(l).gameObject);
        }
    }
    /// <summary>
    /// Reads GetAmountOfAIs, so call it after SetAmountOfAIs. Example: 3 AIs and 3 laps gives a 4
    /// by 3 table.
    /// </summary>
    public void SetAmountOfLaps(int laps)
    {
        AmountOfLaps = laps;

        // This allocates a new table, so any earlier lap times are dropped.
        lapTimes = new float[((GetAmountOfAIs() + 1)), AmountOfLaps];
    }

    public int GetAmountOfLaps()
    {
        return AmountOfLaps;
    }

    /// <summary>
    /// player is the racer number and must be below AmountOfPlayers as set by SetAmountOfAIs.
    /// </summary>
    public void SetLapNumber(int player, int lap, int checkpoint)
    {
        LapNumber[player] = lap;
        CheckpointNumber[player] = checkpoint;
    }

    public void SetDistanceToCheckpoint(int player, float dist)
    {
        DistanceToCheckpoint[player] = dist;
    }

    public List<LapClass> GetCurrentOrder()
    {
        return currentOrder;
    }

    public LapClass GetCurrentOrderSingle(int num)
    {
        return currentOrder[num];
    }


    public static T RegisterComponent<T>() where T : Component
    {
        return Instance.GetOrAddComponent<T>();
    }

    /// <summary>
    /// A snapshot of one racer's progress. numClass is the racer number, and the three Compare
    /// methods give the tie-break order CalculatePositions uses.
    /// </summary>
    public class LapClass
    {
        public int numClass;

        public int LapNumber;
        public int CheckpointNumber;
        public float DistanceToCheckpoint;
        public string carName = string.Empty;

        public LapClass(int num)
        {
            numClass = num;
        }

        /// <summary>
        /// Returns -1, 0 or 1 from this racer's point of view; a positive result means this racer
        /// has done more laps.
        /// </summary>
        public int CompareLaps(LapClass c)//a
        {
            if (this.LapNumber < c.LapNumber)
            {//a < c(-1)
                return -1;
            }
            else if (this.LapNumber == c.LapNumber)
            {//a == c(0)
                return 0;
            }
            else
            {//a > c(1)
                return 1;
            }
        }

        public int CompareCheckpoints(LapClass c)
        {
            if (this.CheckpointNumber < c.CheckpointNumber)
            {//a < c(-1)
                return -1;
            }
            else if (this.CheckpointNumber == c.CheckpointNumber)
            {//a == c(0)
                return 0;
            }
            else
            {//a > c(1)
                return 1;
            }
        }

        /// <summary>
        /// The sign is reversed compared with the other two methods: less distance to the next
        /// checkpoint means further ahead. Example: 4.0 against 7.5 returns 1, so this racer leads.
        /// </summary>
        public int CompareDistance(LapClass c)
        {
            if (this.DistanceToCheckpoint < c.DistanceToCheckpoint)
            {//a > c(1)
                return 1;
            }
            else if (this.DistanceToCheckpoint == c.DistanceToCheckpoint)
            {//a == c(0)
                return 0;
            }
            else
            {//a < c(-1)
                return -1;
            }
        }
    }

    /// <summary>
    /// Unity calls this once, and OnLevelWasLoaded calls it again on each race scene load to rebind
    /// the positions board. The board needs at least AmountOfAIs + 1 child Text objects, taken in
    /// child order.
    /// </summary>
    void Start()
    {
        // Scenes 0 and 1 have no positions board to find.
        if (currentLevelLoaded > 1)
        {
            print(GetAmountOfAIs());
            print(GetAmountOfPlayers());

            gameCanvas = GameObject.Find("Game Canvas - Positions/Positions");
            positionsTexts = new Text[GetAmountOfAIs() + 1];

            for (int i = 0; i < ((GetAmountOfAIs() + 1)); i++)
            {
                // Entry i of positionsTexts shows the car name of the racer in position i, which
                // AddValuesToList fills in.
                positionsTexts[i] = gameCanvas.transform.GetChild(i).gameObject.GetComponent<Text>();
            }
        }
    }

    /// <summary>
    /// Work happens only in race scenes (2 to 8) outside Arena, which has no laps or checkpoints.
    /// </summary>
    void Update()
    {

        if (currentLevelLoaded > 1 && currentLevelLoaded < 9)
        {
            if (CurrentGameMode != EGameMode.Arena)
            {


                // Ranking starts at GO, so the countdown never reorders the board.
                if (MatchStarted == true)
                {
                    CalculatePositions();
                }

                // The time-trial clock stops once raceFinished is set, while ranking goes on.
                if (CurrentGameMode == EGameMode.TimeTrial)
                {
                    if (raceFinished == false)
                    {
                        if (MatchStarted == true)
                        {
                            timeTrial.Update();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ranks racers in three passes. The passes stay separate: the ranking pass reads
    /// currentOrder[i] as racer i, so writing the sorted order earlier would mix indices. Example
    /// with two racers both on lap 2: racer 0 at checkpoint 3 and racer 1 at checkpoint 5 give
    /// racer 0 spot 1 and racer 1 spot 0.
    /// </summary>
    void CalculatePositions()
    {

        // First pass: make currentOrder[i] describe racer i again, undoing the previous frame's
        // sorting.
        for (int i = 0; i < AmountOfPlayers; i++)
        {
            currentOrder[i].CheckpointNumber = CheckpointNumber[i];
            currentOrder[i].LapNumber = LapNumber[i];
            currentOrder[i].DistanceToCheckpoint = DistanceToCheckpoint[i];
            currentOrder[i].numClass = i;
            currentOrder[i].carName = CarNames[i];
        }

        // Second pass: each racer's spot is the number of other racers ahead of it, so the leader
        // scores 0.
        for (int i = 0; i < AmountOfPlayers; i++)
        {
            int tmp = 0;

            for (int j = 0; j < AmountOfPlayers; j++)
            {
                if (i == j)
                    continue;

                // Laps decide first. Checkpoints break a lap tie, then distance breaks a
                // checkpoint tie.
                int res = (currentOrder[i].CompareLaps(currentOrder[j]));

                if (res == 0)
                {
                    res = (currentOrder[i].CompareCheckpoints(currentOrder[j]));
                }

                if (res == 0)
                {
                    res = currentOrder[i].CompareDistance(currentOrder[j]);
                }

                // A negative result means racer j is ahead of racer i.
                if (res < 0)
                {
                    tmp++;
                }
            }

            // This writes up to index 3, the size of currentSpot.
            currentSpot[i] = tmp;
        }

        // Third pass: move each racer into the slot for its spot and update the board text.
        for (int i = 0; i < AmountOfPlayers; i++)
        {
            AddValuesToList(currentSpot[i], i);
        }
    }

    /// <summary>
    /// Gives the checkpoint gap between the human (racer 0) and carNum. Example with 10 checkpoints
    /// on the same lap: human at 5 and AI at 3 returns 2, a human lead. When the laps differ, both
    /// branches add a full lap of checkpoints; human on lap 1 at 8 and AI on lap 2 at 1 gives 10 -
    /// 8 + 1 = 3.
    /// </summary>
    public int CalculateDeltaCheckpointWithPlayer(int carNum)
    {
        // Both lap-difference branches return a positive count, so the sign only shows who leads
        // when both racers are on the same lap.
        if (LapNumber[0] < LapNumber[carNum])
        {
            return checkpoints.Count - CheckpointNumber[0] + CheckpointNumber[carNum];
        }
        else if (LapNumber[0] > LapNumber[carNum])
        {
            // Example: human on lap 3 at checkpoint 2 and AI on lap 2 at checkpoint 9, with 10
            // checkpoints, gives 10 - 9 + 2 = 3.
            return checkpoints.Count - CheckpointNumber[carNum] + CheckpointNumber[0];
        }
        else
        {
            // carNum must be at least 1 here; the cached value is written only in this same-lap
            // branch.
            deltaCheckpointWithPlayer[carNum - 1] = CheckpointNumber[0] - CheckpointNumber[carNum];

            return CheckpointNumber[0] - CheckpointNumber[carNum];// >0 = Player in front by ammount | <0 = Player behind by ammount
        }
    }

    /// <summary>
    /// listNum is the race position and player is the racer number. The row and the board line for
    /// that position both get that racer's data.
    /// </summary>
    void AddValuesToList(int listNum, int player)
    {
        currentOrder[listNum].carName = CarNames[player];
        currentOrder[listNum].CheckpointNumber = CheckpointNumber[player];
        currentOrder[listNum].LapNumber = LapNumber[player];
        currentOrder[listNum].DistanceToCheckpoint = DistanceToCheckpoint[player];
        currentOrder[listNum].numClass = player;
        // Needs positionsTexts from Start, which is why ranking only runs in race scenes after the
        // board is bound.
        positionsTexts[listNum].text = CarNames[player];
    }

    /// <summary>
    /// level is the track number from 0. Races load build index level + 2 and arenas load level +
    /// 10. The target goes into GlobalManager.sceneToBeLoaded, then build index 9 is loaded.
    /// </summary>
    public void StartGame(int level)
    {
        // Example: level 0 maps to scene 2 in a race and scene 10 in Arena. The second one falls
        // in OnLevelWasLoaded's above-9 arena branch.
        if (CurrentGameMode == EGameMode.Arena)
        {
            Singleton<GlobalManager>.Instance.sceneToBeLoaded = level + 10;
        }
        else
            Singleton<GlobalManager>.Instance.sceneToBeLoaded = level + 2;

        // Must come before EnableTimeTrial, which builds the TimeTrial from CurrentTrack.
        SetTrack(level);

        Debug.Log(("level: " + (level + 3).ToString()));

        Debug.Log(("Starting Game! " + (level + 2).ToString()));

        // Set here and never cleared in this class, so it stays true for the rest of the session.
        gameStartedFromMenu = true;

        if (CurrentGameMode == EGameMode.TimeTrial)
        {
            EnableTimeTrial();
        }

        // In TimeTrial mode, timeTrial exists before this load, because OnLevelWasLoaded later
        // calls timeTrial.Initialize.
        SceneManager.LoadScene(9);
    }

    public void AsyncLoad(int level)
    {
        StartCoroutine(AsyncLoadCoRoutine(level));
    }

    /// <summary>
    /// Loads the scene but holds back activation. Unity's progress stops at 0.9 until activation is
    /// allowed; polling every 0.2 seconds checks for that, then lets the switch happen.
    /// </summary>
    IEnumerator AsyncLoadCoRoutine(int level)
    {
        AsyncOperation asyncOP = SceneManager.LoadSceneAsync(level);
        // Until this is set back to true, the new scene stays loaded but inactive.
        asyncOP.allowSceneActivation = false;
        while (asyncOP.progress < 0.9f)//when its 0.9, it has finished loading everything besdies scene switch
        {
            yield return new WaitForSeconds(0.2f);
        }
        asyncOP.allowSceneActivation = true;
    }

    void EnableTimeTrial()
    {
        timeTrial = new TimeTrial(CurrentTrack);
    }

        /// <summary>
        /// Unity calls this after each scene load; Awake also calls it directly for a race scene
        /// that started without the menu. It clears the per-race flags and then sets up by scene
        /// type: race, arena, or nothing.
        /// </summary>
        void OnLevelWasLoaded(int level)
    {
        // Cleared on every load, including menu scenes, so a previous race's state does not carry
        // over.
        PlayerIsResetting = false;
        MatchStarted = false;
        raceFinished = false;
        print(level);
        currentLevelLoaded = level;

        // The PlayTime event opened here uses the same name that EndGame closes.
        if (level > 1 && level < 9)//if level is a gameMode
        {
            FlurryHandler.Instance.service.BeginLogEvent(string.Format("Level {0} PlayTime", CurrentTrack.ToString()));
            FlurryHandler.Instance.service.LogEvent(string.Format("GameMode {0} Started", CurrentGameMode.ToString()));

            // Each tournament race starts the tournament clock and marks arcade progress for
            // reset. EndScene clears the reset mark when the human places in the first four.
            if (CurrentGameMode == EGameMode.Tournament)
            {
                tournamentTime.StartedTournament();
                Instance.arcadeMode.SetShouldReset (true);
            }

            Transform __Container;
            

            // Throws if the race scene has no StartPositionsA object; the children are taken in
            // order.
            __Container = GameObject.Find("StartPositionsA").transform;
            StartPositions = new Transform[__Container.childCount];
            for (int i = 0; i < __Container.childCount; i++)
            {
                StartPositions[i] = __Container.GetChild(i);
            }

            // The countdown coroutine waits a second before its first step, so Start below has
            // rebound the board before MatchStarted can turn on ranking.
            StartCoroutine(StartCountDown());
            // The track's positions board: one Text per racer.
            Start();

            // timeTrial must already exist from StartGame's EnableTimeTrial.
            if (CurrentGameMode == EGameMode.TimeTrial)
            {
                timeTrial.Initialize();
            }
        }
        else if (level > 9)//if level is demolition arena
        {
            // Arena scenes get the countdown and zeroed demolition counters, but no start
            // positions or board.
            StartCoroutine(StartCountDown());
            FlurryHandler.Instance.service.LogEvent(string.Format("GameMode {0} Started", CurrentGameMode.ToString()));
            DemolitionPoints = 0;
            DemolitionCoins = 0;
        }
    }

    void StartTimeTrial()
    {
        timeTrial.StartTimeTrial();
    }

    /// <summary>
    /// Takes about four seconds in all: each step waits one second, the sound plays at 3, and GO
    /// enables racing.
    /// </summary>
    IEnumerator StartCountDown()
    {
        // Skipping this first wait would move the sound and countdown value ahead by a second.
        yield return new WaitForSeconds(1);
        countDownValue = 3;
        Debug.Log("3");
        SoundManager.instance.PlayCountDownSound();
        yield return new WaitForSeconds(1);
        countDownValue = 2;
        Debug.Log("2");
        yield return new WaitForSeconds(1);
        countDownValue = 1;
        Debug.Log("1");
        yield return new WaitForSeconds(1);
        countDownValue = 0;
        Debug.Log("GO");

        if (CurrentGameMode == EGameMode.TimeTrial)
        {
            StartTimeTrial();
        }
        // Setting this turns on CalculatePositions in Update from the next frame.
        MatchStarted = true;
        GUIButtons.instance.ActivateBoost();
    }

    /// <summary>
    /// Called at race end. It starts the hand-over sequence, closes the PlayTime event and settles
    /// tournament progress from the order as it stands now.
    /// </summary>
    public void EndGame() {
        StartCoroutine(EndSequence());
        // The event name must match the BeginLogEvent string in OnLevelWasLoaded for the timing to
        // pair up.
        FlurryHandler.Instance.service.EndLogEvent(string.Format("Level {0} PlayTime", CurrentTrack.ToString()));
        if (CurrentGameMode == EGameMode.Tournament)
        {
            // Position 0 holding racer 0 means the human won.
            if (currentOrder[0].numClass == 0)
            {
                tournamentTime.ResetTournament();
            }
            else
            {
                FlurryHandler.Instance.service.LogEvent(string.Format("Tournament Failed Level {0}", CurrentTrack.ToString()));
            }

        }

    }

    /// <summary>
    /// Turns the human car into an AI car so it keeps driving, stops the time-trial clock and hides
    /// boost. After three seconds it shows the results.
    /// </summary>
    IEnumerator EndSequence()
    {
        // vehicleTransforms[0] must hold the human car through SetVehicleTransform; the child name
        // and the tag must match the scene.
        vehicleTransforms[0].transform.FindChild("car_collission").tag = "AICar";
        vehicleTransforms[0].GetComponent<CarStatsManager>().aiNum = 0;
        vehicleTransforms[0].GetComponent<CarStatsManager>().playerType = GameplayManager.EPlayerType.AI;
        vehicleTransforms[0].GetComponent<NavMeshAgent>().enabled = true;
        Destroy(vehicleTransforms[0].GetComponent<BRIDAVEX.VehicleStandardInput>());
        if (vehicleTransforms[0].GetComponent<AIStartScript>() == null)
            vehicleTransforms[0].gameObject.AddComponent<AIStartScript>();
        // Set after the control hand-over, which stops timeTrial.Update in Update.
        raceFinished = true;
        GameGUIManager.instance.boostPanel.SetActive(false);
        // Ranking goes on during this wait, so EndScene reads the order as it stands three seconds
        // later.
        yield return new WaitForSeconds(3);
        EndScene();
    }

    public void EndDemolition()
    {
        MatchStarted = false;
        GameGUIManager.instance.ShowEndgamePanels(0);
    }

    /// <summary>
    /// Finds the human's position to choose the results panel and the fanfare.
    /// </summary>
    void EndScene()
    {
        for (int i = 0; i < currentOrder.Count; i++)
        {
            // The first four positions show the panel for that position. If the human is not among
            // them, each later position calls ShowEndgamePanels(3).
            if (i < 4) {
                if (currentOrder[i].numClass == 0)//player
                {
                    Instance.arcadeMode.SetShouldReset (false);
                    GameGUIManager.instance.ShowEndgamePanels(i);
                    int pos = i + 1;
                    FlurryHandler.Instance.service.LogEvent(string.Format("Track {0} - Player Position {1}", CurrentTrack.ToString(), pos));
                    break;
                }
            }

            else {
                // Only reached when there are more than four racers.
                GameGUIManager.instance.ShowEndgamePanels(3);
            }
        }

        // Only races with a ranking play fanfares. Example in Tournament: first place plays the
        // win fanfare, fourth plays the lose fanfare, and second or third play none.
        if (CurrentGameMode != EGameMode.Arena && CurrentGameMode != EGameMode.TimeTrial)
        {
            if (currentOrder[0].numClass == 0)
            {
                SoundManager.instance.PlayWinFanfare();
            }
            else if (CurrentGameMode == EGameMode.VersusRace)
            {
                SoundManager.instance.PlayLoseFanfare();
            }

            // The guard keeps games with fewer than four racers from reading past the list.
            if (currentOrder.Count > 3)
            {
                if (currentOrder[3].numClass == 0)
                {
                    SoundManager.instance.PlayLoseFanfare();
                }
            }
        }
    }

    /// <summary>
    /// Maps 0 to 6 to the modes in declaration order. Any other number logs an error and leaves
    /// CurrentGameMode unchanged.
    /// </summary>
    public void SetGameMode(int num)
    {
        switch (num)
        {
            case 0:
                CurrentGameMode = EGameMode.VersusRace;
                break;
            case 1:
                CurrentGameMode = EGameMode.Tournament;

                break;
            case 2:
                CurrentGameMode = EGameMode.TimeTrial;
                break;
            case 3:
                CurrentGameMode = EGameMode.Elimination;
                break;
            case 4:
                CurrentGameMode = EGameMode.Practice;
                break;
            case 5:
                CurrentGameMode = EGameMode.Arena;
                break;

            case 6:
                CurrentGameMode = EGameMode.NormalRace;
                break;
            

            // The error text lists fewer modes than the switch handles; the cases above are the
            // real mapping.
            default:
                Debug.LogError("SetGameMode Error - Click this error to see the details \n" +
                    " SetGameMode on the button should only be between 0 and 3 \n" +
                    " 0: Versus \n" +
                    " 1: Random \n" +
                    " 2: Time Trial \n" +
                    " 3: Free Practice");
                break;
        }
    }

    /// <summary>
    /// Sets a racer's character, board colour and icon from one number, 0 to 8. The icon index
    /// matches the number. Player writes slot 0 and CurrentCharacter; AI writes slot aiNum. aiNum
    /// defaults to 0, so an AI call should pass its racer number.
    /// </summary>
    public void SetCharacter(int CharNum, EPlayerType playerType, int aiNum = 0)
    {
        ECharacters tmpCharacter = ECharacters.Gumball;
        // These defaults are kept for an out-of-range number: the first character, the first icon
        // and Color.blue.
        Sprite tmpSprite = allCharacterIcons[0];
        Color tmpColor = Color.blue;

        switch (CharNum)
        {
            case 0:
                tmpCharacter = ECharacters.Gumball;
                tmpColor = new Color(0.443f, 0.812f, 0.918f, 1);
                tmpSprite = allCharacterIcons[0];
                break;
            case 1:
                tmpCharacter = ECharacters.Darwin;
                tmpColor = new Color(0.953f, 0.435f, 0.129f, 1);
                tmpSprite = allCharacterIcons[1];
                break;
            case 2:
                tmpCharacter = ECharacters.Anais;
                tmpColor = new Color(0.976f, 0.753f, 0.796f, 1);
                tmpSprite = allCharacterIcons[2];
                break;
            case 3:
                tmpCharacter = ECharacters.Nicole;
                tmpColor = new Color(0.443f, 0.812f, 0.918f, 1);
                tmpSprite = allCharacterIcons[3];
                break;
            case 4:
                tmpCharacter = ECharacters.Richard;
                tmpColor = new Color(0.976f, 0.753f, 0.796f, 1);
                tmpSprite = allCharacterIcons[4];
                break;
            case 5:
                tmpCharacter = ECharacters.Penny;
                tmpColor = new Color(0.698f, 0.557f, 0.396f, 1);
                tmpSprite = allCharacterIcons[5];
                break;
            case 6:
                tmpCharacter = ECharacters.Tobias;
                tmpColor = new Color(0.945f, 0.678f, 0.455f, 1);
                tmpSprite = allCharacterIcons[6];
                break;
            case 7:
                tmpCharacter = ECharacters.BananaJoe;
                tmpColor = new Color(0.925f, 0.847f, 0.086f, 1);
                tmpSprite = allCharacterIcons[7];
                break;
            case 8:
                tmpCharacter = ECharacters.Rocky;
                tmpColor = new Color(0.878f, 0.306f, 0.149f, 1);
                tmpSprite = allCharacterIcons[8];
                break;

            default:
                Debug.LogError("SetCharacter Error - Click this error to see the details \n" +
                    " SetCharacter on the button should only be between 0 and 8 \n" +
                    " 0: Gumball \n" +
                    " 1: Darwin \n" +
                    " 2: Anais \n" +
                    " 3: Nicole \n" +
                    " 4: Richard \n" +
                    " 5: Penny \n" +
                    " 6: Tobias \n" +
                    " 7: BananaJoe \n" +
                    " 8: Rocky");
                Debug.LogError("Defaulting to Gumball");
                break;
        }

        // Arrays are indexed directly by aiNum, so AIs occupy slots 1 to AmountOfAIs.
        if (playerType == EPlayerType.Player)
        {
            Characters[0] = CurrentCharacter = tmpCharacter;
            characterIcons[0] = tmpSprite;
            characterColors[0] = tmpColor;
        }
        else
        {
            // aiNum must be below the array length: 4, or AmountOfPlayers in Arena.
            Characters[aiNum] = tmpCharacter;
            characterIcons[aiNum] = tmpSprite;
            characterColors[aiNum] = tmpColor;
        }
    }

    /// <summary>
    /// Maps 0 to 10 to the cars in declaration order. Player also updates CurrentCarType, which
    /// RandomizeCarsForArena copies into slot 0.
    /// </summary>
    public void SetCar(int CarNum, EPlayerType playerType, int aiNum = 0)
    {
        ECarTypes tmpCar = ECarTypes.FourGRC;

        switch (CarNum)
        {
            case 0:
                tmpCar = ECarTypes.FourGRC;
                break;
            case 1:
                tmpCar = ECarTypes.Buggy;
                break;
            case 2:
                tmpCar = ECarTypes.BuggyXXX;
                break;
            case 3:
                tmpCar = ECarTypes.GumballCar5;
                break;
            case 4:
                tmpCar = ECarTypes.GumballCar6;
                break;
            case 5:
                tmpCar = ECarTypes.Jeep;
                break;
            case 6:
                tmpCar = ECarTypes.Monster;
                break;
            case 7:
                tmpCar = ECarTypes.RaceCar;
                break;
            case 8:
                tmpCar = ECarTypes.SpeedBuggy;
                break;
            case 9:
                tmpCar = ECarTypes.YellowTruck;
                break;
            case 10:
                tmpCar = ECarTypes.MonsterTruck;
                break;

            // An out-of-range number logs errors and keeps FourGRC, the first car.
            default:
                Debug.LogError("SetCar Error - Click this error to see the details \n" +
                    " SetCar on the button should only be between 0 and 9 \n" +
                    " 0: Car00 \n" +
                    " 1: Car01 \n" +
                    " 2: Car02 \n" +
                    " 3: Car03 \n" +
                    " 4: Car04 \n" +
                    " 5: Car05 \n" +
                    " 6: Car06 \n" +
                    " 7: Car07 \n" +
                    " 8: Car08 \n" +
                    " 9: Car09");
                Debug.LogError("Defaulting to Car00");
                break;
        }

        // The human's CurrentCarType must be set before SetAmountOfAIs in Arena, where it seeds
        // slot 0.
        if (playerType == EPlayerType.Player)
        {
            CurrentCarType = tmpCar;
            Cars[0] = tmpCar;
        }
        else
        {
            Cars[aiNum] = tmpCar;
        }
    }

    /// <summary>
    /// Copies each stat field into racer slot num, replacing the 1 set earlier. num must be below
    /// the modifier array length; SetCharModifiers below does the same for character stats.
    /// </summary>
    public void SetCarModifiers(int num, CarModifiers modifiers)
    {
        carModifiers[num].maxSpeedMod = modifiers.maxSpeedMod;
        carModifiers[num].maxAccelerationMod = modifiers.maxAccelerationMod;
        carModifiers[num].turnRadiusMod = modifiers.turnRadiusMod;
        carModifiers[num].tireFrictionMod = modifiers.tireFrictionMod;
        carModifiers[num].carWeightMod = modifiers.carWeightMod;
    }

    public void SetCharModifiers(int num, CharModifiers modifiers)
    {
        charModifiers[num].maxSpeedMod = modifiers.maxSpeedMod;
        charModifiers[num].maxAccelerationMod = modifiers.maxAccelerationMod;
        charModifiers[num].turnRadiusMod = modifiers.turnRadiusMod;
        charModifiers[num].tireFrictionMod = modifiers.tireFrictionMod;
        charModifiers[num].carWeightMod = modifiers.carWeightMod;
    }

    /// <summary>
    /// Maps 0 to 6 to the first seven track values. StartGame uses the same number for the scene
    /// offset.
    /// </summary>
    public void SetTrack(int num)
    {
        switch (num)
        {
            case 0:
                CurrentTrack = ETracks.BackyardA;
                break;
            case 1:
                CurrentTrack = ETracks.GumballsRoomA;
                break;
            case 2:
                CurrentTrack = ETracks.CaffeteriaA;
                break;
            case 3:
                CurrentTrack = ETracks.SchoolHallA;
                break;
            case 4:
                CurrentTrack = ETracks.PlayGroundA;
                break;
            case 5:
                CurrentTrack = ETracks.HauntedHouseA;
                break;
            case 6:
                CurrentTrack = ETracks.SpaceRoadA;
                break;

            // An out-of-range number logs an error and leaves CurrentTrack unchanged.
            default:
                Debug.LogError("SetCar Error - Click this error to see the details \n" +
                    " SetTrack on the button should only be between 0 and 9");
                break;
        }
    }

    /// <summary>
    /// Slot 0 must be the human car, because EndSequence hands that one over to AI.
    /// </summary>
    public void SetVehicleTransform(int num, Transform vehicleTransform)
    {
        vehicleTransforms[num] = vehicleTransform;
    }

    /// <summary>
    /// Sets up a four-racer tournament in the required order: mode first, then the arrays for 3
    /// AIs, then the saved progress, then the human's car and character from that progress.
    /// </summary>
    public void LoadTournamentMode()
    {
        SetGameMode((int)EGameMode.Tournament);
        SetAmountOfAIs(3);



        // The saved progress must be loaded before GetCar and GetCharacter are read.
        arcadeMode.LoadProgress();
        SetCar(arcadeMode.GetCar(), EPlayerType.Player, 0);
        SetCharacter(arcadeMode.GetCharacter(), EPlayerType.Player, 0);
    }

    /// <summary>
    /// Writes both stores: CarNames is copied back on every ranking, and the currentOrder entry
    /// matches this racer only until the first CalculatePositions sorts the list.
    /// </summary>
    public void SetCarName(int player, string cName)
    {
        CarNames[player] = cName;
        currentOrder[player].carName = cName;
    }

    /// <summary>
    /// OnLevelWasLoaded zeroes the points and coins on each arena load.
    /// </summary>
    public int DemolitionPoints, DemolitionCoins;
    public int DemolitionPointsGold = 10;
    public int DemolitionPointsSilver = 5;
    public int DemolitionPointsBronze = 2;

    /// <summary>
    /// Only SetPlayerResetting changes this from outside, and every scene load clears it.
    /// </summary>
    public bool PlayerIsResetting { get; private set; }

    public void SetPlayerResetting(bool resetting)
    {
        PlayerIsResetting = resetting;
    }
}
