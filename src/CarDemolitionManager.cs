using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BRIDAVEX;

/// <summary>
/// Runs the arena (demolition mode): hands out spawn points, puts destroyed cars back into play,
/// and owns the arena's coin and boost pickups. It is the scene object "DemolitionManager", or the
/// Resources prefab of that name when the scene has none.
/// </summary>
public class CarDemolitionManager : MonoBehaviour
{
    /// <summary>
    /// Where cars start and come back after being destroyed.
    /// </summary>
    public Transform[] spawnPoints;

    /// <summary>
    /// The arena's coins and boosts. A pickup's ID is its index here.
    /// </summary>
    public ItemPickup[] pickups;

    /// <summary>
    /// Where a taken pickup may come back.
    /// </summary>
    public Transform[] pickupSpawnPoints;

    /// <summary>
    /// Share of its coins a destroyed car keeps.
    /// </summary>
    public float coinsKeptOnDestroy = 0.5f;

    /// <summary>
    /// How long a destroyed car is held before it comes back; the player's screen flash is at full
    /// white after about a third of a second.
    /// </summary>
    public float respawnDelay = 0.35f;

    /// <summary>
    /// Played where a car was destroyed.
    /// </summary>
    public ParticleSystem explosionEffect;

    private List<int> unusedSpawnPoints = new List<int>();

    void Start()
    {
        // LevelCheck switches every pickup off when the arena loads; they come alive here, each at
        // its own place.
        for (int i = 0; i < pickups.Length; i++)
        {
            pickups[i].gameObject.SetActive(true);
            pickups[i].SetDemolitionObject(this, i, pickups[i].ObjectType, pickups[i].transform.position);
        }
    }

    /// <summary>
    /// A random spawn point. Points are not handed out twice until every one has been used, so
    /// cars placed at the same time do not start inside each other.
    /// </summary>
    public Vector3 RandomizeCarSpawn()
    {
        if (unusedSpawnPoints.Count == 0)
        {
            for (int i = 0; i < spawnPoints.Length; i++)
            {
                unusedSpawnPoints.Add(i);
            }
        }

        int pick = Random.Range(0, unusedSpawnPoints.Count);
        int index = unusedSpawnPoints[pick];
        unusedSpawnPoints.RemoveAt(pick);

        return spawnPoints[index].position;
    }

    /// <summary>
    /// A car was rammed, or is stuck: it blows up at position, loses part of its coins and comes
    /// back at a spawn point. cameraController is the player's camera (null for other cars); its
    /// flash hides the jump.
    /// </summary>
    public void DestroyCar(GameObject car, Vector3 position, VehicleCameraController cameraController)
    {
        if (cameraController != null)
        {
            cameraController.StartFade();
        }

        explosionEffect.transform.position = position;
        explosionEffect.Stop();
        explosionEffect.Play();

        car.GetComponent<CarStatsManager>().DecreaseCoinAmount(coinsKeptOnDestroy);

        StartCoroutine(RespawnCar(car));
    }

    IEnumerator RespawnCar(GameObject car)
    {
        Rigidbody rb = car.GetComponent<Rigidbody>();
        rb.constraints = RigidbodyConstraints.FreezeAll;

        yield return new WaitForSeconds(respawnDelay);

        // Upright, keeping only the heading.
        car.transform.rotation = Quaternion.Euler(0f, car.transform.eulerAngles.y, 0f);
        car.transform.position = RandomizeCarSpawn();
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        rb.constraints = RigidbodyConstraints.None;
    }

    /// <summary>
    /// The pickup with this ID was taken: it moves to another spot. It shows again when its own
    /// timer runs out (ItemPickup).
    /// </summary>
    public void RespawnObject(int id)
    {
        ItemPickup pickup = pickups[id];

        int index = Random.Range(0, pickupSpawnPoints.Length);
        if (pickupSpawnPoints[index].position == pickup.Position)
        {
            index = (index + 1) % pickupSpawnPoints.Length;
        }

        pickup.SetPosition(pickupSpawnPoints[index].position);
    }
}
