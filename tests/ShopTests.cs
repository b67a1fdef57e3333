/*
 * Tests the menu shop against the GlobalManager singleton. Coins are added directly, a car or
 * character is bought through MainMenuManager, and each test checks coins, lock icons, the buy
 * screen and logged events. Persistence is checked with Restart, which resets the engine host with
 * prefs kept and reopens the menu, so any value asserted after it must have been loaded back from
 * saved prefs. Coin packs go through Billing.BillingService: its Requests list records each
 * product asked for, and its PaysPurchases flag decides whether a request adds coins.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests : EngineTest
{
    /// <summary>
    /// Looked up on every access rather than cached, so the tests can keep using it across a
    /// Restart.
    /// </summary>
    static GlobalManager Global { get { return Singleton<GlobalManager>.Instance; } }

    // The program quits and starts again: the saved prefs stay, the settings are loaded anew.
    static MainMenuManager Restart()
    {
        EngineHost.Reset(keepPrefs: true);
        return MenuScene.Open();
    }

    // ---- progress and shop ----

    [Fact]
    public void Shop_CarBoughtOnBuyScreenCostsCoinsAndStaysOwnedAfterRestart()
    {
        MainMenuManager mm = MenuScene.AtCars(1);
        // The button reads Buy for 200, so 250 coins leave 50 after the purchase.
        Global.AddCoins(250);
        mm.OnMoveCamera("Next");
        Assert.True(mm.buyScreen.activeSelf);
        Assert.True(mm.carBuyButton.activeSelf);
        Assert.Equal("Bugzie", MenuScene.Text(mm.purchasableItemTitle));
        Assert.Equal("Coins: 250", MenuScene.Text(mm.currentCoins));
        Assert.Equal("Buy for 200", MenuScene.Text(mm.carBuyButton));

        mm.BuyCar();
        Assert.Equal(50, (int)Global.GetCoins());
        Assert.Equal("Coins: 50", MenuScene.Text(mm.currentCoins));
        // Index 1 is the car just bought, and its lock icon must go off at once, not only after a
        // restart.
        Assert.False(mm.carLocks[1].activeSelf);
        Assert.False(mm.buyScreen.activeSelf);
        Assert.Contains("LogEvent: Car Bugzie Bought", FlurryHandler.Instance.service.LoggedEvents);
        // Settle lets the menu transition finish, and only then does the current section move on
        // to track selection.
        MenuScene.Settle(mm);
        Assert.Equal(MainMenuManager.sections.trackSelection, mm.currentSection);

        mm = Restart();
        Assert.Equal(50, (int)Global.GetCoins());
        Assert.True(Global.GetIsCarAvailable(1));
        // Car 2 was never bought, so its lock staying on shows the restart unlocked nothing beyond
        // what was saved.
        Assert.False(Global.GetIsCarAvailable(2));
        Assert.False(mm.carLocks[1].activeSelf);
        Assert.True(mm.carLocks[2].activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void Shop_TooFewCoinsLeaveCarLockedAndBuyScreenUp()
    {
        MainMenuManager mm = MenuScene.AtCars(1);
        // This is one coin short of the 200 price, so coins, the lock, the buy screen and the
        // section must all stay unchanged.
        Global.AddCoins(199);
        mm.OnMoveCamera("Next");
        mm.BuyCar();
        Assert.Equal(199, (int)Global.GetCoins());
        Assert.False(Global.GetIsCarAvailable(1));
        Assert.True(mm.carLocks[1].activeSelf);
        Assert.True(mm.buyScreen.activeSelf);
        Assert.Contains("Not enough coins to buy 199", EngineHost.Log);
        Assert.Equal(MainMenuManager.sections.carSelection, mm.currentSection);
    }

    [Fact]
    public void Shop_CharacterBoughtOnBuyScreenUnlocksItAndStartsRace()
    {
        MainMenuManager mm = MenuScene.AtCharacters();
        // 300 coins minus the character's price leaves the 100 asserted below, so the price is
        // 200.
        Global.AddCoins(300);
        mm.OnSelectCharacter(4);
        MenuScene.Settle(mm);
        mm.OnMoveCamera("Next");
        Assert.Equal("Richard", MenuScene.Text(mm.purchasableItemTitle));

        mm.BuyCharacter();
        Assert.Equal(100, (int)Global.GetCoins());
        Assert.True(Global.GetIsCharacterAvailable(4));
        Assert.False(mm.characterLocks[4].activeSelf);
        Assert.False(mm.buyScreen.activeSelf);
        Assert.Contains("LogEvent: Character Richard Bought", FlurryHandler.Instance.service.LoggedEvents);
        // Buying a character also launches a race: scene 2 is queued, and the gameplay manager
        // holds four distinct cars and characters with the bought character in slot 0.
        GameplayManager game = Singleton<GameplayManager>.Instance;
        Assert.Equal(2, Global.sceneToBeLoaded);
        Assert.Equal(4, game.Cars.Distinct().Count());
        Assert.Equal(4, game.Characters.Distinct().Count());
        Assert.Equal(GameplayManager.ECharacters.Richard, game.Characters[0]);
    }

    [Fact]
    public void Shop_CoinsTurboAndUnlocksAreLoadedAfterRestart()
    {
        MenuScene.Open();
        // Unlocks, turbo and coins are set straight on the manager with no menu action, so the
        // restart checks only saving and loading.
        Global.UnlockTrack(2);
        Global.UnlockCharacter(5);
        Global.AddTurbo(3);
        Global.AddCoins(120);

        MainMenuManager mm = Restart();
        Assert.Equal(120, (int)Global.GetCoins());
        Assert.Equal(3, (int)Global.GetTurbo());
        Assert.True(Global.GetIsTrackAvailable(2));
        // Track 3 and character 6 stay locked, which shows the load unlocks nothing past what was
        // saved.
        Assert.False(Global.GetIsTrackAvailable(3));
        Assert.True(Global.GetIsCharacterAvailable(5));
        Assert.False(Global.GetIsCharacterAvailable(6));
        Assert.False(mm.characterLocks[5].activeSelf);
        Assert.True(mm.characterLocks[6].activeSelf);
    }

    [Fact]
    public void Shop_ResetAllRelocksAllButFreeItemsAndKeepsTurbo()
    {
        MainMenuManager mm = MenuScene.Open();
        Global.AddCoins(500);
        Global.AddTurbo(2);
        Global.BuyCar(3);
        Global.BuyCharacter(4);
        Global.UnlockTrack(1);
        // ResetEverything runs before the restart, so the values asserted afterwards are what it
        // saved: coins at 0, bought items locked again, turbo still 2, and car 0, characters 0 to
        // 2 and track 0 still free.
        mm.ResetEverything();

        Restart();
        Assert.Equal(0, (int)Global.GetCoins());
        Assert.Equal(2, (int)Global.GetTurbo());
        Assert.True(Global.GetIsCarAvailable(0));
        Assert.False(Global.GetIsCarAvailable(3));
        Assert.True(Global.GetIsCharacterAvailable(0) && Global.GetIsCharacterAvailable(1) && Global.GetIsCharacterAvailable(2));
        Assert.False(Global.GetIsCharacterAvailable(4));
        Assert.True(Global.GetIsTrackAvailable(0));
        Assert.False(Global.GetIsTrackAvailable(1));
    }

    // ---- coin packs ----

    [Fact]
    public void Shop_CoinPackUnpaidChangesNothingPaidAddsPack()
    {
        MainMenuManager mm = MenuScene.Open();
        Global.AddCoins(20);
        // PaysPurchases is still false, so the request is recorded as coins300 but nothing is paid
        // and the coins stay at 20.
        mm.BuyCoins(300);
        Assert.Equal(new[] { "coins300" }, Billing.BillingService.Requests);
        Assert.Equal(20, (int)Global.GetCoins());
        Assert.Equal("Coins: 20", MenuScene.Text(mm.currentCoins));

        Billing.BillingService.PaysPurchases = true;
        mm.BuyCoins(300);
        // A paid pack is added on top of the coins already held, so 20 plus 300 gives 320, and the
        // restart shows that this total was saved.
        Assert.Equal(320, (int)Global.GetCoins());
        Assert.Equal("Coins: 320", MenuScene.Text(mm.currentCoins));
        Restart();
        Assert.Equal(320, (int)Global.GetCoins());
    }

    [Theory]
    [InlineData(150, "coins150")]
    [InlineData(600, "coins600")]
    [InlineData(1200, "coins1200")]
    public void Shop_PaidPackAddsItsCoins(int amount, string product)
    {
        MainMenuManager mm = MenuScene.Open();
        Billing.BillingService.PaysPurchases = true;
        // Each listed amount maps to exactly one product request, and the coins added equal that
        // amount.
        mm.BuyCoins(amount);
        Assert.Equal(new[] { product }, Billing.BillingService.Requests);
        Assert.Equal(amount, (int)Global.GetCoins());
    }

    [Fact]
    public void Shop_AmountThatIsNoPackBuysNothing()
    {
        MainMenuManager mm = MenuScene.Open();
        Billing.BillingService.PaysPurchases = true;
        // 500 matches no pack, so no product is requested even with paying turned on, and the
        // coins stay at 0.
        mm.BuyCoins(500);
        Assert.Empty(Billing.BillingService.Requests);
        Assert.Equal(0, (int)Global.GetCoins());
        Assert.Equal("Coins: 0", MenuScene.Text(mm.currentCoins));
    }
}
