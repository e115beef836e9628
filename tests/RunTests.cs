/*
 * Drives endless tries in the game's own scene to check pickups, bonuses, chests, the out-of-fuel
 * death and how sections are chosen. RunTestBase starts a try with Play. Place then moves the blob
 * straight onto a target instead of throwing it. Climb keeps teleporting the blob one section up
 * until a finder callback returns something, so most tests climb to a pickup first and then assert
 * on the blob, the PerTryInfo counters and the UI. Frames lets physics and triggers run between
 * steps. The last two tests call BlockManager.GetNextBlock directly, without entering a try.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>An endless try, with the blob placed by its transform to reach a spot fast.</summary>
public abstract class RunTestBase : GameTestBase
{
    /// <summary>
    /// Shortcut to the game manager's blob, read by these helpers only after Play has started a
    /// try.
    /// </summary>
    protected BlobBehaviour Blob => GM.blob;

    /// <summary>
    /// Starts the game, presses Play in the menu and waits ten frames, so the try's blob and first
    /// sections exist before a test touches them.
    /// </summary>
    protected void Play()
    {
        StartGame();
        Click("Play");
        Frames(10);
    }

    /// <summary>
    /// Teleports the blob and zeroes its velocity so it does not carry old motion away from the
    /// target. The two frames let the physics step report trigger contacts at the new spot.
    /// </summary>
    protected void Place(Vector3 position)
    {
        Blob.transform.position = position;
        Blob.rBody.velocity = Vector2.zero;
        Frames(2);
    }

    /// <summary>
    /// Finds an object by exact name, including spawned copies such as "Coin(Clone)", and returns
    /// null when there is none. Because it searches through Transforms, only active objects are
    /// found.
    /// </summary>
    protected static GameObject Live(string name) =>
        Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);

    /// <summary>A platform of that type near the blob or above it, far above the dead zone.</summary>
    protected CustomPlatform Platform(PlatformType type) =>
        Object.FindObjectsOfType<CustomPlatform>().FirstOrDefault(p => p.platformType == type && p.transform.position.y > Blob.transform.position.y - 6);

    /// <summary>
    /// Puts the blob into the bottom of the next section, on the left where no pickup or platform
    /// lies, so the section it leaves spawns the one after; until find answers.
    /// </summary>
    protected T Climb<T>(Func<T> find) where T : class
    {
        // At most 60 attempts, each moving the blob up about one section. The finder runs before
        // each move, so a target that already exists costs no move.
        for (int i = 0; i < 60; i++)
        {
            T found = find();
            if (found != null)
            {
                return found;
            }
            // Section heights sorted ascending, for example 0, 11.5 and 23.
            var sections = Object.FindObjectsOfType<AdaptiveBlock>().Select(b => b.transform.position.y).OrderBy(y => y).ToList();
            // The section the blob is in is the highest one whose y is at most 5.75 above the
            // blob. With sections at 0, 11.5 and 23 and the blob at 7, the limit is 12.75, so this
            // gives 11.5.
            float here = sections.Last(y => y <= Blob.transform.position.y + 5.75f);
            // Moves the blob to the next section's y minus 5.2, at x = -2.9; in the example that
            // is 23 - 5.2 = 17.8. If no higher section exists yet, it assumes one 11.5 above the
            // current one.
            Place(new Vector3(-2.9f, sections.FirstOrDefault(y => y > here, here + 11.5f) - 5.2f, 0));
        }
        // After 60 moves without a hit the test fails here instead of climbing forever.
        throw new Xunit.Sdk.XunitException("not found while climbing");
    }
}

public class RunTests : RunTestBase
{
    /// <summary>
    /// Checks three things: a coin pays the blob's and the bonus stats' coin multipliers and
    /// updates the try's coin label, fuel adds mass and counts a flame, and climbing removes the
    /// lowest section while spawning higher ones.
    /// </summary>
    [Fact]
    public void PickupsPayCoinsAndFuelAndSectionsFollowTheBlob()
    {
        Play();
        var stats = GM.bonusManager.blobStats;
        var coin = Live("Coin(Clone)");
        Place(coin.transform.position);
        Assert.False(coin.activeSelf);
        // The try's coin count equals one coin's pay (the blob's multiplier plus the stats'
        // multiplier), so the count started this try at zero.
        Assert.Equal(Blob.CoinMultiplier + stats.CoinMultiplier, PerTryInfo.Coins);
        Assert.Equal(PerTryInfo.Coins.ToString(), UI.PerTryCoins.text.Trim());
        Assert.NotNull(Live("CoinParticles(Clone)"));

        var fuel = Climb(() => Live("MassBonus(Clone)"));
        float mass = Blob.CurrentMass;
        Place(fuel.transform.position);
        // Mass grows by FuelMass scaled by the stats' MassMultiplier, compared to three decimals
        // to absorb float rounding.
        Assert.Equal(mass + stats.MassMultiplier * GM.bonusManager.FuelMass, Blob.CurrentMass, 3);
        Assert.Equal(1, PerTryInfo.Flames);

        // Keeps the lowest section. Once Unity destroys it, Unity's overloaded == reports it as
        // null, and the finder then returns that destroyed object. Climb's generic null check sees
        // a real reference, so the climb ends.
        var first = Object.FindObjectsOfType<AdaptiveBlock>().OrderBy(b => b.transform.position.y).First();
        float top = Object.FindObjectsOfType<AdaptiveBlock>().Max(b => b.transform.position.y);
        Climb(() => first == null ? first : null);
        // Climbing must have spawned a section higher than the highest one seen before it.
        Assert.True(Object.FindObjectsOfType<AdaptiveBlock>().Max(b => b.transform.position.y) > top);
        AssertNoErrors();
    }

    [Fact]
    public void BonusesSlowTimeLaunchTheRocketAndPullCoins()
    {
        Play();
        GM.bonusManager.MinimumSpawnChance = GM.bonusManager.CurrentSpawnClamp = 101;
        // Waits for a magnet that has a side coin near it, so the coin can only vanish by being
        // pulled in and not by the blob touching it.
        var magnet = Climb(() => Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == "Magnet(Clone)"
            && SideCoin(t.position) != null));
        var sideCoin = SideCoin(magnet.position);
        Place(magnet.position);
        // Forty frames give the magnet time to draw the side coin in.
        Frames(40);
        Assert.Equal(1, PerTryInfo.Magnets);
        Assert.False(sideCoin.activeSelf);

        var slowMo = Climb(() => Live("SlowMo(Clone)"));
        Place(slowMo.transform.position);
        // After 120 frames, time must run below a quarter of normal speed and the blob's trail
        // must be on.
        Frames(120);
        Assert.True(Time.timeScale < 0.25f);
        Assert.True(Blob.GetComponent<TrailRenderer>().enabled);

        var rocket = Climb(() => Live("Rocket(Clone)"));
        Place(rocket.transform.position);
        Frames(10);
        Assert.Equal(1, PerTryInfo.Rockets);
        // While the rocket is active the blob's collider is a trigger and the blob climbs faster
        // than rocketPower. AddMass(-1) must return 0, and the magnet field must still be present.
        Assert.True(Blob.GetComponent<CircleCollider2D>().isTrigger);
        Assert.True(Blob.rBody.velocity.y > GM.bonusManager.rocketPower);
        Assert.Equal(0, Blob.AddMass(-1));
        Assert.True(Live("MagnetField(Clone)") != null);
        AssertNoErrors();
    }

    /// <summary>A coin below the bonus, within the magnet's reach but off the line the blob falls along.</summary>
    static GameObject SideCoin(Vector3 bonus) => Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(c =>
        c.name == "Coin(Clone)" && Mathf.Abs(c.transform.position.x - bonus.x) > 0.8f && c.transform.position.y < bonus.y
        && Vector3.Distance(c.transform.position, bonus) < 2.5f);

    [Fact]
    public void OutOfFuelTheLastThrowBlocksInputThenTheBlobDiesInSlowMotion()
    {
        Play();
        // At 0.05, one upward swipe empties the tank, and that last throw still launches the blob
        // above speed 2.
        Blob.CurrentMass = 0.05f;
        Swipe(540, 800, 540, 1100);
        Assert.Equal(0, Blob.CurrentMass);
        float speed = Blob.rBody.velocity.y;
        Assert.True(speed > 2);
        // An immediate second swipe adds no push, so the blob is slower than after the throw, and
        // time is not slowed yet.
        Swipe(540, 800, 540, 1100);
        Assert.True(Blob.rBody.velocity.y < speed);
        Assert.Equal(1, Time.timeScale);

        Frames(40);
        // A swipe 40 frames later starts the death at half speed.
        Swipe(540, 800, 540, 1100);
        Assert.Equal(0.5f, Time.timeScale);
        // The end popup must not appear within 100 frames but must appear within 30 more, with
        // time back at normal speed.
        Frames(100);
        Assert.False(UI.EndLevelPopup.activeInHierarchy);
        Frames(30);
        Assert.True(UI.EndLevelPopup.activeInHierarchy);
        Assert.Equal(1, Time.timeScale);
        AssertNoErrors();
    }

    /// <summary>With an empty tank, the last throw and then the swipe that starts the slow-motion death.</summary>
    void StartTheDeathSlowMotion()
    {
        // With zero mass the first swipe is the last throw; the second swipe, 50 frames later,
        // switches time to half speed.
        Blob.CurrentMass = 0;
        Swipe(540, 400, 540, 1200);
        Frames(50);
        Swipe(540, 400, 540, 1200);
        Assert.Equal(0.5f, Time.timeScale);
    }

    /// <summary>
    /// Fuel is found before the slow motion starts. Reaching it during the slow motion must cancel
    /// the death within 130 frames: time returns to normal, no end popup appears, and a swipe
    /// throws the blob up again.
    /// </summary>
    [Fact]
    public void FuelRegainedInTheSlowMotionCancelsTheDeath()
    {
        Play();
        var fuel = Climb(() => Live("MassBonus(Clone)"));
        StartTheDeathSlowMotion();
        Place(fuel.transform.position);
        Frames(130);
        Assert.Equal(1, Time.timeScale);
        Assert.False(UI.EndLevelPopup.activeInHierarchy);
        Swipe(540, 400, 540, 1200);
        Assert.True(Blob.rBody.velocity.y > 5);
    }

    [Fact]
    public void AChestReachedInTheSlowMotionEndsIt()
    {
        Play();
        StartTheDeathSlowMotion();
        Transform fuel = null;
        // The finder also stores, through the captured variable, a fuel pickup lying below the
        // chest. A chest only counts when such a pickup exists, so the blob can refuel on the way
        // to it.
        var chest = Climb(() => Object.FindObjectsOfType<Chest>().FirstOrDefault(c => (fuel = Object.FindObjectsOfType<Transform>()
            .FirstOrDefault(t => t.name == "MassBonus(Clone)" && t.position.y < c.transform.position.y)) != null));
        Place(fuel.position);
        Place(chest.transform.position);
        // Declining the refill closes the chest popup, and time must then run at normal speed.
        Click("RefillNo");
        Frames(10);
        Assert.Equal(1, Time.timeScale);
        Swipe(540, 400, 540, 1200);
        Assert.True(Blob.rBody.velocity.y > 5);
    }

    [Fact]
    public void AChestOpensTheRefillPopupAndPays75TimesItsCounter()
    {
        Play();
        var chest = Climb(() => Object.FindObjectOfType<Chest>());
        float mass = Blob.CurrentMass;
        int coins = PerTryInfo.Coins;
        Place(chest.transform.position);
        Assert.True(UI.RefillPopup.activeInHierarchy);
        // While the refill popup is open, the blob component is disabled.
        Assert.False(Blob.enabled);
        Click("RefillAd");
        Assert.True(WasLogged("Rewarded video ad plays"));
        Assert.True(Blob.enabled);
        // The ad refill adds BaseMass, and the chest pays 75 coins and shows "+75".
        Assert.Equal(mass + Blob.BaseMass, Blob.CurrentMass, 3);
        Assert.Equal(coins + 75, PerTryInfo.Coins);
        Assert.Equal("+75", Text("Message").Trim());
        // A spot at the chest's height on the left edge, used to hold the blob there while the
        // chest's coins burst.
        var spot = new Vector3(-2.9f, chest.transform.position.y, 0);
        int burst = 0;
        // Over 120 frames, records the most ChestCoin objects alive at once and re-places the blob
        // every 20 frames so it stays at that height.
        for (int i = 0; i < 120; i++, Frames(1))
        {
            burst = Math.Max(burst, Object.FindObjectsOfType<ChestCoin>().Length);
            if (i % 20 == 0)
            {
                Place(spot);
            }
        }
        // The burst holds 30 coins, the chest is destroyed afterwards, and one magnet is counted
        // for the try.
        Assert.Equal(30, burst);
        Assert.True(chest == null);
        Assert.Equal(1, PerTryInfo.Magnets);

        // The try's second chest pays 2 × 75 = 150 coins even when the refill is declined, and
        // declining leaves mass unchanged.
        chest = Climb(() => Object.FindObjectOfType<Chest>());
        mass = Blob.CurrentMass;
        coins = PerTryInfo.Coins;
        System.Console.WriteLine($"B y {chest.transform.position.y} dz {BlockManager.Instance.GetDeadZone().transform.position.y} {BlockManager.Instance.GetDeadZone().activeSelf} ");
        Place(chest.transform.position);
        Click("RefillNo");
        Assert.Equal(mass, Blob.CurrentMass, 3);
        Assert.Equal(coins + 150, PerTryInfo.Coins);
        Assert.False(UI.RefillPopup.activeInHierarchy);
        AssertNoErrors();
    }

    [Fact]
    public void TheBackKeyOnTheRefillPopupGoesHomeToAMenuThatPlays()
    {
        Play();
        // Climbs to the first chest and moves the blob onto it.
        Place(Climb(() => Object.FindObjectOfType<Chest>()).transform.position);
        Assert.True(UI.RefillPopup.activeInHierarchy);
        EngineHost.PressKey(KeyCode.Escape);
        Frames(5);
        Assert.False(UI.RefillPopup.activeInHierarchy);
        Click("Play");
        // After the back key leaves the try, no game event must be left over when the menu's Play
        // is pressed again.
        Assert.Null(UI.gameEvent);
    }

    [Fact]
    public void ADiamondAbove1000MetersIsPaidOnce()
    {
        Play();
        // Lifts the topmost section to y = 10000 and places the blob there, so the climb continues
        // from that height.
        var section = Object.FindObjectsOfType<AdaptiveBlock>().OrderBy(b => b.transform.position.y).Last();
        section.transform.position = new Vector3(section.transform.position.x, 10000, 0);
        Place(new Vector3(-2.9f, 10000, 0));
        var diamond = Climb(() => Live("Diamond(Clone)"));
        int wallet = GM.Coins, tryCoins = PerTryInfo.Coins;
        Place(diamond.transform.position);
        // A diamond pays both coin multipliers plus one coin per 700 of reached height, using
        // integer division. At a height of 10350 the extra is 14.
        int paid = Blob.CoinMultiplier + GM.bonusManager.blobStats.CoinMultiplier + (int)Blob.ReachedHeight / 700;
        Assert.Equal(tryCoins + paid, PerTryInfo.Coins);
        // Try coins reach the wallet only on leaving the try. GM.Coins stays unchanged until Home,
        // then gains the whole try's coins exactly once.
        Assert.Equal(wallet, GM.Coins);

        Click("Home");
        Assert.Equal(wallet + tryCoins + paid, GM.Coins);
    }

    [Fact]
    public void AFlameCountsOnceTowardPyro()
    {
        Play();
        // Starting from 9, one flame makes the total 10 and sets PYRO1. Returning home must not
        // count it again, and PYRO2 stays off.
        GM.TotalFlamesCollected = 9;
        Place(Climb(() => Live("MassBonus(Clone)")).transform.position);
        Assert.Equal(10, GM.TotalFlamesCollected);
        Assert.True(GM.PYRO1);
        Click("Home");
        Assert.Equal(10, GM.TotalFlamesCollected);
        Assert.False(GM.PYRO2);
    }

    /// <summary>
    /// Each row sets the medium threshold and asks for 60 sections at one height, leaving out pit
    /// stops. The easiest section picked must be 0 and the hardest must match the row. Height 124
    /// under threshold 125 gives only 0; height 60 over threshold 50 reaches 1.
    /// </summary>
    [Theory]
    [InlineData(125f, 124f, 0)]
    [InlineData(50f, 60f, 1)]
    [InlineData(125f, 300f, 2)]
    [InlineData(125f, 600f, 2)]
    public void SectionsGetHarderFromTheirThresholds(float mediumThreshold, float height, int hardest)
    {
        StartGame();
        var blocks = BlockManager.Instance;
        blocks.MediumDistanceTreshold = mediumThreshold;
        var picked = Enumerable.Range(1, 60).Select(_ => blocks.GetNextBlock(height)).Where(b => b != blocks.PitStop)
            .Select(b => b.GetComponent<AdaptiveBlock>().Difficulty).ToList();
        Assert.Equal(0, picked.Min());
        Assert.Equal(hardest, picked.Max());
    }

    [Fact]
    public void APitStopComesSixteenthAndAtEveryMultipleOfSeventeenFrom34()
    {
        StartGame();
        var blocks = BlockManager.Instance;
        // GetNextBlock counts its calls from StartGame: of 70 calls, the 16th, 34th, 51st and 68th
        // return the pit stop.
        var pitStops = Enumerable.Range(1, 70).Where(_ => blocks.GetNextBlock(0) == blocks.PitStop);
        Assert.Equal(new[] { 16, 34, 51, 68 }, pitStops);
    }
}
