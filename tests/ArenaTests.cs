/*
 * Tests the arena (demolition) mode end to end. Arena() builds the registered race scene in Arena
 * mode. Each test then advances frames through EngineHost or sends collision and trigger messages
 * straight to objects, and asserts on GameplayManager counters, GUI texts, played sounds and car
 * positions. Ram places the two cars itself and hands both of them the collision, so the outcome
 * rests only on the positions and speeds it sets. A respawn is detected by AtSpawn. The last two
 * tests build a bare timer or manager without the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ArenaTests : EngineTest
{
    GameplayManager gm;
    CarDemolitionManager dm;

    /// <summary>
    /// Scenes are registered before StartRace, and the LocalizationManager singleton's Instance is
    /// fetched before the race starts. Go then starts the match, and the demolition manager is
    /// looked up only after the scene's objects exist.
    /// </summary>
    void Arena()
    {
        RaceScene.Register();
        Singleton<LocalizationManager>.Instance.ToString();
        gm = RaceScene.StartRace(GameplayManager.EGameMode.Arena);
        RaceScene.Go();
        dm = Object.FindObjectOfType<CarDemolitionManager>();
    }

    /// <summary>
    /// Slot 0 is the player's car in these tests; the other slots are AI cars.
    /// </summary>
    GameObject Car(int slot) { return gm.vehicleTransforms[slot].gameObject; }

    /// <summary>
    /// True when the car is within 0.5 m of any spawn point; with no spawn points it is false.
    /// </summary>
    bool AtSpawn(GameObject car)
    {
        foreach (Transform p in dm.spawnPoints)
            if (Vector3.Distance(p.position, car.transform.position) < 0.5f) return true;
        return false;
    }

    // The rammer drives at 10 m/s into the victim placed at offset from it; both get the collision as the physics engine reports it.
    void Ram(GameObject rammer, GameObject victim, Vector3 offset, float victimSpeed)
    {
        // Both cars go on layer 9 and face +z, so the rammer's heading is +z. For example, offset
        // (0.5, 0, 3) puts the victim at (0.5, 0, 63), just ahead of and slightly beside the
        // rammer at z = 60.
        rammer.layer = victim.layer = 9;
        rammer.transform.rotation = victim.transform.rotation = Quaternion.identity;
        rammer.transform.position = new Vector3(0, 0, 60);
        victim.transform.position = rammer.transform.position + offset;
        rammer.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
        victim.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, victimSpeed);
        // One step lets the velocities take effect before the collisions arrive. Each car then
        // gets a Collision naming the other car, with the two vectors mirrored between the pair.
        EngineHost.Step();
        victim.SendMessage("OnCollisionEnter", new Collision(rammer, new Vector3(0, 0, -10), new Vector3(0, 0, 5000)));
        rammer.SendMessage("OnCollisionEnter", new Collision(victim, new Vector3(0, 0, 10), new Vector3(0, 0, -5000)));
    }

    [Fact]
    public void Arena_RammingACarBlowsItUpScoresAndRespawnsIt()
    {
        Arena();
        GameObject victim = Car(1);
        // _coinAmount is private, so it is set through SetField. After the blow-up the victim is
        // expected to hold 4 of these 7.
        EngineHost.SetField(victim.GetComponent<CarStatsManager>(), "_coinAmount", 7);
        Ram(Car(0), victim, new Vector3(0.5f, 0, 3), 0f);
        // The point, the kills text and the point-gain sound are all expected on the collision's
        // own frame, before any further step.
        Assert.Equal(1, gm.DemolitionPoints);
        Assert.Equal("1", GameGUIManager.instance.demolitionKillsText.text);
        Assert.Contains(SoundManager.instance.pointGainSound, SoundManager.instance.GetComponent<AudioSource>().played);

        // The explosion and the freeze come one step later: the effect sits at the victim and its
        // body is fully frozen. The respawn 0.4 s on puts it at a spawn point, lifts every
        // constraint and scores nothing more.
        EngineHost.Step();
        Assert.Equal(victim.transform.position, dm.explosionEffect.transform.position);
        Assert.True(dm.explosionEffect.isPlaying);
        Assert.Equal(4, victim.GetComponent<CarStatsManager>().GetCoinAmount());
        Assert.Equal(RigidbodyConstraints.FreezeAll, victim.GetComponent<Rigidbody>().constraints);
        EngineHost.Run(0.4f);
        Assert.True(AtSpawn(victim));
        Assert.Equal(RigidbodyConstraints.None, victim.GetComponent<Rigidbody>().constraints);
        Assert.Equal(1, gm.DemolitionPoints);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData(2, 0f, 3f, 0f, true, 0)]     // one AI rams another: no point
    [InlineData(0, 0f, 3f, 12f, false, 0)]   // the car ahead is faster
    [InlineData(0, 3f, 2.9f, 0f, false, 0)]  // side hit, 46 degrees off the rammer's heading
    public void Arena_OnlyTheSlowerCarHitFromBehindIsDestroyed(int rammer, float x, float z, float victimSpeed, bool destroyed, int points)
    {
        // Each row gives the rammer's slot, the victim's x and z offset, the victim's speed,
        // whether the victim ends at a spawn point, and the expected points. Slot 2 ramming still
        // destroys the victim but scores 0. A victim moving at 12 m/s pulls away from the 10 m/s
        // rammer and is not destroyed.
        Arena();
        GameObject victim = Car(1);
        Ram(Car(rammer), victim, new Vector3(x, 0, z), victimSpeed);
        EngineHost.Run(0.4f);
        Assert.Equal(destroyed, AtSpawn(victim));
        // The rammer never ends at a spawn point, so a hit destroys at most the victim.
        Assert.False(AtSpawn(Car(rammer)));
        Assert.Equal(points, gm.DemolitionPoints);
    }

    [Fact]
    public void Arena_StuckPlayerBlowsUpBehindAFlashAndKeepsHalfItsCoins()
    {
        Arena();
        // Coins are set on the GameplayManager, not the car. The player is left standing still,
        // and within 1.7 s the count must drop from 7 to 4, with the GUI text following.
        gm.DemolitionCoins = 7;
        GameObject player = Car(0);
        SpriteRenderer flash = GameObject.Find("PlayerCamera").transform.GetChild(0).GetComponent<SpriteRenderer>();
        Assert.True(EngineHost.RunUntil(() => gm.DemolitionCoins != 7, 1.7f));
        Assert.Equal(4, gm.DemolitionCoins);
        Assert.Equal("4", GameGUIManager.instance.demolitionCoinsText.text);
        // 0.34 s after the coins drop, the camera's first child, the fade sprite, is near full
        // white while the player already sits at a spawn point.
        EngineHost.Run(0.34f);
        Assert.InRange(flash.color.a, 0.85f, 1f);
        Assert.True(AtSpawn(player));
    }

    [Fact]
    public void Arena_CoinPickupCountsForPlayerThenMovesAndComesBack()
    {
        Arena();
        ItemPickup coin = dm.pickups[0];
        Vector3 was = coin.transform.position;
        Collider hull = Car(0).transform.Find("car_collission").GetComponent<Collider>();
        // The coin is handed the player's hull first, then the player car and car 1 are each
        // handed the coin's collider. Only one pickup may count: the total is 1 and car 1 ends
        // with no coins.
        coin.SendMessage("OnTriggerEnter", hull);
        Car(0).SendMessage("OnTriggerEnter", coin.GetComponent<Collider>());
        Car(1).SendMessage("OnTriggerEnter", coin.GetComponent<Collider>());
        Assert.Equal(1, gm.DemolitionCoins);
        Assert.Equal("1", GameGUIManager.instance.coinsPickedUpText.text);
        Assert.Equal("1", GameGUIManager.instance.demolitionCoinsText.text);
        Assert.Contains(SoundManager.instance.coinPickupSound, SoundManager.instance.GetComponent<AudioSource>().played);
        Assert.False(coin.IsAlive || coin.GetComponent<Collider>().enabled || coin.GetComponent<MeshRenderer>().enabled);

        // After 1.05 s the coin has moved to one of the pickup spawn points, and 4 s later it is
        // live, collidable and visible again.
        EngineHost.Run(1.05f);
        Assert.NotEqual(was, coin.transform.position);
        Assert.Contains(dm.pickupSpawnPoints, p => p.position == coin.transform.position);
        EngineHost.Run(4f);
        Assert.True(coin.IsAlive && coin.GetComponent<Collider>().enabled && coin.GetComponent<MeshRenderer>().enabled);
        Assert.Equal(0, Car(1).GetComponent<CarStatsManager>().GetCoinAmount());
    }

    [Fact]
    public void Arena_BatteryPickupFillsTheBoost()
    {
        Arena();
        ItemPickup battery = dm.pickups[1];
        CarStatsManager stats = Car(0).GetComponent<CarStatsManager>();
        // Touching the battery fills boostAmount to 100, and StartBoost is then expected to
        // activate the boost.
        Car(0).SendMessage("OnTriggerEnter", battery.GetComponent<Collider>());
        Assert.Equal(100f, stats.boostAmount);
        Assert.False(battery.IsAlive);
        stats.StartBoost();
        Assert.True(stats.GetIsBoostActivated());
    }

    [Fact]
    public void Arena_TimerCountsDownWarnsThenEndsWithTheMedalEarned()
    {
        Arena();
        Text timer = GameObject.Find("DemolitionTimer").GetComponent<Text>();
        DemolitionTimer demolition = timer.GetComponent<DemolitionTimer>();
        // The text starts at 60. With 5 demolition points set, 30.5 s later it reads 30 and the
        // yellow warning text shows; one second after that the warning is hidden again.
        Assert.Equal("Time left: 60", timer.text);
        gm.DemolitionPoints = 5;
        EngineHost.Run(30.5f);
        Assert.Equal("Time left: 30", timer.text);
        Assert.True(demolition.warningTimerText.gameObject.activeSelf);
        Assert.Equal(Color.yellow, demolition.warningTimerText.color);
        EngineHost.Run(1f);
        Assert.False(demolition.warningTimerText.gameObject.activeSelf);

        // RunUntil waits at most 30 s more for the match to end. Five points must earn the silver
        // medal alone on the first endgame panel, and the points text must show them.
        Assert.True(EngineHost.RunUntil(() => !gm.MatchStarted, 30f));
        Assert.Equal("Time left: 0", timer.text);
        GameGUIManager gui = GameGUIManager.instance;
        Assert.True(gui.endgamePanels[0].activeSelf && gui.silverMedal.activeSelf);
        Assert.False(gui.goldMedal.activeSelf || gui.bronzeMedal.activeSelf);
        Assert.Equal("5", gui.demolitionPointsText.text);
    }

    [Fact]
    public void Arena_TimerStaysHiddenInARace()
    {
        // With no arena race running, a DemolitionTimer on an object with the arena's name must
        // hide its Text within a second and throw nothing.
        GameObject go = new GameObject("DemolitionTimer");
        Text timer = go.AddComponent<Text>();
        go.AddComponent<DemolitionTimer>();
        EngineHost.Run(1f);
        Assert.False(timer.enabled);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void Arena_SpawnPointsAreNotReusedUntilAllAreTaken()
    {
        // The object stays inactive while its empty pickups and three spawn points at x = 0, 1 and
        // 2 are filled in, so the manager starts with them set.
        GameObject go = new GameObject("DemolitionManager");
        go.SetActive(false);
        CarDemolitionManager manager = go.AddComponent<CarDemolitionManager>();
        manager.pickups = new ItemPickup[0];
        manager.spawnPoints = new Transform[3];
        for (int i = 0; i < 3; i++)
            (manager.spawnPoints[i] = new GameObject("Spawn").transform).position = new Vector3(i, 0, 0);
        go.SetActive(true);
        System.Collections.Generic.HashSet<Vector3> seen = new System.Collections.Generic.HashSet<Vector3>();
        // Three calls must give three distinct points and the fourth one of those same points, so
        // a point is reused only once all three are taken.
        for (int i = 0; i < 3; i++)
            seen.Add(manager.RandomizeCarSpawn());
        Assert.Equal(3, seen.Count);
        Assert.Contains(manager.RandomizeCarSpawn(), seen);
    }
}
