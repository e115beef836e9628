/*
 * Tests the revive offer after a death above a reached height of 55, which needs the game's
 * internet check to succeed. A module initializer points the HTTP proxy variables at a loopback
 * port before any test runs. A LocalServer on that port answers every request with an empty 200,
 * so tests that create one are online. The last test has no server, so its request fails and the
 * end popup opens at once. The revive tests cover the reward ad, restored mass, safe platform and
 * dead zone placement, a free first throw, the countdown, and repeating the last throw.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Every test's web request (the game's internet check) goes through a proxy on this machine;
/// without a LocalServer listening there, the request fails and the game is offline.
/// </summary>
public sealed class LocalServer : IDisposable
{
    /// <summary>
    /// The port is chosen once per process, so the proxy variables and every server share it.
    /// </summary>
    public static readonly int Port = FreePort();
    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, Port);

    [ModuleInitializer]
    internal static void UseLocalProxy()
    {
        foreach (string name in new[] { "HTTP_PROXY", "http_proxy" })
        {
            Environment.SetEnvironmentVariable(name, "http://127.0.0.1:" + Port);
        }
        foreach (string name in new[] { "NO_PROXY", "no_proxy" })
        {
            Environment.SetEnvironmentVariable(name, null);
        }
    }

    public LocalServer()
    {
        listener.Start();
        Serve();
    }

    /// <summary>
    /// Started by the constructor with no caller awaiting it. It accepts one connection at a time,
    /// reads header lines up to the blank one, and sends an empty 200 that closes the connection.
    /// Stopping the listener ends the loop through one of the caught exceptions.
    /// </summary>
    async void Serve()
    {
        try
        {
            while (true)
            {
                using var client = await listener.AcceptTcpClientAsync();
                using var stream = client.GetStream();
                var request = new StreamReader(stream);
                while (!string.IsNullOrEmpty(await request.ReadLineAsync()))
                {
                }
                byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                await stream.WriteAsync(answer);
            }
        }
        catch (Exception e) when (e is SocketException || e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
        {
        }
    }

    public void Dispose() => listener.Stop();

    static int FreePort()
    {
        // Binding port 0 lets the system choose a free port, which is read and the probe released.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}

public class ReviveTests : RunTestBase
{
    void DieAbove50Meters()
    {
        // Climb returns null until the height passes 55, and then the blob is left to fall. The
        // loop waits up to 600 frames for it to be deactivated, plus one frame for the next
        // screen.
        Climb(() => Blob.ReachedHeight > 55 ? Blob : null);
        for (int i = 0; i < 600 && Blob.gameObject.activeSelf; i++)
        {
            Frames(1);
        }
        Frames(1);
    }

    [Fact]
    public void AcceptingTheRevivePutsTheBlobBackWithFuelASafePlatformAndImmortality()
    {
        using var server = new LocalServer();
        Play();
        DieAbove50Meters();
        Assert.True(UI.ReviveScreen.activeInHierarchy);
        Assert.Equal("+100", Text("ReviveBonus"));
        // The offer shows a 100-coin bonus and a 5-second countdown.
        Assert.Equal("5", Text("ReviveTimer"));

        // With play time at 8 minutes, accepting must log the rewarded video and neither
        // interstitial message.
        GM.totalPlayTime = TimeSpan.FromMinutes(8);
        float accepted = Time.time;
        Click("ReviveAccept");
        Assert.True(WasLogged("Rewarded video ad plays"));
        Assert.False(WasLogged("Ad is not loaded, not showing Interstitial") || WasLogged("Ad is loaded, showing interstitial"));
        Frames(40);
        Assert.True(Blob.gameObject.activeSelf);
        Assert.Equal(100, PerTryInfo.Coins);
        Assert.Equal(Blob.BaseMass, Blob.CurrentMass);
        // The blob must land 1.7 to 2 units above the safe platform. The dead zone must sit at the
        // platform's height + 2 − 11, so a platform at 60 puts it at 51.
        float safe = Live(KillZone.SafePlatform.name + "(Clone)").transform.position.y;
        Assert.InRange(Blob.transform.position.y - safe, 1.7f, 2f);
        Assert.Equal(safe + 2 - 11, Live("DeadZone(Clone)").transform.position.y, 3);

        // The first swipe after reviving costs no mass, but after 180 frames a swipe does.
        Swipe(540, 800, 540, 1100);
        Assert.Equal(Blob.BaseMass, Blob.CurrentMass);
        Frames(180);
        Swipe(540, 800, 540, 1100);
        Assert.True(Blob.CurrentMass < Blob.BaseMass);
        Assert.False(UI.EndLevelPopup.activeInHierarchy);
        // Waits for the blob to die again. Mid-air time must be at least 3 seconds and at most the
        // time since accepting minus 0.5.
        for (int i = 0; i < 1200 && Blob.gameObject.activeSelf; i++)
        {
            Frames(1);
        }
        Assert.InRange(PerTryInfo.SecondsInMidAir, 3, Time.time - accepted - 0.5f);
        AssertNoErrors();
    }

    [Fact]
    public void ARevivedBlobHasItsLastThrowAgain()
    {
        using var server = new LocalServer();
        Play();
        Climb(() => Blob.ReachedHeight > 55 ? Blob : null);
        // Zero mass plus the drop into the dead zone causes the death. After reviving, the same
        // zero-mass swipe must still launch the blob faster than 2 upward at normal time scale.
        Blob.CurrentMass = 0;
        Swipe(540, 800, 540, 1100);
        Place(Live("DeadZone(Clone)").transform.position);
        for (int i = 0; i < 60 && !UI.ReviveScreen.activeInHierarchy; i++)
        {
            Frames(1);
        }
        Click("ReviveAccept");
        Frames(40);
        Blob.CurrentMass = 0;
        Swipe(540, 800, 540, 1100);
        Assert.Equal(1, Time.timeScale);
        Assert.True(Blob.rBody.velocity.y > 2);
    }

    [Fact]
    public void TheReviveCountdownEndsInTheEndPopup()
    {
        using var server = new LocalServer();
        Play();
        DieAbove50Meters();
        Assert.True(UI.ReviveScreen.activeInHierarchy);
        // After 300 frames the timer reads 1. Eighty more end it, replacing the revive screen with
        // the end popup.
        Frames(300);
        Assert.Equal("1", Text("ReviveTimer"));
        Frames(80);
        Assert.False(UI.ReviveScreen.activeInHierarchy);
        Assert.True(UI.EndLevelPopup.activeInHierarchy);
    }

    [Fact]
    public void OfflineTheEndPopupOpensAtOnce()
    {
        // Without a LocalServer the check fails, so the end popup opens with no revive offer.
        Play();
        DieAbove50Meters();
        Assert.False(UI.ReviveScreen.activeInHierarchy);
        Assert.True(UI.EndLevelPopup.activeInHierarchy);
    }
}
