using UnityEngine;

/// <summary>
/// Plays the pickup and checkpoint effects of a race scene. Each effect has a small pool of
/// copies made from its prefab at start; the copies are reused in turn, so a new effect may cut
/// off the oldest one still playing.
/// </summary>
public class EffectPooler : MonoBehaviour
{
    public static EffectPooler instance;

    public GameObject coinEffectPrefab;
    public GameObject batteryEffectPrefab;
    public GameObject checkpointEffectPrefab;

    /// <summary>
    /// Copies made of each effect.
    /// </summary>
    public int poolSize = 4;

    private GameObject[] coinEffects;
    private GameObject[] batteryEffects;
    private GameObject[] checkpointEffects;

    private int nextCoinEffect;
    private int nextBatteryEffect;
    private int nextCheckpointEffect;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        coinEffects = CreatePool(coinEffectPrefab);
        batteryEffects = CreatePool(batteryEffectPrefab);
        checkpointEffects = CreatePool(checkpointEffectPrefab);
    }

    GameObject[] CreatePool(GameObject prefab)
    {
        GameObject[] pool = new GameObject[poolSize];

        for (int i = 0; i < poolSize; i++)
        {
            pool[i] = (GameObject)Instantiate(prefab);
            pool[i].transform.parent = transform;
        }

        return pool;
    }

    /// <summary>
    /// A coin was collected at position by a car heading in direction.
    /// </summary>
    public void PlaceCoinEffect(Vector3 position, Vector3 direction)
    {
        PlayNext(coinEffects, ref nextCoinEffect, position, Quaternion.LookRotation(direction));
    }

    /// <summary>
    /// A battery was collected at position by a car heading in direction.
    /// </summary>
    public void PlaceBatteryEffect(Vector3 position, Vector3 direction)
    {
        PlayNext(batteryEffects, ref nextBatteryEffect, position, Quaternion.LookRotation(direction));
    }

    /// <summary>
    /// The player passed this checkpoint: the effect takes its position and facing.
    /// </summary>
    public void PlaceCheckpointEffect(Transform checkpoint)
    {
        PlayNext(checkpointEffects, ref nextCheckpointEffect, checkpoint.position, checkpoint.rotation);
    }

    /// <summary>
    /// Plays the pool's next copy at position, then moves the turn on to the copy after it.
    /// </summary>
    void PlayNext(GameObject[] pool, ref int next, Vector3 position, Quaternion rotation)
    {
        GameObject effect = pool[next];
        next = (next + 1) % pool.Length;

        effect.transform.position = position;
        effect.transform.rotation = rotation;

        // Stop first so a copy that is still playing starts over.
        ParticleSystem[] particles = effect.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].Stop();
            particles[i].Play();
        }
    }
}
