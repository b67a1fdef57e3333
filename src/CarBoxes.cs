using UnityEngine;
using UnityEngine.UI;

public class CarBoxes : MonoBehaviour
{
    public Text carName;
    public int carNum;

    private string name;

    /// <summary>
    /// Maps internal car names to display names. Any unlisted name is shown unchanged, and carNum
    /// must index into carNames.
    /// </summary>
    void Start()
    {
        name = Singleton<GameplayManager>.Instance.carNames[carNum];

        switch (name)
        {
            case "PrincessParty":
                name = "Princess Party";
                break;
            case "GasBlaster":
                name = "Gas Blaster";
                break;
            case "BurgerBoy":
                name = "Burger Boy";
                break;
            case "TheDart":
                name = "The Dart";
                break;
            case "SurfsUp":
                name = "Surfs Up!";
                break;
            case "MonstahWheels":
                name = "Monstah Wheels";
                break;
        }
        carName.text = name;
    }
}
