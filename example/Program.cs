using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The engine's part of a start: register the scenes, load build index 0 and run frames until the
/// intro has handed over to the main menu. The game's own log is printed as it runs, with a line
/// from here whenever the open scene or the intro screen on show changes.
/// </summary>
public static class Program
{
    static readonly string[] introScreens = { "LegalsScreenCN", "LegalsScreenBrateTia", "LegalsScreenGumball", "LoadingScreen" };
    static string onShow = "";

    public static int Main()
    {
        Scenes.RegisterIntro();
        Scenes.RegisterMainMenu();

        EngineHost.LoadFirstScene(0);
        bool menuUp = EngineHost.RunUntil(MenuIsUp, 120f);

        if (!menuUp)
        {
            System.Console.WriteLine("The main menu did not come up within 120 s of game time.");
            return 1;
        }
        System.Console.WriteLine(string.Format("Main menu is up after {0:0.00} s of game time.", Time.time));
        return 0;
    }

    // Up once the menu's manager is alive and the intro object has destroyed itself.
    static bool MenuIsUp()
    {
        string now = "scene " + SceneManager.GetActiveScene().name;
        foreach (string screen in introScreens)
        {
            if (GameObject.Find(screen) != null)
            {
                now += ", " + screen;
            }
        }
        if (now != onShow)
        {
            onShow = now;
            System.Console.WriteLine(string.Format("[{0,6:0.00} s] {1}", Time.time, now));
        }
        return MainMenuManager.instance != null && Object.FindObjectOfType<LoadMainMenu>() == null;
    }
}
