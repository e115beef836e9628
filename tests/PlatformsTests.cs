/*
 * Climbs a real endless run to each special platform kind in turn and sets the blob on it,
 * checking the per-try counter or state change each one causes. Each test is a single run, so
 * counters such as PerTryInfo.Breaks count only the platforms touched here.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PlatformsTests : RunTestBase
{
    [Fact]
    public void FallingStickyTeleportPitStopAndRecordFlagAct()
    {
        StartGame();
        // With the high score at 20, placing the blob at y 20.25 in the first section above 20
        // passes it and shows the record message.
        GM.HighScore = 20;
        Click("Play");
        Frames(10);
        Climb(() => Object.FindObjectsOfType<AdaptiveBlock>().FirstOrDefault(b => b.transform.position.y > 20));
        Place(new Vector3(-2.9f, 20.25f, 0));
        Frames(5);
        Assert.Equal("New record!", Text("Message"));

        var sticky = Climb(() => Platform(PlatformType.stick));
        Place(sticky.transform.position + Vector3.up * 0.5f);
        // A sticky platform holds the blob, so after 30 frames it has sunk less than 0.2 units and
        // one sticky platform is counted.
        float stuckAt = Blob.transform.position.y;
        Frames(30);
        Assert.Equal(1, PerTryInfo.StickyPlatforms);
        Assert.True(stuckAt - Blob.transform.position.y < 0.2f);

        var falling = Platform(PlatformType.falling);
        float fallingAt = falling.transform.position.y;
        Place(falling.transform.position + Vector3.up * 0.5f);
        // Ninety frames after landing, the falling platform has broken once and dropped more than
        // 2 units.
        Frames(90);
        Assert.Equal(1, PerTryInfo.Breaks);
        Assert.True(falling.transform.position.y < fallingAt - 2);

        var teleport = Climb(() => Object.FindObjectOfType<Teleport>());
        Place(teleport.transform.position);
        Assert.Equal(1, PerTryInfo.Teleports);
        // Placing the blob on the teleport moves it at once to within 0.1 of the receiver and
        // counts one teleport.
        Assert.True(Vector3.Distance(Blob.transform.position, teleport.reciever.position) < 0.1f);

        var pitStop = Climb(() => Object.FindObjectOfType<PitStopTrigger>());
        float target = GM.GetTargetHeight();
        Place(pitStop.transform.position);
        // A pit stop raises the target height by 200 and deactivates itself.
        Assert.Equal(target + 200, GM.GetTargetHeight());
        Assert.False(pitStop.gameObject.activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void MovingRegeneratingBounceAndIcePlatformsAct()
    {
        Play();
        var moving = Climb(() => Platform(PlatformType.moving));
        Place(moving.transform.position + Vector3.up * 0.5f);
        float x = Blob.transform.position.x;
        Frames(20);
        // Landing on a moving platform parents the blob to it, so the blob's x changes with the
        // platform over 20 frames.
        Assert.Equal(moving.transform, Blob.transform.parent);
        Assert.NotEqual(x, Blob.transform.position.x);

        var ice = Climb(() => Platform(PlatformType.ice));
        Assert.NotNull(ice.transform.Find("Ice(Clone)"));

        var regenerate = Climb(() => Platform(PlatformType.regenerateHp));
        // Mass is set to 1 first so any regeneration shows as a rise above it.
        Blob.CurrentMass = 1;
        Place(regenerate.transform.position + Vector3.up * 0.5f);
        Assert.True(Blob.CurrentMass > 1);

        var bounce = Climb(() => Platform(PlatformType.bounce));
        Place(bounce.transform.position + Vector3.up * 0.5f);
        Assert.Equal(1, PerTryInfo.Bouncies);
        AssertNoErrors();
    }
}
