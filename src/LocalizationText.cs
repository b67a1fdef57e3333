/*
 * Fills the sibling Text once, in Start, with the manager's entry for the serialized TextType,
 * uppercasing it only for Acceleration and TopSpeed.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizationText : MonoBehaviour 
{
    [SerializeField]
    private LocalizationManager.DialogName TextType;
    private Text text;

    private void Awake()
    {
        text = GetComponent<Text>();
    }

    private void Start()
    {
        if (TextType == LocalizationManager.DialogName.Acceleration
            || TextType == LocalizationManager.DialogName.TopSpeed)
        {
            text.text = Singleton<LocalizationManager>.Instance.GetText(TextType).ToUpper();
        }
        else
        {
		    // Runs in Start, after the manager's Awake has filled its dictionary.
		    text.text = Singleton<LocalizationManager>.Instance.GetText(TextType);
        }
    }


    /// <summary>
    /// OnEnable and ChangeCoinNumber have empty bodies, so re-enabling the object does not refresh
    /// the text.
    /// </summary>
    void OnEnable()
    {
    }

    private void ChangeCoinNumber()
    {
    }
}
