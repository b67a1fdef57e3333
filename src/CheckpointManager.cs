using UnityEngine;

/// <summary>
/// Respawn slots used by DeathManager: a car that falls off takes the first free slot, is put at
/// its last checkpoint plus that slot's offset, and the slot is freed again 2 s later.
/// </summary>
public class CheckpointManager : MonoBehaviour
{
    public static CheckpointManager instance;

    /// <summary>
    /// Offset of each slot from the checkpoint position, so cars falling at once do not land on
    /// each other.
    /// </summary>
    public Vector3[] respawnPosition = new Vector3[]
    {
        new Vector3(0f, 0f, 0f),
        new Vector3(2f, 0f, 0f),
        new Vector3(-2f, 0f, 0f),
        new Vector3(4f, 0f, 0f)
    };

    public bool[] respawnPositionAvailable;

    void Awake()
    {
        instance = this;

        respawnPositionAvailable = new bool[respawnPosition.Length];
        for (int i = 0; i < respawnPositionAvailable.Length; i++)
        {
            respawnPositionAvailable[i] = true;
        }
    }
}
