using UnityEngine;

/// <summary>
/// Hands a car to the AI: LevelCheck adds it to every AI car and GameplayManager to the player's
/// car at the finish. CarAI drives the car and uses the NavMeshAgent to plan its paths.
/// </summary>
public class AIStartScript : MonoBehaviour
{
    void Awake()
    {
        // CarAI reads the agent in its Start and needs it enabled there to find the nav mesh; it
        // switches the agent off itself once the first path is planned.
        NavMeshAgent agent = GetComponent<NavMeshAgent>();
        if (agent == null)
            agent = gameObject.AddComponent<NavMeshAgent>();
        agent.enabled = true;

        CarAI carAI = GetComponent<CarAI>();
        if (carAI == null)
            carAI = gameObject.AddComponent<CarAI>();
        carAI.enabled = true;
    }
}
