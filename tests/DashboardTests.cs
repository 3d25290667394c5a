/*
 * Drives the dashboard's sections from the outside, through the scenes that Play hosts and the
 * taps and method presses of Host, against the server that the constructor starts. Peers are built
 * first where a test needs history, such as games lost and won, so the coins and experience are
 * already on the server when the tested account signs in. Each test moves between sections through
 * the dashboard's shiftToNewSection and finds pop-ups as children of DashboardMainController.oac.
 * Several tests restart the same account with Play.Start(name, wipe: false) to show that a change
 * outlives the session. Every test checks that PlayerLoop.Errors stayed empty and ends with
 * Play.Stop.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Jobs 4 to 9: the dashboard's sections, through the host's scenes and the stand-in server,
/// a second player as a Peer.</summary>
public class DashboardTests
{
    /// <summary>
    /// xUnit builds a new instance for every test method, so the server is started before each
    /// test.
    /// </summary>
    public DashboardTests() => Play.Server();

    static void SignIn(string name)
    {
        // Signing in is expected to end on the dashboard; the half-second pause gives it play time
        // before the test acts on it.
        Play.SignIn(name);
        Assert.True(Play.InScene("DashboardScene"));
        Play.Wait(0.5f);
    }

    /// <summary>
    /// Calls the named method on the object found at the path, with an optional string argument.
    /// </summary>
    static void Press(string path, string method, string arg = null) => Host.Press(Host.Find(path), method, arg);

    /// <summary>A section's button (or Back); the sections slide for half a second.</summary>
    static void Open(string section)
    {
        // "Back" goes through the same call as a section name, and the 0.6 s wait outlasts the
        // half-second slide.
        Press("DashboardMain", "shiftToNewSection", section);
        Play.Wait(0.6f);
    }

    /// <summary>The overlay of that kind that is open.</summary>
    static T Popup<T>() where T : Component
    {
        T p = null;
        // Polls the overlay container's children in order and takes the first component of type T;
        // the assignment inside the lambda keeps the match so it can be returned, and the
        // assertion fails if Play.Until gives up first.
        Assert.True(Play.Until(() => (p = DashboardMainController.oac.transform.Cast<Transform>()
            .SelectMany(t => t.gameObject.GetComponents<T>()).FirstOrDefault()) != null));
        return p;
    }

    static ScrollPanelManager Levels() => Host.Find("ScrollPanel").GetComponent<ScrollPanelManager>();

    /// <summary>
    /// A carousel item counts as unlocked when its SelectButton is active; the level types come
    /// back in carousel order.
    /// </summary>
    static string[] Unlocked() => Levels().contentItems.Where(i => i.transform.Find("SelectButton").gameObject.activeSelf)
        .Select(i => i.GetComponent<LevelItemManager>().levelType).ToArray();

    /// <summary>A finger on a button of the level in the middle of the carousel.</summary>
    static void TapCentred(string button)
    {
        var spm = Levels();
        // Uses nearestContentItemIndex, so the result depends on where the carousel has settled.
        Host.Tap(spm.contentItems[spm.nearestContentItemIndex].transform.Find(button).gameObject);
    }

    static FriendListItemController Row(Peer friend)
    {
        FriendListItemController row = null;
        // The null-conditional returns null while the friends list is not built yet, so the poll
        // keeps going; each child is expected to hold a FriendListItemController, matched to the
        // peer by fbid.
        Assert.True(Play.Until(() => (row = Host.Find("Friends/Canvas/Content")?.transform.Cast<Transform>()
            .Select(t => t.gameObject.GetComponents<FriendListItemController>()[0]).FirstOrDefault(r => r.fbid == friend.Id)) != null));
        return row;
    }

    /// <summary>Friends, the friend's play button, the level that the carousel settles on.</summary>
    static void Challenge(Peer friend)
    {
        Open("Friends");
        Host.Press(Row(friend).gameObject, "playClicked", null);
        Play.Wait(1);
        TapCentred("SelectButton");
    }

    /// <summary>A second player, signed in (its id read before other events come).</summary>
    static Peer Player(string token)
    {
        var p = new Peer(token);
        // A null id would mean the peer's sign-in did not finish before the test used it.
        Assert.NotNull(p.Id);
        return p;
    }

    /// <summary>Two peers meet at a level and the loser leaves the game, paying the stake.</summary>
    static void Lose(Peer loser, Peer winner, string level)
    {
        loser.Say("match", "level", level);
        winner.Say("match", "level", level);
        // The loser waits for its game to be created before it sends userExit, which makes the
        // exit end a game both are in.
        loser.Next("game", "created");
        loser.Say("game", "msg", "userExit");
        // Waiting for gameEnded on the winner's side means the stake has moved before the test
        // signs in and reads balances.
        winner.Next("game", "gameEnded");
    }

    [Fact]
    public void AnExperienceLevelReachedOpensItsOverlayAndPaysItsCoins()
    {
        // The winner's token is built from "xp" and the process id; the checks after SignIn("xp")
        // depend on it being that same account.
        using (var me = Player("token" + "xp" + System.Environment.ProcessId))
        using (var other = Player("xp-other"))
            for (int i = 0; i < 3; i++) Lose(other, me, "l1");
        SignIn("xp");
        // Three won games give 6 experience points, which the overlay shows as level 2.
        Assert.Equal(6, User.xp);
        var popup = Popup<OverlayExperienceEarnedController>();
        Assert.Equal("2", popup.experienceText.text);
        Assert.Equal("2", Host.Find("Dashboard/userExperience").GetComponent<TextMeshProUGUI>().text);
        Play.Wait(0.6f);
        Host.Press(popup.gameObject, "close", null);
        Assert.Equal(GameUtils.formatUserCoin(2000), Popup<OverlayCoinEarnedController>().coinAmount.GetComponent<TextMeshProUGUI>().text);
        // 5300 is the starting 5000 plus three l1 stakes of 100, the amount a lost l1 game costs
        // in the board tests; the level reward adds 2000.
        Assert.Equal(5300 + 2000, User.coins);
        Assert.Empty(PlayerLoop.Errors);
        // Restarting without wiping shows that the level and the reward were stored, and that the
        // coins are not paid twice.
        Play.Start("xp", wipe: false);
        Assert.True(Play.InScene("DashboardScene"));
        Assert.Equal(2, User.experience);
        Assert.Equal(5300 + 2000, User.coins);
        Play.Stop();
    }

    [Fact]
    public void LevelsUnlockByTheBalanceOrInADirectMatchByTheLowerOneAndLockedOnesLeadToTheShop()
    {
        using var poor = Player("levels-poor");
        using var rich = Player("levels-rich");
        Lose(poor, rich, "l3");
        // Starting from 5000, losing the l3 stake of 2500 leaves the poor player with 2000 after
        // the l2 loss, so that loss costs 500.
        Lose(poor, rich, "l2");
        SignIn("levels");
        Open("LevelSelect");
        Play.Wait(0.5f);
        Assert.Equal(new[] { "l1", "l2", "l3" }, Unlocked());
        // The carousel centres on the highest unlocked level, index 2 for l3.
        Assert.Equal(2, Levels().nearestContentItemIndex);
        Assert.StartsWith("<sprite=4>", Levels().contentItems[3].GetComponent<LevelItemManager>().levelNameText.text);

        // The right arrow moves the carousel onto the first locked level, index 3.
        Host.Tap(Host.Find("buttonRight"));
        Play.Wait(1);
        Assert.Equal(3, Levels().nearestContentItemIndex);
        // A locked level's AddButton leads to the shop, which replaces the level selection.
        TapCentred("AddButton");
        Play.Wait(0.6f);
        Assert.NotNull(Host.Find("Shop/Canvas"));
        Assert.Null(Host.Find("LevelSelectSection/Canvas"));

        // The friend has 2000 coins left.
        Open("Friends");
        Host.Press(Row(poor).gameObject, "playClicked", null);
        Play.Wait(1);
        // In a direct match the levels are capped by the lower balance: 2000 pays for l2 but not
        // for l3, and the carousel centres on l2 at index 1.
        Assert.Equal(new[] { "l1", "l2" }, Unlocked());
        Assert.Equal(1, Levels().nearestContentItemIndex);
        Assert.Empty(PlayerLoop.Errors);
        Play.Stop();
    }

    [Fact]
    public void ARandomMatchPairsTwoPlayersCountsDownAndLoadsTheBoard()
    {
        using var peer = Player("match-peer");
        SignIn("match");
        Open("LevelSelect");
        Play.Wait(0.5f);
        // With 5000 coins the carousel settles on l3, so the peer asks for l3 to be paired with
        // this player.
        TapCentred("SelectButton");
        peer.Say("match", "level", "l3");
        var game = peer.Next("game", "created");
        Assert.Equal(User.facebook_id, game["opponentProfile"]["facebook_id"].str);
        // The created game carries the level's stake of 2500 and its time of 25.
        Assert.Equal(2500, (int)game["level"]["coins"].n);
        Assert.Equal(25, (int)game["level"]["time"].n);
        Assert.True(Play.Until(() => Host.Find("Matching/Title").GetComponent<TextMeshProUGUI>().text == Localization.get("get_ready")));
        Assert.Equal(peer.Id, Game.opponent.facebook_id);
        // The countdown's first number fading in shows the count has begun before the board scene
        // is expected.
        Assert.True(Play.Until(() => Host.Find("counter/number1").GetComponent<TextMeshProUGUI>().alpha > 0));
        Assert.Empty(PlayerLoop.Errors);
        Assert.True(Play.InScene("BoardScene1"));
        peer.Next("game", "playing");
        Play.Stop();
    }

    [Fact]
    public void AChallengedFriendDeclinesOrAcceptsAndTheGameStartsOnTheChosenBoard()
    {
        using var friend = Player("direct-friend");
        SignIn("direct");
        Challenge(friend);
        var request = friend.Next("dmRequest");
        // The challenge uses the level the carousel settled on, l3 for a 5000 balance.
        Assert.Equal("l3", request["level"].str);
        Assert.Equal(User.facebook_id, request["opponent"]["facebook_id"].str);
        friend.Say("dmRequestDeclined", "dmrequestid", request["dmrequestid"].str);
        Assert.Equal(Localization.get("dmDeclinedTitle"), Popup<OverlayMessageController>().title.text);
        Play.Wait(0.6f);
        // After the decline the player is left on the friends section.
        Assert.NotNull(Host.Find("Friends/Canvas"));

        Open("Settings");
        // With the dark board theme switched on, the accepted game opens BoardScene2 instead of
        // BoardScene1.
        Press("darkboardtheme", "clicked");
        Challenge(friend);
        request = friend.Next("dmRequest");
        friend.Say("dmRequestAccepted", "dmrequestid", request["dmrequestid"].str);
        Assert.Equal(User.facebook_id, friend.Next("game", "created")["opponentProfile"]["facebook_id"].str);
        Assert.Empty(PlayerLoop.Errors);
        Assert.True(Play.InScene("BoardScene2"));
        Play.Stop();
    }

    [Fact]
    public void AnIncomingRequestClosedIsDeclinedWithdrawnEndsAtTheDashboardAndAcceptedStartsTheGame()
    {
        using var friend = Player("incoming-friend");
        SignIn("incoming");
        friend.Say("directmatch", "level", "l2", "opponentfbid", User.facebook_id);
        var request = Popup<OverlayDMRequestController>();
        Assert.Equal(Localization.get("l2"), request.levelname.text);
        // The request's title must contain the friend's id from its twelfth character on.
        Assert.Contains(friend.Id.Substring(11), request.title.text);
        Play.Wait(0.6f);
        Host.Press(request.gameObject, "close", null);
        // Closing the request without an answer sends a decline to the friend and clears the
        // stored request.
        friend.Next("dmRequestDeclined");
        Assert.Null(Game.dmrequestData);

        friend.Say("directmatch", "level", "l2", "opponentfbid", User.facebook_id);
        request = Popup<OverlayDMRequestController>();
        // The withdrawal comes before the accept, so accepting ends in the gave-up message and no
        // game.
        friend.Say("abortDirectMatching");
        Play.Wait(0.6f);
        Host.Press(request.gameObject, "acceptClicked", null);
        Assert.Equal(Localization.get("requestOwnerGaveUpTitle"), Popup<OverlayMessageController>().title.text);
        Play.Wait(0.6f);
        // The failed accept leaves no accepted direct match standing for the next request.
        Assert.False(User.hasDirectMatchAccepted);

        friend.Say("directmatch", "level", "l2", "opponentfbid", User.facebook_id);
        request = Popup<OverlayDMRequestController>();
        Play.Wait(0.6f);
        Host.Press(request.gameObject, "acceptClicked", null);
        Assert.Equal(User.facebook_id, friend.Next("game", "created")["opponentProfile"]["facebook_id"].str);
        Assert.Empty(PlayerLoop.Errors);
        Assert.True(Play.InScene("BoardScene1"));
        Play.Stop();
    }

    [Fact]
    public void LeavingTheMatchingWithdrawsTheRequestAndAFriendWhoStartedAGameIsNotAsked()
    {
        using var friend = Player("leave-friend");
        using var other = Player("leave-other");
        SignIn("leave");
        Challenge(friend);
        friend.Next("dmRequest");
        Open("Back");
        // Backing out of the matching screen withdraws the challenge on the friend's side.
        friend.Next("dmRequestOwnerGaveUp");
        Assert.NotNull(Host.Find("Friends/Canvas"));

        Open("Dashboard");
        Open("LevelSelect");
        Play.Wait(0.5f);
        TapCentred("SelectButton");
        // The random matching is left running for 2.5 s and then abandoned before the friend is
        // challenged.
        Play.Wait(2.5f);
        Open("Back");
        Challenge(friend);
        other.Say("match", "level", "l3");
        friend.Say("match", "level", "l3");
        // The friend is paired with the other player in a random match, so the pending challenge
        // is answered as declined with the friend busy in a game.
        Assert.Equal(other.Id, friend.Next("game", "created")["opponentProfile"]["facebook_id"].str);
        Assert.Equal(Localization.get("dmDeclinedOpponentGamingTitle"), Popup<OverlayMessageController>().title.text);
        Play.Wait(0.6f);
        Assert.NotNull(Host.Find("Friends/Canvas"));
        Assert.Empty(PlayerLoop.Errors);
        Play.Stop();
    }

    [Fact]
    public void AnUnpaidPurchaseEndsInTheTransactionErrorAndAnApprovedOneIsCredited()
    {
        SignIn("shop");
        Open("Shop");
        // Without an approval the first purchase is declined; the flow passes through the router
        // scene, then returns to the dashboard with the error.
        Press("Shop", "buyClicked");
        Assert.True(Play.InScene("RouterScene"));
        Assert.True(Play.InScene("DashboardScene"));
        var message = Popup<OverlayMessageController>();
        Assert.Equal(Localization.get("transactionErrorTitle"), message.title.text);
        Assert.Contains("PaymentDeclined", message.content.text);

        Open("Shop");
        // Opening the shop with "1" selects the second pack, whose purchase credits 16500.
        Press("Shop", "open", "1");
        // Approves only the purchase that follows.
        UnityPurchasing.ApproveNextPurchaseForTest();
        Press("Shop", "buyClicked");
        Assert.True(Play.InScene("RouterScene"));
        Assert.True(Play.InScene("DashboardScene"));
        Assert.Equal(GameUtils.formatUserCoin(16500), Popup<OverlayCoinEarnedController>().coinAmount.GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(5000 + 16500, User.coins);
        Assert.Empty(PlayerLoop.Errors);
        Play.Start("shop", wipe: false);
        Assert.True(Play.InScene("DashboardScene"));
        Assert.Equal(5000 + 16500, User.coins);
        Play.Stop();
    }

    [Fact]
    public void TheDailyBonusRollsTheDiceCreditsItsCoinsAndThenMustWait()
    {
        SignIn("daily");
        int bonus = User.dailyBonusAmount;
        // The bonus is the sum of the two dice times 100; dice of 3 and 5 would give 800.
        Assert.Equal((User.dailyBonusDice1 + User.dailyBonusDice2) * 100, bonus);
        Open("Free");
        // Off the origin, as a canvas is: the pop-ups come to rest at p0 all the same.
        DashboardMainController.oac.transform.position = new Vector3(5, 3, 0);
        Press("Free", "buttonDailyBonusClicked");
        Assert.True(Play.Until(() => Host.Find("Dice0") != null));
        Play.Wait(0.6f);
        Host.Tap(Host.Find("Dice0"));
        var popup = Popup<OverlayCoinEarnedController>();
        Assert.Equal(GameUtils.formatUserCoin(bonus), popup.coinAmount.GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(5000 + bonus, User.coins);
        Play.Wait(0.6f);
        Assert.Equal(DashboardMainController.oac.p0.transform.position, popup.wrapper.transform.position);

        // A second claim in the same session is refused with the wait message.
        Press("Free", "buttonDailyBonusClicked");
        Assert.Equal(Localization.get("bonus_wait"), Popup<OverlayMessageController>().content.text);
        Assert.Empty(PlayerLoop.Errors);
        Play.Start("daily", wipe: false);
        Assert.True(Play.InScene("DashboardScene"));
        Assert.Equal(5000 + bonus, User.coins);
        // The stored bonus time is non-zero after the restart, which is what keeps the claim
        // blocked.
        Assert.NotEqual(0, User.tbonustime);
        Play.Stop();
    }

    [Fact]
    public void AWatchedVideoIsCreditedAfterTheRouterUpToTheDailyCount()
    {
        SignIn("video");
        for (int i = 1; i <= 6; i++)
        {
            Open("Free");
            Press("Free", "buttonVideoBonusClicked");
            Assert.True(Play.InScene("RouterScene"));
            Assert.True(Play.InScene("DashboardScene"));
            // Only the first five videos pay, 250 coins each; the sixth pass through the router
            // ends in the message that the daily count is used up.
            if (i < 6)
                Assert.Equal(GameUtils.formatUserCoin(250), Popup<OverlayCoinEarnedController>().coinAmount.GetComponent<TextMeshProUGUI>().text);
        }
        Assert.Equal(Localization.get("videoRewardOverTitle"), Popup<OverlayMessageController>().title.text);
        // Five rewards of 250 on top of 5000 make 6250.
        Assert.Equal(5000 + 5 * 250, User.coins);
        Assert.Empty(PlayerLoop.Errors);
        Play.Stop();
    }

    [Fact]
    public void SettingsAreStoredAndAppliedAndLogoutEndsInTheLoginWithoutCredentials()
    {
        SignIn("settings");
        Open("Settings");
        var dark = Host.Find("darkboardtheme").GetComponent<SettingsCheckBoxController>();
        var sound = Host.Find("soundeffects").GetComponent<SettingsCheckBoxController>();
        Assert.False(dark.state);
        Assert.True(sound.state);
        Press("darkboardtheme", "clicked");
        Press("soundeffects", "clicked");
        // Settings are read back from the account's data.json under Play.Root, in the folder named
        // after the sign-in name.
        var file = Path.Combine(Play.Root, "settings", "Resources", "data.json");
        var data = new JSONObject(File.ReadAllText(file));
        Assert.Equal("y", data["darkBoardThemeState"].str);
        Assert.Equal("n", data["soundEffectsState"].str);
        // Turning off sound effects mutes the effects at once, not only in the stored file.
        Assert.True(SoundManager.muteFX);
        Open("Back");
        Open("Settings");
        Assert.True(dark.state);
        Assert.False(sound.state);

        Press("Settings", "logoutClicked");
        Assert.True(Play.InScene("LoginScene"));
        // Logging out removes the stored authkey, so the next start has no credentials.
        Assert.False(new JSONObject(File.ReadAllText(file)).HasField("authkey"));
        Assert.Empty(PlayerLoop.Errors);
        Play.Stop();
    }

    [Fact]
    public void OnlineFriendsAreListedPlayableIfTheyCanPayAndBestPlayersRichestFirst()
    {
        using var broke = Player("list-broke");
        using var winner = Player("list-winner");
        Lose(broke, winner, "l3");
        // Two lost l3 games take the broke player from 5000 to 0 and bring the winner to 10000.
        Lose(broke, winner, "l3");
        SignIn("list");
        // A friend list that could not be fetched is fetched again on the next visit.
        System.Environment.SetEnvironmentVariable("BG_GRAPH_URL", "http://127.0.0.1:1");
        Open("Friends");
        Assert.True(Play.Until(() => !FBManager.hasFriendsFetching));
        System.Environment.SetEnvironmentVariable("BG_GRAPH_URL", "http://127.0.0.1:" + Play.Port);
        Open("Back");
        Open("Friends");
        // A friend who cannot pay for the cheapest level gets no play button.
        Assert.False(Row(broke).buttonPlay.gameObject.activeSelf);
        Assert.True(Row(winner).buttonPlay.gameObject.activeSelf);
        Assert.Equal(GameUtils.formatUserCoin(10000), Row(winner).coinsText.text);

        Open("BestPlayers");
        Assert.True(Play.Until(() => Host.Find("BestPlayers/Canvas/Content")?.transform.childCount > 2));
        var rows = Host.Find("BestPlayers/Canvas/Content").transform.Cast<Transform>()
            .Select(t => t.gameObject.GetComponents<BestPlayerListItemController>()[0]).ToList();
        var ids = rows.Select(r => r.fbid).ToList();
        // The ranking is by coins: the winner's 10000 comes before this player's 5000, and that
        // comes before the broke player's 0.
        Assert.True(ids.IndexOf(winner.Id) < ids.IndexOf(User.facebook_id) && ids.IndexOf(User.facebook_id) < ids.IndexOf(broke.Id));
        Assert.Equal(Friends.list.OrderByDescending(f => f.coins).Select(f => f.facebook_id), ids);
        // The first row's counter shows rank 1.
        Assert.Equal("1", rows[0].counterText.text);
        Assert.Empty(PlayerLoop.Errors);
        Play.Stop();
    }
}
