/*
 * Maps Application.systemLanguage to a DeviceLanguage and a two-letter code, loads the
 * Localization/Dialog_ text asset for that code (falling back to Dialog_en), and indexes each
 * Dialog element's text by its first attribute value, lowercased. GetText reads that dictionary by
 * the lowercased DialogName and can splice in a number. ConvertWordWrap hands layout to RTL with
 * the serialized font.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using RTLService;

/// <summary>
/// Picks the language and fills the dictionary in Awake, so GetLanguage and GetText answer as soon
/// as the manager is awake, before any script's Start.
/// </summary>
public class LocalizationManager : Singleton<LocalizationManager> 
{
	private XmlDocument doc;
	private XmlNodeList list;

	public TextAsset dialogText;

	public Dictionary<string, string> dialogs = new Dictionary<string, string>();

	private bool invert = false;

	private DeviceLanguage language;

	[SerializeField]
	private Font font;

	protected LocalizationManager() { }

	private void Awake()
	{
		doc = new XmlDocument();
		SystemLanguage sl = Application.systemLanguage;

		// System languages not listed below keep this code as the resource name while language
		// falls back to English, so a matching Dialog file can still load.
		string systemLanguage = RemotePushNotifications.GetLanguage();

		switch (sl)
		{
			case SystemLanguage.Arabic:
				systemLanguage = "ar";
				language = DeviceLanguage.Arabic;
				break;
			case SystemLanguage.German:
				systemLanguage = "de";
				language = DeviceLanguage.German;
				break;
			case SystemLanguage.English:
				systemLanguage = "en";
				language = DeviceLanguage.English;
				break;
			case SystemLanguage.Spanish:
				systemLanguage = "es";
				language = DeviceLanguage.Spanish;
				break;
			case SystemLanguage.French:
				systemLanguage = "fr";
				language = DeviceLanguage.French;
				break;
			case SystemLanguage.Italian:
				systemLanguage = "it";
				language = DeviceLanguage.Italian;
				break;
			case SystemLanguage.Portuguese:
				systemLanguage = "pt";
				language = DeviceLanguage.Portuguese;
				break;
			case SystemLanguage.Russian:
				systemLanguage = "ru";
				language = DeviceLanguage.Russian;
				break;
			case SystemLanguage.Turkish:
				systemLanguage = "tr";
				language = DeviceLanguage.Turkish;
				break;
			default:
				language = DeviceLanguage.English;
				break;
		}

		// A missing asset loads as null, which triggers the English fallback; if Dialog_en is also
		// missing, dialogText stays null and reading its text throws.
		dialogText = Resources.Load(string.Format("Localization/Dialog_{0}", systemLanguage)) as TextAsset ?? Resources.Load("Localization/Dialog_en") as TextAsset;

		doc.LoadXml(dialogText.text);
		list = doc.GetElementsByTagName("Dialog");
		PopulateDictionary();
	}

	public enum DeviceLanguage
	{
		English,
		Arabic,
		Turkish,
		Russian,
		Portuguese,
		Spanish,
		German,
		Italian,
		French
	}

	public enum DialogName 
	{
		GameModeDialog,
		NormalRaceDialog,
		TournamentDialog,
		TournamentDialogNO,
		TimeTrialDialog,
		OneVsOneDialog,
		ArenaDialog,
		CarDialog,
		TopSpeed,
		Acceleration,
		CarSelectedDialog,
		CarZoomedInDialog,
		TermsOfUse,
		PrivacyPolicy,
		TrackDialog,
		CharacterDialog,
		GumballDialog,
		DarwinDialog,
		AnaisDialog,
		NicoleDialog,
		RichardFialog,
		PennyDialog,
		TobiasDialog,
		BananaJoeDialog,
		LapNumber,
		Loading,
		TapScreen,
		Exit,
		NewTournament,
		Continue,
		Cancel,
		RateApp,
		RateNow,
		Later,
		CurrentCoins,
		Buy,
		UnlockLevel,
		Finish,
		GetCoins,
		FinishingPosition,
		BestTime,
		Lap,
		OverallTime,
		CoinsEarned,
		TimeLeft,
		Coins,
		Points,
		YouLost,
		Congratulation,
		CurrentTime,
		GoldMedal,
		SilverMedal,
		BronzeMedal,
		FailedRace,
		FailedArena,
		PointsCoins,
		Yes,
		No,
		CoinsForMoney,
		NoVideo,
		TermsOfUseAndPolicy,
		TermsOfUseAndPolicyMessage,
		TermsOfUseAndPolicyAccept,
		VideoAdsTurbo,
		VideoAdsTurboMessage,
		VideoAdsDoubleMessage
	}

	public string ConvertWordWrap(string s, int elementWidth)
	{
		// Passes the serialized font with a fixed size of 25, normal style and Hindu digit
		// formatting.
		return RTL.ConvertWordWrap(s, elementWidth, font, 25, FontStyle.Normal, RTL.NumberFormat.Hindu, false);
	}

    public string GetText(DialogName n, int withNumber = -1)
    {
        string dialog;

		// Keys are stored lowercased, so the enum name is lowercased to match, e.g. TopSpeed looks
		// up "topspeed".
		if(dialogs.TryGetValue(n.ToString().ToLower(), out dialog))
        {
			// -1 means no number, so -1 itself can never be inserted.
			if (withNumber != -1)
			{
				// Only the first '0' is replaced: with "Lap 0/3" and withNumber 2 the result is
				// "Lap 2/3". The entry must contain a '0', otherwise IndexOf gives -1 and
				// Substring throws.
				int numberIndex = dialog.IndexOf("0");
				return string.Format("{0}{1}{2}", dialog.Substring(0, numberIndex), withNumber, dialog.Substring(numberIndex + 1));
			}

            return dialog;
        }

        // Unknown keys return a visible error string instead of throwing.
        return string.Format("Error getting: {0}", n.ToString());
    }

    private void PopulateDictionary()
    {
        for(int n = 0; n < list.Count; n++)
        {
            string value = list.Item(n).InnerText;
            // Dictionary.Add throws on a duplicate key, so two Dialog elements whose first
            // attributes match case-insensitively stop population at the second.
            dialogs.Add(list.Item(n).Attributes[0].Value.ToLower(), value);
        }
    }

	public DeviceLanguage GetLanguage()
	{
		return language;
	}
}
