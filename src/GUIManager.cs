using UnityEngine;

/// <summary>
/// Race HUD holder read by VehicleClass: it toggles the "wrong way" indicator.
/// </summary>
public class GUIManager : MonoBehaviour
{
    public static GUIManager instance;

    public GameObject wrongDirectionText;

    void Awake()
    {
        instance = this;
    }
}
