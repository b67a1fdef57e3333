/*
 * Sets up the race scene on load. Awake picks an AI count for the current game mode, and in Arena
 * it also hides the pickups, finds or creates the CarDemolitionManager and hides the static
 * clutter. It then calls LoadStuff, which instantiates the player car and any AI cars from
 * Resources under "cars/". Cars go on the children of StartPositionsA, or to random demolition
 * spawns in Arena. AI cars are tagged and configured, each car's handling is scaled through
 * GiveCarModifiers, and the player camera is created last. The debug path takes car types from
 * this component's serialized fields, and the normal path takes them from GameplayManager.Cars.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelCheck : MonoBehaviour
{
    /// <summary>
    /// When true, LoadStuff spawns cars from the serialized PlayerCar and AICar fields instead of
    /// GameplayManager.Cars; Awake clears it whenever the game was started from the menu.
    /// </summary>
    public bool debug = false;
    /// <summary>
    /// Read only on the debug path: when false, the player car is still created but deactivated,
    /// and the AI cars start from slot 0 of the start positions.
    /// </summary>
    public bool spawnPlayer = false;
    [SerializeField]
    private GameObject PlayerCarToSpawn;
    /// <summary>
    /// Gates all AI spawning on both paths; with it false only the player car is created, even if
    /// the mode set a non-zero AI count.
    /// </summary>
    [SerializeField]
    private bool SpawnAI = false;
    [SerializeField]
    private GameplayManager.ECarTypes PlayerCar = GameplayManager.ECarTypes.Buggy;
    /// <summary>
    /// Debug-path AI car types, one car per element; the normal path replaces this array with one
    /// the length of GameplayManager.Cars.
    /// </summary>
    [SerializeField]
    private GameplayManager.ECarTypes[] AICar = new GameplayManager.ECarTypes[3];
    [SerializeField]
    private GameplayManager.ETracks CurrentTrack;

    /// <summary>
    /// Number of AIs spawned in Demolitions mode
    /// </summary>
    public int AmountOfAIsInDemolition = 15;

    /// <summary>
    /// Assigned only in the Arena branch of Awake; RandomizeDemolitionSpawn dereferences it, and
    /// every call to that method sits behind an Arena mode check.
    /// </summary>
    private CarDemolitionManager demoManager;
   
    /// <summary>
    /// Every car LoadStuff creates, player first and then AIs in spawn order; the deactivated debug
    /// player car is included too.
    /// </summary>
    public List<GameObject> cars;

    #region Elements for the Demolition mode

    /// <summary>
    /// Parent holder of all the Demolition coins
    /// </summary>
    [SerializeField]
    private Transform CoinHolder;
    /// <summary>
    /// Parent holder of all the Demolition boost pickups
    /// </summary>
    [SerializeField]
    private Transform BoostHolder;
    #endregion

    /// <summary>
    /// Initializes variables and setting the game up to handle all the different game modes
    /// </summary>
    void Awake() {

        cars = new List<GameObject>();
        // Keeps the game updating when the application window loses focus.
        Application.runInBackground = true;

        // Runs before LoadStuff so that the AI count and, in Arena, demoManager are set before any
        // car is spawned. Practice and TimeTrial pass 0, VersusRace passes 1, Elimination,
        // Tournament and NormalRace pass 3, and Arena passes AmountOfAIsInDemolition (15 by
        // default).
        switch (Singleton<GameplayManager>.Instance.CurrentGameMode)
        {
            case GameplayManager.EGameMode.Elimination:
                Singleton<GameplayManager>.Instance.SetAmountOfAIs(3);
                break;
            case GameplayManager.EGameMode.Practice:
                Singleton<GameplayManager>.Instance.SetAmountOfAIs(0);
                break;
            case GameplayManager.EGameMode.TimeTrial:
                Singleton<GameplayManager>.Instance.SetAmountOfAIs(0);
                break;
            case GameplayManager.EGameMode.Tournament:
                Singleton<GameplayManager>.Instance.SetAmountOfAIs(3);
                break;
            case GameplayManager.EGameMode.VersusRace:
                Singleton<GameplayManager>.Instance.SetAmountOfAIs(1);
                break;
            case GameplayManager.EGameMode.NormalRace:
                Singleton<GameplayManager>.Instance.SetAmountOfAIs(3);
                break;
            case GameplayManager.EGameMode.Arena:
                {
                    // Amount of AIs for the arena mode
                    Singleton<GameplayManager>.Instance.SetAmountOfAIs(AmountOfAIsInDemolition);

                    // Turn off all coin and boost objects initially when loading the arena track
                    if (BoostHolder != null)
                    {
                        // This only deactivates the children; they stay inactive until other code
                        // reactivates them, and nothing in this class does.
                        for (int i = 0; i < BoostHolder.childCount; i++)
                        {
                            BoostHolder.GetChild(i).gameObject.SetActive(false);
                        }
                    }

                    if (CoinHolder != null)
                    {
                        for (int i = 0; i < CoinHolder.childCount; i++)
                        {
                            CoinHolder.GetChild(i).gameObject.SetActive(false);
                        }
                    }

                    // Find the demo manager, if it is not found, instantiate it
                    GameObject demoManagerObj = GameObject.Find("DemolitionManager");
                    // A manager already in the scene is reused; otherwise the DemolitionManager
                    // prefab is loaded from Resources and instantiated, so demoManager is set
                    // either way.
                    if (demoManagerObj == null)
                    {
                        demoManager = ((GameObject)Instantiate(Resources.Load("DemolitionManager"))).GetComponent<CarDemolitionManager>();
                    }
                    else
                    {
                        demoManager = demoManagerObj.GetComponent<CarDemolitionManager>();
                    }

                    // Turn off the static clutter when in Arena mode
                    GameObject staticClutter = GameObject.FindGameObjectWithTag("Static Clutter");
                    // FindGameObjectWithTag returns null when no object carries the tag, so tracks
                    // without clutter skip this step.
                    if (staticClutter != null)
                    {
                        staticClutter.SetActive(false);
                    }
                    break;
                }
            default:
                break;
        }

        // Debug spawning is off when the game was started from the menu
        if (Singleton<GameplayManager>.Instance.gameStartedFromMenu)
        {
            // Forces the normal path, so games started from the menu always spawn from
            // GameplayManager.Cars whatever the inspector says.
            debug = false;
        }
        LoadStuff();

    }

    /// <summary>
    /// Load cars and set up values if stats manager finds value.
    /// Setting AIs to complete race as well.
    /// </summary>
    void LoadStuff()
    {
        // Get all start poisitions
        Transform startPositions = GameObject.Find("StartPositionsA").transform;
        
        Singleton<GameplayManager>.Instance.GetCheckpoints();

        // Create a list of these positions
        Transform[] listPositions = new Transform[4];

        // Copies the start slots in child order into a four-slot array. Slot 0 belongs to the
        // player, and wherever the player keeps slot 0, slot i+1 belongs to AI i.
        for (int i = 0; i < startPositions.childCount; i++)
        {
            listPositions[i] = startPositions.GetChild(i);
        }

        GameObject car = null;

        if (debug)
        {
            // ECarTypes.Default falls back to the cars/4GRC prefab; any other value is loaded by
            // its enum name, so Buggy loads cars/Buggy.
            if (PlayerCar != GameplayManager.ECarTypes.Default)
            {
                car = (GameObject)Instantiate(Resources.Load("cars/" + PlayerCar));
            }
            else
            {
                car = (GameObject)Instantiate(Resources.Load("cars/4GRC"));
            }
            cars.Add(car);
            car.name = "PlayerCar";
            // Registers the player as vehicle 0, the same index GiveCarModifiers uses for the
            // player's modifier entries.
            Singleton<GameplayManager>.Instance.SetVehicleTransform(0, car.transform);

            Transform startPos = listPositions[0];

            car.transform.position = startPos.position;
            car.transform.rotation = startPos.rotation;
            GiveCarModifiers(car, 0);

            if (Singleton<GameplayManager>.Instance.CurrentGameMode == GameplayManager.EGameMode.Arena)
            {
                car.AddComponent<CarDemolition>();
                // Runs after the start-slot placement, so in Arena the random spawn replaces slot
                // 0's position.
                RandomizeDemolitionSpawn(car.transform);
            }
            // Set the cars to player cars
            if (car.GetComponent<CarStatsManager>())
            {
                car.GetComponent<CarStatsManager>().playerType = GameplayManager.EPlayerType.Player;
            }
            if (!spawnPlayer)
            {
                // The car is deactivated rather than skipped, so it stays in cars and remains
                // registered as vehicle 0.
                car.SetActive(false);
            }
            if (SpawnAI)
            {
                if (spawnPlayer)
                {
                    // With the player in slot 0, AI i takes slot i+1, so only AICar.Length-1
                    // entries are used. With the default length of 3, AICar[0] and AICar[1] spawn
                    // in slots 1 and 2 and AICar[2] is ignored.
                    for (int i = 0; i < AICar.Length - 1; i++)
                    {
                        GameObject carAI;

                        if (AICar[i] != GameplayManager.ECarTypes.Default)
                        {
                            carAI = (GameObject)Instantiate(Resources.Load("cars/" + AICar[i].ToString()), listPositions[i + 1].position, listPositions[i + 1].rotation);
                        }
                        else
                        {
                            carAI = (GameObject)Instantiate(Resources.Load("cars/4GRC"), listPositions[i + 1].position, listPositions[i + 1].rotation);
                        }
                        carAI.name = string.Format("AI Car - {0}", AICar[i].ToString());
                        // The AICar tag goes on both the root and the car_collission child;
                        // ItemPickup compares the tag of a trigger collider's parent against
                        // "AICar".
                        carAI.tag = "AICar";
                        carAI.transform.FindChild("car_collission").tag = "AICar";

                        // Removes the standard input component so the AI car takes no player
                        // input; Unity performs the Destroy at the end of the frame.
                        Destroy(carAI.GetComponent<BRIDAVEX.VehicleStandardInput>());

                        carAI.AddComponent<AIStartScript>();
                        if (carAI.GetComponent<VehicleClass>())
                        {
                            // AI numbers start at 1, leaving 0 for the player.
                            carAI.GetComponent<VehicleClass>().aiNum = i + 1;
                        }
                        // Set the cars to AI based cars
                        if (carAI.GetComponent<CarStatsManager>())
                        {
                            carAI.GetComponent<CarStatsManager>().aiNum = i + 1;
                            carAI.GetComponent<CarStatsManager>().playerType = GameplayManager.EPlayerType.AI;
                        }

                        if (Singleton<GameplayManager>.Instance.CurrentGameMode == GameplayManager.EGameMode.Arena)
                        {
                            carAI.AddComponent<CarDemolition>();
                            RandomizeDemolitionSpawn(carAI.transform);
                        }
                        // Index i+1 selects this AI's entries in carModifiers and charModifiers.
                        GiveCarModifiers(carAI, i + 1);
                        cars.Add(carAI);
                    }
                }
                else
                {
                    // Without an active player, AI i takes slot i, including slot 0 where the
                    // inactive player car sits, so all AICar.Length entries are spawned; the AI
                    // numbers and the modifier index still start at 1.
                    for (int i = 0; i < AICar.Length; i++)
                    {
                        GameObject carAI;

                        if (AICar[i] != GameplayManager.ECarTypes.Default)
                        {
                            carAI = (GameObject)Instantiate(Resources.Load("cars/" + AICar[i].ToString()), listPositions[i].position, listPositions[i].rotation);
                        }
                        else
                        {
                            carAI = (GameObject)Instantiate(Resources.Load("cars/4GRC"), listPositions[i].position, listPositions[i].rotation);
                        }
                        carAI.name = string.Format("AI Car - {0}", AICar[i].ToString());
                        carAI.tag = "AICar";
                        carAI.transform.FindChild("car_collission").tag = "AICar";

                        Destroy(carAI.GetComponent<BRIDAVEX.VehicleStandardInput>());

                        carAI.AddComponent<AIStartScript>();
                        if (carAI.GetComponent<VehicleClass>())
                        {
                            carAI.GetComponent<VehicleClass>().aiNum = i + 1;
                        }
                        // Set the cars to AI based cars
                        if (carAI.GetComponent<CarStatsManager>())
                        {
                            carAI.GetComponent<CarStatsManager>().aiNum = i + 1;
                            carAI.GetComponent<CarStatsManager>().playerType = GameplayManager.EPlayerType.AI;
                        }
                        if (Singleton<GameplayManager>.Instance.CurrentGameMode == GameplayManager.EGameMode.Arena)
                        {
                            carAI.AddComponent<CarDemolition>();
                            RandomizeDemolitionSpawn(carAI.transform);
                        }
                        GiveCarModifiers(carAI, i + 1);
                        cars.Add(carAI);
                    }
                }

            }
        }
        else
        {
            // On the normal path, GameplayManager.Cars[0] is the player's car type and the entries
            // after it are the AI types.
            if (Singleton<GameplayManager>.Instance.Cars[0] != GameplayManager.ECarTypes.Default)
            {
                car = (GameObject)Instantiate(Resources.Load("cars/" + Singleton<GameplayManager>.Instance.Cars[0].ToString()));
            }
            else
            {
                car = (GameObject)Instantiate(Resources.Load("cars/4GRC"));
            }
            car.name = "PlayerCar";
            Singleton<GameplayManager>.Instance.SetVehicleTransform(0, car.transform);

            Transform startPos = listPositions[0];

            // The display name is looked up in carNames by the numeric value of the car's enum, so
            // carNames needs an entry at every ECarTypes value used.
            Singleton<GameplayManager>.Instance.SetCarName(0, Singleton<GameplayManager>.Instance.carNames[(int)Singleton<GameplayManager>.Instance.Cars[0]]);

            car.transform.position = startPos.position;
            car.transform.rotation = startPos.rotation;
            GiveCarModifiers(car, 0);
            cars.Add(car);

            if (Singleton<GameplayManager>.Instance.CurrentGameMode == GameplayManager.EGameMode.Arena)
            {
                car.AddComponent<CarDemolition>();
                RandomizeDemolitionSpawn(car.transform);
                // The intro camera holder is moved to 0.6 units below the randomized player spawn;
                // a spawn at (10, 2, 5) puts the holder at (10, 1.4, 5).
                Transform introCameraHolder = GameObject.FindGameObjectWithTag("StartCameraPosition").transform.FindChild("IntroCameraRaceHolder");
                if(introCameraHolder != null)
                {
                    // Factor to set the camera position on the arena track to suit the arena player car
                    Vector3 camPosFactor = new Vector3(0f, -0.6f, 0f);
                    introCameraHolder.transform.position = car.transform.position + camPosFactor;
                }
                GameObject finishPanel = GameObject.Find("mesh_finishpanel");
                if(finishPanel != null)
                {
                    finishPanel.SetActive(false);
                }
            }
            // Set the cars to player cars
            if (car.GetComponent<CarStatsManager>())
            {
                car.GetComponent<CarStatsManager>().playerType = GameplayManager.EPlayerType.Player;
            }
            if (SpawnAI)
            {
                // Set array size of AICar array
                AICar = new GameplayManager.ECarTypes[Singleton<GameplayManager>.Instance.Cars.Length];

                // Expects Cars to hold at least AmountOfAIs+1 entries. Index i+1 is shared by
                // Cars, SetCarName, SetVehicleTransform, aiNum and the modifier arrays; with 3
                // AIs, AI 0 uses Cars[1] and start slot 1.
                for (int i = 0; i < Singleton<GameplayManager>.Instance.AmountOfAIs; i++)
                {
                    // Set the array to contain the chosen cars
                    AICar[i] = Singleton<GameplayManager>.Instance.Cars[i + 1];

                    // Set the names of the chosen AI cars
                    Singleton<GameplayManager>.Instance.SetCarName(i + 1, Singleton<GameplayManager>.Instance.carNames[(int)AICar[i]]);
                    
                    GameObject carAI;
                    // Arena can have more AIs (15 by default) than the four start slots, and its
                    // cars are moved by RandomizeDemolitionSpawn below, so no slot is read; other
                    // modes place AI i on slot i+1.
                    if (Singleton<GameplayManager>.Instance.CurrentGameMode == GameplayManager.EGameMode.Arena)
                    {
                        if (AICar[i] != GameplayManager.ECarTypes.Default)
                        {
                            carAI = (GameObject)Instantiate(Resources.Load("cars/" + AICar[i]));
                        }
                        else
                        {
                            carAI = (GameObject)Instantiate(Resources.Load("cars/4GRC"));
                        }
                    }
                    else
                    {
                        if (AICar[i] != GameplayManager.ECarTypes.Default)
                        {
                            carAI = (GameObject)Instantiate(Resources.Load("cars/" + AICar[i]), listPositions[i + 1].position, listPositions[i + 1].rotation);
                        }
                        else
                        {
                            carAI = (GameObject)Instantiate(Resources.Load("cars/4GRC"), listPositions[i + 1].position, listPositions[i + 1].rotation);
                        }
                    }                    
                    carAI.name = string.Format("AI Car - {0}", AICar[i].ToString());
                    carAI.tag = "AICar";
                    carAI.transform.FindChild("car_collission").tag = "AICar";

                    Destroy(carAI.GetComponent<BRIDAVEX.VehicleStandardInput>());

                    carAI.AddComponent<AIStartScript>();

                    if (carAI.GetComponent<VehicleClass>())
                    {
                        carAI.GetComponent<VehicleClass>().aiNum = i + 1;
                    }

                    // Registers AI i as vehicle i+1, after the player at 0.
                    Singleton<GameplayManager>.Instance.SetVehicleTransform(i + 1, carAI.transform);

                    // Set the cars to AI based cars
                    if (carAI.GetComponent<CarStatsManager>())
                    {
                        carAI.GetComponent<CarStatsManager>().aiNum = i + 1;
                        carAI.GetComponent<CarStatsManager>().playerType = GameplayManager.EPlayerType.AI;
                    }

                    if (Singleton<GameplayManager>.Instance.CurrentGameMode == GameplayManager.EGameMode.Arena)
                    {
                        carAI.AddComponent<CarDemolition>();
                        RandomizeDemolitionSpawn(carAI.transform);
                    }

                    GiveCarModifiers(carAI, i + 1);

                    cars.Add(carAI);
                }
            }
        }
        // Created once per load, after every car, on both paths.
        GameObject cam = (GameObject)Instantiate(Resources.Load("PlayerCamera"));
        cam.name = "PlayerCamera";
    }

    /// <summary>
    /// Modifies the cars performance based on the car and character modifiers
    /// </summary>
    /// <param name="car">The car to be modified</param>
    /// <param name="carNum">The index of the car in array of cars</param>
    private void GiveCarModifiers(GameObject car, int carNum)
    {
        // Each stat is multiplied by the car modifier and then by the character modifier at the
        // same index, so the factors compound. A maxSpeedForward of 100 with a car factor of 1.1
        // and a character factor of 0.9 becomes 99. A second call on the same car would apply both
        // factors again; LoadStuff calls this once per car.
        BRIDAVEX.VehicleController vehicle = car.GetComponent<BRIDAVEX.VehicleController>();
        // Change settings of the car
        vehicle.maxSpeedForward *= Singleton<GameplayManager>.Instance.carModifiers[carNum].maxSpeedMod;
        vehicle.forceCurveShape *= Singleton<GameplayManager>.Instance.carModifiers[carNum].maxAccelerationMod;
        vehicle.maxSteerAngle *= Singleton<GameplayManager>.Instance.carModifiers[carNum].turnRadiusMod;
        vehicle.tireFriction *= Singleton<GameplayManager>.Instance.carModifiers[carNum].tireFrictionMod;
        car.GetComponent<Rigidbody>().mass *= Singleton<GameplayManager>.Instance.carModifiers[carNum].carWeightMod;

        vehicle.maxSpeedForward *= Singleton<GameplayManager>.Instance.charModifiers[carNum].maxSpeedMod;
        vehicle.forceCurveShape *= Singleton<GameplayManager>.Instance.charModifiers[carNum].maxAccelerationMod;
        vehicle.maxSteerAngle *= Singleton<GameplayManager>.Instance.charModifiers[carNum].turnRadiusMod;
        vehicle.tireFriction *= Singleton<GameplayManager>.Instance.charModifiers[carNum].tireFrictionMod;
        car.GetComponent<Rigidbody>().mass *= Singleton<GameplayManager>.Instance.charModifiers[carNum].carWeightMod;
    }

    /// <summary>
    /// Randomizes spawnpoint for Demolition mode
    /// </summary>
    /// <param name="car"></param>
    private void RandomizeDemolitionSpawn(Transform car)
    {
        // Only the position changes; rotation stays as the car was instantiated or as its start
        // slot set it.
        car.position = demoManager.RandomizeCarSpawn();
    }
}
