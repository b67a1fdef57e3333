using UnityEngine;

/// <summary>
/// One checkpoint of the track (a child of "Checkpoint Container A"). Its trigger always counts for
/// every car; only its visuals are shown, and only while it is the one the player must take next.
/// </summary>
public class Checkpoint : MonoBehaviour
{
    /// <summary>
    /// How far above the checkpoint a car is put back, so it does not start inside the ground.
    /// </summary>
    public float respawnHeight = 0.5f;

    private Renderer[] renderers;

    void Awake()
    {
        renderers = GetComponentsInChildren<Renderer>();
        EnableCheckpoints(false);
    }

    public void EnableCheckpoints(bool enable)
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].enabled = enable;
        }
    }

    /// <summary>
    /// The world position where a car is reset to at this checkpoint.
    /// </summary>
    public Vector3 RequestRespawn()
    {
        return transform.position + Vector3.up * respawnHeight;
    }
}
