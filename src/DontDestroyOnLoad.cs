/*
 * Keeps its GameObject alive across scene loads, starting from Awake.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{

    public DontDestroyOnLoad()
    {
    }

    private void Awake()
    {
        UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
    }
}
