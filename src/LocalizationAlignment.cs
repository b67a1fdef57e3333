/*
 * Only when the device language is Arabic, Awake wraps the sibling Text to wrapSize, right-aligns
 * it and lets lines overflow horizontally. Update then re-wraps whenever the text no longer
 * matches the last wrapped result.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizationAlignment : MonoBehaviour 
{
	private Text text;

	private LocalizationManager.DeviceLanguage language;

	[SerializeField]
	private int wrapSize = 150;

	private string previousText = string.Empty;

	private void Awake()
	{
		text = GetComponent<Text>();
		language = Singleton<LocalizationManager>.Instance.GetLanguage();

		if (language == LocalizationManager.DeviceLanguage.Arabic)
		{
			text.text = Singleton<LocalizationManager>.Instance.ConvertWordWrap(text.text, wrapSize);
			previousText = text.text;
			text.alignment = TextAnchor.UpperRight;
			text.horizontalOverflow = HorizontalWrapMode.Overflow;
		}
	}

	private void Update()
	{
		if (language == LocalizationManager.DeviceLanguage.Arabic && previousText != text.text)
		{
			text.text = Singleton<LocalizationManager>.Instance.ConvertWordWrap(text.text, wrapSize);
			text.enabled = true;
			// Storing the wrapped output keeps the next frame from re-wrapping its own result.
			previousText = text.text;
		}
	}
}
