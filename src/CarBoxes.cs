/*
 * Takes the GameplayManager car name at index carNum, turns it into a display label and puts it in
 * the carName Text once, at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarBoxes : MonoBehaviour
{
    public Text carName;
    public int carNum;

    private string displayName;

    void Start()
    {
        displayName = Singleton<GameplayManager>.Instance.carNames[carNum];

        // Known names get spaces or punctuation, e.g. "SurfsUp" becomes "Surfs Up!"; any other
        // name is shown unchanged.
        switch (displayName)
        {
            case "PrincessParty":
                displayName = "Princess Party";
                break;
            case "GasBlaster":
                displayName = "Gas Blaster";
                break;
            case "BurgerBoy":
                displayName = "Burger Boy";
                break;
            case "TheDart":
                displayName = "The Dart";
                break;
            case "SurfsUp":
                displayName = "Surfs Up!";
                break;
            case "MonstahWheels":
                displayName = "Monstah Wheels";
                break;
        }
        carName.text = displayName;
    }
}
