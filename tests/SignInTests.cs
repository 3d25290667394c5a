/*
 * Runs the whole game in this process against the local node server, checking the sign-in and
 * router flows. The constructor calls Play.Server, which returns at once if the server is already
 * running. Each test signs in under its own name, so data folders, devices and tokens do not
 * overlap. Each test ends with Play.Stop so the next start is clean. Text reads a TextMeshPro
 * label found by path.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 2 and 3: the router and the login, against the stand-in server.</summary>
public class SignInTests
{
    public SignInTests() => Play.Server();

    static string Text(string path) => Host.Find(path).GetComponent<TMPro.TextMeshProUGUI>().text;

    [Fact]
    public void FacebookLoginStoresTheCredentialsAndTheRouterReachesTheDashboard()
    {
        Play.SignIn("login");
        Assert.True(Play.InScene("DashboardScene"));
        // Play.Start's default token is "token"+name+ProcessId, and Storage keeps it as given,
        // without the salt.
        Assert.Equal("token" + "login" + System.Environment.ProcessId, Storage.getdata("authkey"));
        Assert.Equal("n", Storage.getdata("isdebug"));
        // The coin label is filled only after a later frame, so frames run until it exists and is
        // non-empty.
        Assert.True(Play.Until(() => Host.Find("Dashboard/userCoin") != null && Text("Dashboard/userCoin") != ""));
        Assert.Equal(User.first_name + " " + User.last_name, Text("Dashboard/username"));
        Assert.Equal(GameUtils.formatUserCoin(User.coins), Text("Dashboard/userCoin"));
        Assert.True(Play.Until(() => Host.Find("Dashboard/Avatar/CircleMask/face").GetComponent<UnityEngine.UI.Image>().sprite != null));

        // The next start goes through the router with the stored credentials.
        Play.Start("login", wipe: false);
        // The data folder is kept, so the stored authkey lets the router reach the dashboard
        // without the login scene.
        Assert.True(Play.InScene("DashboardScene"));
        Assert.Empty(PlayerLoop.Errors);
        Play.Stop();
    }

    [Fact]
    public void ACancelledLoginReleasesTheButton()
    {
        // Set before SignIn so the Facebook press is cancelled. It is cleared in finally so no
        // other test sees it.
        System.Environment.SetEnvironmentVariable("BG_FB_CANCEL", "1");
        try
        {
            Play.SignIn("cancel");
            var button = Host.Find("fbbutton").GetComponent<UnityEngine.UI.Button>();
            // The press disables the button at once, and the cancel must enable it again with its
            // label fully opaque.
            Assert.False(button.interactable);
            Assert.True(Play.Until(() => button.interactable));
            Assert.Equal(1, Host.Find("fbbutton/label").GetComponent<TMPro.TextMeshProUGUI>().alpha);
            Assert.Equal("LoginScene", PlayerLoop.ActiveScene);
            Assert.Null(Storage.getdata("authkey"));
        }
        finally { System.Environment.SetEnvironmentVariable("BG_FB_CANCEL", null); Play.Stop(); }
    }

    [Fact]
    public void ASecondDeviceIsToldTheAccountIsInUseAndGetsInWhenTheOtherIsClosed()
    {
        Play.SignIn("twice");
        Assert.True(Play.InScene("DashboardScene"));
        string token = Storage.getdata("authkey");
        // Stopping closes this game's connection, so the peer on another device becomes the
        // signed-in one.
        Play.Stop();
        using var older = new Peer(token, "another-device");
        Assert.NotNull(older.Id);

        Play.Start("twice", wipe: false);
        // Restarting with the stored credentials meets that connection. The overlay appears here,
        // and the older peer receives overConnected.
        Assert.True(Play.Until(() => Host.Find("OverlayMessageForRouterPrefab") != null));
        var message = Host.Find("OverlayMessageForRouterPrefab");
        Assert.Equal(Localization.get("err_already_title"), message.GetComponent<OverlayMessageForRouterController>().title.text);
        Assert.NotNull(older.Next("overConnected"));
        Host.Press(message, "close", null);
        Assert.True(Play.InScene("DashboardScene"));

        // Now the game here is the older connection: told to leave, it quits.
        using var newer = new Peer(token, "third-device");
        Assert.True(Play.Until(() => PlayerLoop.QuitRequested));
        Play.Stop();
    }

    [Fact]
    public void ADisconnectReturnsToTheRouterWhichWithTheServerDownOpensTheInternetScene()
    {
        Play.SignIn("down");
        Assert.True(Play.InScene("DashboardScene"));
        // Killing the server drops the connection. finally restarts it so later tests have a
        // server.
        Play.StopServer();
        try
        {
            Assert.True(Play.InScene("RouterScene"));
            Assert.True(Play.InScene("InternetScene"));
            Assert.True(Play.InScene("RouterScene"));
        }
        finally { Play.Server(); Play.Stop(); }
    }

    [Fact]
    public void AVersionMismatchOpensTheUpdateOverlay()
    {
        Play.Start("version");
        Assert.True(Play.InScene("LoginScene"));
        // The version is changed after LoginScene loads, so the check at login fails. A further
        // game second shows no scene change and no stored authkey.
        GameSettings.pack.SetField("version", "0.0.1");
        Host.Press(Host.Find("Login"), "facebookConnectClicked", null);
        Assert.True(Play.Until(() => Host.Find("OverlayUpdatePrefab") != null));
        Play.Wait(1);
        Assert.Equal("LoginScene", PlayerLoop.ActiveScene);
        Assert.Null(Storage.getdata("authkey"));
        Play.Stop();
    }
}
