/*
 * Checks that labels take their text from the dialog file of the system language, fall back to
 * English or to an error text, and that the alignment component rewrites text right to left. Each
 * test registers a scene through EngineHost whose callback builds the manager and the labels,
 * loads it, then steps so start-up has run before asserting. The German dialog file exists only
 * during each test: xUnit builds a new instance per test, so the constructor writes the file and
 * Dispose deletes it.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Dialog = LocalizationManager.DialogName;

public class LocalizationTests : EngineTest, System.IDisposable
{
    // The English and Arabic files ship; a German one (without "Exit") is laid beside them for these tests.
    static readonly string germanFile = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Localization", "Dialog_de.xml");

    /// <summary>
    /// The file holds only the CarDialog entry, so any other key looked up in German misses. The
    /// missing-key test relies on that.
    /// </summary>
    public LocalizationTests()
    {
        File.WriteAllText(germanFile, "<Dialogs><Dialog name=\"CarDialog\">Wähle ein Auto.</Dialog></Dialogs>");
    }

    public void Dispose()
    {
        File.Delete(germanFile);
    }

    // The manager is made first, so it is awake before the labels' scripts.
    static void Manager()
    {
        new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
    }

    static Text Label(Dialog type)
    {
        Text text = new GameObject(type + "Label").AddComponent<Text>();
        // TextType is set by field name right after the component is added, inside the scene
        // callback, so it is in place before the engine steps the frame that fills the label.
        EngineHost.SetField(text.gameObject.AddComponent<LocalizationText>(), "TextType", type);
        return text;
    }

    /// <summary>
    /// The language is set before loading because the callback builds the manager during the load.
    /// The labels array is captured by the callback and filled only when LoadFirstScene runs it,
    /// and the single Step lets start-up finish. With no types, only the manager is made.
    /// </summary>
    static Text[] LoadLabels(SystemLanguage language, params Dialog[] types)
    {
        EngineHost.SystemLanguage = language;
        Text[] labels = new Text[types.Length];
        EngineHost.RegisterScene(0, "Menu", () =>
        {
            Manager();
            for (int i = 0; i < types.Length; i++) labels[i] = Label(types[i]);
        });
        EngineHost.LoadFirstScene(0);
        EngineHost.Step();
        return labels;
    }

    /// <summary>
    /// French has no dialog file, so the manager still reports French while the label shows the
    /// English text. Unknown is reported as English.
    /// </summary>
    [Theory]
    [InlineData(SystemLanguage.English, LocalizationManager.DeviceLanguage.English, "Pick a car.")]
    [InlineData(SystemLanguage.German, LocalizationManager.DeviceLanguage.German, "Wähle ein Auto.")]
    [InlineData(SystemLanguage.Arabic, LocalizationManager.DeviceLanguage.Arabic, "اختر سيارة.")]
    [InlineData(SystemLanguage.French, LocalizationManager.DeviceLanguage.French, "Pick a car.")]
    [InlineData(SystemLanguage.Unknown, LocalizationManager.DeviceLanguage.English, "Pick a car.")]
    public void Label_TakesDialogFileOfSystemLanguage_ElseEnglish(SystemLanguage system, LocalizationManager.DeviceLanguage language, string expected)
    {
        Text label = LoadLabels(system, Dialog.CarDialog)[0];

        Assert.Equal(expected, label.text);
        Assert.Equal(language, Singleton<LocalizationManager>.Instance.GetLanguage());
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void Labels_TopSpeedAndAcceleration_AreUpperCased()
    {
        // RateNow is the control case: it keeps its case while the two stat labels come back in
        // capitals.
        Text[] labels = LoadLabels(SystemLanguage.English, Dialog.TopSpeed, Dialog.Acceleration, Dialog.RateNow);

        Assert.Equal(new[] { "TOP SPEED", "ACCELERATION", "Rate now" }, System.Array.ConvertAll(labels, l => l.text));
    }

    // The label is made before the manager: its alignment's Awake makes the manager, and its Start runs first.
    [Fact]
    public void Label_MadeBeforeTheManager_IsLocalizedAndAlignedRightToLeft()
    {
        EngineHost.SystemLanguage = SystemLanguage.Arabic;
        Text label = null;
        EngineHost.RegisterScene(0, "Menu", () =>
        {
            label = Label(Dialog.CarDialog);
            label.gameObject.AddComponent<LocalizationAlignment>();
        });
        EngineHost.LoadFirstScene(0);
        EngineHost.Step();

        Assert.Equal(".ةرايس رتخا", label.text);
        Assert.Equal(TextAnchor.UpperRight, label.alignment);
    }

    [Fact]
    public void Label_KeyMissingFromDialogFile_ShowsErrorText()
    {
        // German has a file but no Exit entry, so the label shows the error text naming the key,
        // not the English text.
        Text label = LoadLabels(SystemLanguage.German, Dialog.Exit)[0];

        Assert.Equal("Error getting: Exit", label.text);
    }

    [Fact]
    public void GetText_WithNumber_ReplacesFirstZero()
    {
        LoadLabels(SystemLanguage.English);
        LocalizationManager manager = Singleton<LocalizationManager>.Instance;

        Assert.Equal("Coins: 250", manager.GetText(Dialog.CurrentCoins, 250));
        Assert.Equal("Buy for 1500", manager.GetText(Dialog.Buy, 1500));
    }

    [Fact]
    public void Alignment_Arabic_ShowsTextRewrappedRightToLeft_AndRewrapsEachChange()
    {
        Text lap = null, label = null;
        EngineHost.RegisterScene(1, "Race", () =>
        {
            lap = new GameObject("Lap").AddComponent<Text>();
            lap.text = "Lap 2";
            lap.gameObject.AddComponent<LocalizationAlignment>();
            label = Label(Dialog.CarDialog);
            label.gameObject.AddComponent<LocalizationAlignment>();
        });
        // Scene 1 is registered first. LoadLabels then loads scene 0, which sets Arabic and makes
        // the manager, and LoadScene switches to scene 1. The asserts that follow, with no Step
        // between, show the alignment has already run by the end of that load.
        LoadLabels(SystemLanguage.Arabic, Dialog.CarDialog);
        SceneManager.LoadScene(1);

        // Lap has no LocalizationText, so its rewrite comes from the alignment alone, and the Text
        // stays enabled.
        Assert.True(lap.enabled);
        Assert.Equal("\u0662 paL", lap.text);
        Assert.Equal(TextAnchor.UpperRight, lap.alignment);
        Assert.Equal(HorizontalWrapMode.Overflow, lap.horizontalOverflow);

        // New text set after the load is picked up on the next frame and rewritten again, while
        // the localized label keeps its text.
        lap.text = "Lap 13";
        EngineHost.Step();
        Assert.True(lap.enabled);
        Assert.Equal("\u0661\u0663 paL", lap.text);
        Assert.Equal(".ةرايس رتخا", label.text);
        Assert.Empty(EngineHost.Exceptions);
    }

    // From the start on an Arabic system, the menu's dialog shows the Arabic text laid out right to left.
    [Fact]
    public void Arabic_MenuDialogFromTheStartIsArabicRightToLeft()
    {
        EngineHost.SystemLanguage = SystemLanguage.Arabic;
        // Launch returns the menu manager that Press needs. The one-second run lets the dialog
        // finish typing, and the expected text has a line break in it.
        MenuScene.Press(ServicesTests.Launch(), "Mode");
        EngineHost.Run(1f);

        Assert.Equal("ةقيرط رتخا\n.بعللا", DialogManager.instance.staticCanvasText.text);
    }

    /// <summary>
    /// The popup starts inactive and holds the text. The game mode is set after the load but before
    /// the Step, so it is in place when the description component first runs. The out parameter is
    /// filled from a local because a lambda can't capture an out parameter.
    /// </summary>
    static GameObject GameDescScene(int mode, out Text text)
    {
        GameObject popup = null;
        Text shown = null;
        EngineHost.RegisterScene(0, "Race", () =>
        {
            Manager();
            Gumball_ShowGameDesc desc = new GameObject("GameDesc").AddComponent<Gumball_ShowGameDesc>();
            popup = new GameObject("Popup");
            popup.transform.SetParent(desc.transform);
            popup.SetActive(false);
            desc._text = shown = new GameObject("Text").AddComponent<Text>();
            shown.transform.SetParent(popup.transform);
        });
        EngineHost.LoadFirstScene(0);
        Singleton<GameplayManager>.Instance.SetGameMode(mode);
        EngineHost.Step();
        text = shown;
        return popup;
    }

    [Fact]
    public void GameDesc_ShowsModeDescriptionForFourSeconds()
    {
        Text text;
        GameObject popup = GameDescScene(5, out text);

        Assert.True(popup.activeSelf);
        Assert.Equal("The arena: ram the other cars before the time runs out.", text.text);
        // The popup is still up at 3.9 s and gone by 4.1 s, so it closes at about four seconds.
        EngineHost.Run(3.9f);
        Assert.True(popup.activeSelf);
        EngineHost.Run(0.2f);
        Assert.False(popup.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void GameDesc_Tournament_ShowsNoPopup()
    {
        Text text;
        // With mode index 1 the popup never opens and the text stays empty.
        GameObject popup = GameDescScene(1, out text);

        Assert.False(popup.activeSelf);
        Assert.Equal("", text.text);
    }
}
