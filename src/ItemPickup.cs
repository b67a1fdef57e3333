//  Handles all the details whenever a car touches a powerup or coin.

using UnityEngine;
using System.Collections;

/// <summary>
/// A coin or boost pickup. In Arena mode a touched pickup is handed back to the demolition manager
/// for respawn.
/// </summary>
public class ItemPickup : MonoBehaviour {
    // Different types of objects that can be picked up
    public enum EDemolitionObject
    {
        Coin = 0,
        Boost25,
        Boost50,
        Boost100,
    }

    public EDemolitionObject ObjectType { get; private set; }
    public int ID { get; private set; }

    private CarDemolitionManager demolitionManager;                 // The demolition manager

    new private Collider collider;

    new private MeshRenderer renderer;

    public Vector3 Position;                // position of the item, where it is picked up.

    public bool IsAlive;                    // Whether the pickup is alive or not.
    
    /// <summary>
    /// Set default variables
    /// </summary>
    void Awake()
    {
        collider = GetComponent<Collider>();
        renderer = GetComponent<MeshRenderer>();

        IsAlive = true;
        // Objects tagged "Boost" default to Boost100 and everything else to Coin, until
        // SetDemolitionObject overrides the type.
        if (CompareTag("Boost"))
            ObjectType = EDemolitionObject.Boost100;
        else
            ObjectType = EDemolitionObject.Coin;
    }

    /// <summary>
    /// Sets up the Demolition object.
    /// </summary>
    /// <param name="demoManager">Demo manager</param>
    /// <param name="itemID">Item ID</param>
    /// <param name="demoType">Demo type.</param>
    /// <param name="pos">position</param>
    public void SetDemolitionObject(CarDemolitionManager demoManager, int itemID, EDemolitionObject demoType, Vector3 pos)
    {
        // demolitionManager is assigned only here, and RespawnObject depends on it.
        ID = itemID;
        demolitionManager = demoManager;
        this.ObjectType = demoType;
        this.Position = pos;
        transform.position = this.Position;

        IsAlive = true;
    }

    /// <summary>
    /// Set the powerup at a position and enable it
    /// </summary>
    /// <param name="pos">position</param>
    public void SetPosition(Vector3 pos)
    {
        this.Position = pos;
        transform.position = this.Position;
        IsAlive = true;
    }

    void OnTriggerEnter(Collider col)
    {
        // The touching collider must sit under a parent object, because the parent's tag decides
        // who picked the item up.
        if (col.transform.parent.CompareTag("Player") || col.transform.parent.CompareTag("AICar"))
        {
            // Arena only: the manager gets this ID after 1 s, and this pickup re-enables itself
            // after 15 s.
            if (Singleton<GameplayManager>.Instance.CurrentGameMode == GameplayManager.EGameMode.Arena)
            {
                StartCoroutine(RespawnObject(1.0f));
                StartCoroutine(EnableAfterTime(15f));
            }

            // Only the player's pickups make a sound. AI pickups are silent.
            if (col.transform.parent.CompareTag("Player"))
            {
                // Coin pickup
                if (ObjectType == EDemolitionObject.Coin)
                    SoundManager.instance.PlayCoinPickupSound();
                else
                    SoundManager.instance.PlayBoostPickupSound();
            }
        }
    }

    /// <summary>
    /// Called whenever the objects are destoyed by a player or AI, asks the demolition manager to respawn this object
    /// </summary>
    /// <param name="time">Wait x seconds</param>
    /// <returns>allows routine to wait for spesified time</returns>
    public IEnumerator RespawnObject(float time)
    {
        yield return new WaitForSeconds(time);
        demolitionManager.RespawnObject(ID);
    }

    /// <summary>
    /// Disables the pickup
    /// </summary>
    public void SetInactivePickup()
    {
        // Turning off the collider and renderer hides the pickup and stops further triggers. It
        // comes back after 5 s.
        IsAlive = false;
        collider.enabled = false;
        renderer.enabled = false;
        StartCoroutine(EnableAfterTime(5));
    }

    /// <summary>
    /// Enables the pickup after X amount of seconds
    /// </summary>
    /// <param name="time">seconds to wait</param>
    /// <returns>Allows the routine to wait for X seconds</returns>
    IEnumerator EnableAfterTime(float time)
    {
        // The 5 s and 15 s timers can run at once, and whichever ends first re-enables the pickup.
        yield return new WaitForSeconds(time);
        collider.enabled = true;
        renderer.enabled = true;
        IsAlive = true;
    }
}
