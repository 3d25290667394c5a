using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Jobs 10 to 12: the board, doubling and the result, played from the host's board scene
/// against a second player (a Peer) through the stand-in server. The dice are the server's: moves
/// are picked from what Engine allows.</summary>
public class BoardTests
{
    public BoardTests() => Play.Server();

    static int Me => Game.userType;
    static GameObject Checker(int id) => CheckersManager.checkerList[id].gameObject;
    static string Text(string path) => Host.Find(path).GetComponent<TMPro.TextMeshProUGUI>().text;
    static string Cols(JSONObject cm) => string.Join("|", Enumerable.Range(0, 28).Select(i => string.Join(",", cm[i].list.Select(x => (int)x.n))));
    static int ColOf(int id) => Engine.getColIdByCheckerID(id, Game.cm);

    /// <summary>Signs NAME in, has it and a peer ask for a match at level l1, and opens the board as
    /// the dashboard does once the game is created.</summary>
    static Peer Match(string name)
    {
        Play.SignIn(name);
        Assert.True(Play.InScene("DashboardScene"));
        var peer = new Peer("peer" + name + Environment.ProcessId);
        string old = Game.id;
        var match = new JSONObject(JSONObject.Type.OBJECT);
        match.AddField("type", "match");
        match.AddField("level", "l1");
        NetworkManager.say(match);
        peer.Say("match", "level", "l1");
        Assert.True(Play.Until(() => Game.id != old && Game.state == "created"));
        SceneManager.LoadScene("BoardScene1");
        Assert.True(Play.InScene("BoardScene1"));
        return peer;
    }

    /// <summary>The rest of this player's turn as a person plays it: a checker that can move is
    /// tapped until none can, then Done.</summary>
    static void FinishTurn(bool done = true)
    {
        Assert.True(Play.Until(() => CheckersManager.checkerList.Any(c => c.playable) || !Game.isRoundUser()));
        for (var packs = Game.getMovesPack(); packs.Count > 0 && Game.isRoundUser(); packs = Game.getMovesPack())
        {
            Host.Tap(Checker(packs[0][0].checkerid));
            Play.Wait(0.8f);
        }
        if (done) Host.Tap(Host.Find("Done"));
    }

    /// <summary>Plays turns (this player's by taps, the peer's by passing) until it is the wanted
    /// player's turn with doubling open (from the second turn on).</summary>
    static void TurnOf(Peer peer, bool mine)
    {
        var turn = peer.Next("game", "playing");
        while (((int)turn["roundUser"].n == Me) != mine || turn["doubleAmounts"]["all"].n == 0)
        {
            Assert.True(Play.Until(() => Game.roundUser == (int)turn["roundUser"].n));
            if (Game.isRoundUser())
            {
                if (Game.allAmount != 0) Host.Tap(Host.Find("Dice0"));
                FinishTurn();
            }
            else
            {
                peer.Say("game", "msg", "dicePlayed");
                peer.Say("game", "msg", "movesDone");
            }
            turn = peer.Next("game", "playing");
        }
        Assert.True(Play.Until(() => Game.roundUser == (int)turn["roundUser"].n));
    }

    [Fact]
    public void ATurnIsRolledPlayedByTapAndDragUndoneAndDoneAndTheOpponentsTurnShows()
    {
        using var peer = Match("board");
        TurnOf(peer, mine: false);

        // The opponent's roll lands on its side, its move repositions the checker here.
        int smokes = Host.Find("Board/p2").transform.childCount;
        peer.Say("game", "msg", "dicePlayed");
        Assert.True(Play.Until(() => Host.Find("Board/p2").transform.childCount > smokes));
        var pack = Engine.calculateMoves(Game.cm, Game.dices, 1 - Me).First(p => p.Count == 1);
        var cm = Game.cm.Copy();
        Game.testPlay(pack, cm, new List<int>(Game.dices));
        peer.Say("game", "msg", "checkerPlayed", "cm", cm);
        Assert.True(Play.Until(() => ColOf(pack[0].checkerid) == pack[0].to));
        Play.Wait(1);
        Assert.Equal(CheckersManager.PointList[Engine.getNetColId(pack[0].to)].x, Checker(pack[0].checkerid).transform.position.x);
        peer.Say("game", "msg", "movesDone", "cm", cm);

        // This player's turn: the dice wait for a tap, then the checkers that Engine allows move.
        Assert.Equal(Me, (int)peer.Next("game", "playing")["roundUser"].n);
        Assert.True(Play.Until(() => Game.isRoundUser()));
        Assert.NotEqual(0, Game.allAmount);
        Host.Tap(Host.Find("Dice0"));
        Assert.NotNull(peer.Next("game", "opponentPlayedDice"));
        Assert.True(Play.Until(() => CheckersManager.checkerList.Any(c => c.playable)));
        string before = Cols(Game.cm);
        var dice = Game.dices.OrderBy(d => d).ToList();
        var packs = Game.getMovesPack();
        int id = packs[0][0].checkerid;
        Host.Tap(Checker(id));
        Assert.Contains(ColOf(id), packs.Where(p => p[0].checkerid == id).Select(p => p[0].to));
        Assert.Equal(dice.Count - 1, Game.dices.Count);
        Assert.Equal(Cols(Game.cm), Cols(peer.Next("game", "opponentPlayedChecker")["cm"]));

        // Undo puts the checker and its die back.
        Play.Wait(1);
        Host.Tap(Host.Find("Undo"));
        Assert.Equal(before, Cols(Game.cm));
        Assert.Equal(dice, Game.dices.OrderBy(d => d).ToList());

        // Dropped off the highlighted columns it snaps back; dropped on one it moves there.
        Play.Wait(1);
        var targets = Game.getMovesPack().Where(p => p[0].checkerid == id).Select(p => p[0].to).ToList();
        var place = Checker(id).transform.position;
        int miss = Enumerable.Range(0, 24).First(c => !targets.Contains(c));
        Host.Drag(Checker(id), Host.Find("Col" + miss));
        Assert.Equal(before, Cols(Game.cm));
        Play.Wait(1);
        Assert.Equal(place, Checker(id).transform.position);
        Host.Drag(Checker(id), Host.Find("Col" + targets[0]));
        Assert.Equal(targets[0], ColOf(id));
        Play.Wait(1);
        Assert.Equal(CheckersManager.PointList[Engine.getNetColId(targets[0])].x, Checker(id).transform.position.x);

        // The last move undone and played again at once: Done, just sent away, stands back in place.
        FinishTurn(done: false);
        var doneButton = Host.Find("Done");
        var shown = doneButton.transform.localPosition;
        Host.Tap(Host.Find("Undo"));
        var again = Game.getMovesPack()[0][0];
        Host.Drag(Checker(again.checkerid), Host.Find("Col" + again.to));
        Play.Wait(1);
        Assert.Equal(shown, doneButton.transform.localPosition);
        Assert.Equal(1f, doneButton.GetComponent<SpriteRenderer>().color.a);

        // Done hands the board and the turn to the opponent.
        Host.Tap(doneButton);
        var next = peer.Next("game", "playing");
        Assert.Equal(1 - Me, (int)next["roundUser"].n);
        Assert.Equal(Cols(Game.cm), Cols(next["cm"]));
        Assert.Empty(PlayerLoop.Errors);
        Play.Stop();
    }

    /// <summary>The result box once its stars have landed: its title, coins and star count.</summary>
    static (string title, string coins, int stars) Result()
    {
        Assert.True(Play.InScene("ResultScene"));
        Play.Wait(2);
        var box = Host.Find("OverlayResultPrefab").GetComponent<OverlayResultController>();
        return (box.title.text, box.coins.text, box.StarArea.transform.Cast<Transform>().Count(t => t.name == "StarPrefab"));
    }

    [Fact]
    public void ADoubleIsAwaitedAndAcceptedOnBothSidesAndADeclinedOneLosesTheGame()
    {
        using var peer = Match("double");
        TurnOf(peer, mine: true);
        Assert.True(Host.Find("Double/Double").GetComponent<BoxCollider2D>().enabled);
        Host.Tap(Host.Find("Double/Double"));
        var raise = Host.Find("OverlayRaisePrefab").GetComponent<OverlayRaiseController>();
        Assert.Equal(GameUtils.formatLevelCoin(200), raise.doubleCoinText.GetComponent<TMPro.TextMeshProUGUI>().text);
        Host.Press(raise.gameObject, "buttonDouble", null);
        var request = peer.Next("game", "doubling");
        Assert.Equal("double", request["dtype"].str);
        Assert.Equal(200, (int)request["amounts"]["double"].n);
        Assert.NotNull(Host.Find("Awaiting"));

        // The answer raises the stake on both sides, closes the wait and lets the dice roll.
        peer.Say("game", "msg", "doubleResponse", "dtype", "double");
        Assert.Equal(200, (int)peer.Next("game", "doublingResponse")["levelCoins"].n);
        Assert.True(Play.Until(() => Host.Find("Awaiting") == null));
        Assert.Equal(GameUtils.formatLevelCoin(200), Text("chipsTable"));
        Assert.NotNull(peer.Next("game", "opponentPlayedDice"));
        FinishTurn();

        // The opponent asks for all: both choices are offered; declining gives it the game.
        Assert.Equal(400, (int)peer.Next("game", "playing")["doubleAmounts"]["double"].n);
        peer.Say("game", "msg", "doubleRequest", "dtype", "all");
        Assert.True(Play.Until(() => Host.Find("OverlayRaiseResponsePrefab") != null));
        Assert.NotNull(Host.Find("OverlayRaiseResponsePrefab/All"));
        Host.Press(Host.Find("OverlayRaiseResponsePrefab"), "closeButtonClicked", null);
        var end = peer.Next("game", "gameEnded");
        Assert.Equal(1 - Me, (int)end["winnerUser"].n);
        Assert.Equal(200, (int)end["levelCoins"].n);
        Assert.Equal((Localization.get("result_box_lose_title"), GameUtils.formatUserCoin(4800), 1), Result());

        // Carrying on returns to the dashboard, which shows the interstitial once after a game.
        Assert.Equal("y", Storage.getdata("showAds"));
        Host.Press(Host.Find("OverlayResultPrefab"), "close", null);
        Assert.True(Play.InScene("DashboardScene"));
        Assert.True(Play.Until(() => Storage.getdata("showAds") == "n"));
        Assert.Empty(PlayerLoop.Errors);
        Play.Stop();
    }

    [Fact]
    public void LeavingGivesTheGameToTheOneWhoStayedAndTheSharedResultEndsInItsMessage()
    {
        using var peer = Match("exit");
        Assert.True(Play.Until(() => Game.state == "playing"));
        Host.Tap(Host.Find("buttonExit"));
        Host.Press(Host.Find("OverlayExitPrefab"), "exitButtonClicked", null);
        Assert.NotNull(peer.Next("game", "userLeftTheGame"));
        var end = peer.Next("game", "gameEnded");
        Assert.Equal(1 - Me, (int)end["winnerUser"].n);
        Assert.True(end["aUserLeftTheGame"].b);
        Assert.Equal((Localization.get("result_box_lose_title"), GameUtils.formatUserCoin(4900), 0), Result());

        Host.Press(Host.Find("OverlayResultPrefab"), "share", null);
        Assert.True(Play.Until(() => Host.Find("OverlayMessageForResultPrefab") != null));
        Assert.Equal(Localization.get("share_success_title"), Host.Find("OverlayMessageForResultPrefab").GetComponent<OverlayMessageForResultController>().title.text);
        Assert.True(Play.InScene("DashboardScene"));
        Assert.Empty(PlayerLoop.Errors);
        Play.Stop();
    }

    [Fact]
    public void APlayerWhoReconnectsIsPutBackIntoTheGameWithTheDoubleItWasAskedAndItsTurnFromItsStart()
    {
        using var peer = Match("recover");
        TurnOf(peer, mine: false);
        peer.Say("game", "msg", "doubleRequest", "dtype", "double");
        Assert.True(Play.Until(() => Host.Find("OverlayRaiseResponsePrefab") != null));

        Play.Start("recover", wipe: false);
        Assert.True(Play.InScene("BoardScene1"));
        Assert.True(Play.Until(() => Host.Find("OverlayRaiseResponsePrefab") != null));
        Assert.Null(Host.Find("OverlayRaiseResponsePrefab/All"));
        foreach (var c in CheckersManager.checkerList.Where(c => ColOf(c.id) < 24))
            Assert.Equal(CheckersManager.PointList[Engine.getNetColId(ColOf(c.id))].x, c.transform.position.x);
        Host.Press(Host.Find("OverlayRaiseResponsePrefab"), "buttonDouble", null);
        Assert.Equal(200, (int)peer.Next("game", "doublingResponse")["levelCoins"].n);
        Assert.True(Play.Until(() => Text("chipsTable") == GameUtils.formatLevelCoin(200)));
        peer.Say("game", "msg", "dicePlayed");
        Assert.True(Play.Until(() => Host.Find("Board/p2/SmokePrefab") != null));

        // Back in the middle of its own turn, it plays that turn again from its start with the whole roll.
        peer.Say("game", "msg", "movesDone");
        var turn = peer.Next("game", "playing");
        Assert.True(Play.Until(() => Game.isRoundUser()));
        if (Game.allAmount != 0) Host.Tap(Host.Find("Dice0"));
        Assert.True(Play.Until(() => CheckersManager.checkerList.Any(c => c.playable)));
        Host.Tap(Checker(Game.getMovesPack()[0][0].checkerid));
        Assert.NotEqual(Cols(turn["cm"]), Cols(peer.Next("game", "opponentPlayedChecker")["cm"]));
        Play.Start("recover", wipe: false);
        Assert.True(Play.InScene("BoardScene1"));
        Assert.Equal(Cols(turn["cm"]), Cols(peer.Next("game", "opponentPlayedChecker")["cm"]));
        Assert.Equal(Cols(turn["cm"]), Cols(Game.cm));
        Assert.Equal(turn["dices"].ToString(), Game.dm.ToString());
        FinishTurn();
        Assert.Equal(Cols(Game.cm), Cols(peer.Next("game", "playing")["cm"]));
        Assert.Empty(PlayerLoop.Errors);
        Play.Stop();
    }

    [Fact]
    public void BearingOffTheLastCheckerWinsAGammonWhenTheOpponentHasNoneOff()
    {
        using var peer = Match("bearoff");
        TurnOf(peer, mine: false);
        // The opponent's move leaves this player one checker on its last point and all of its own
        // on one point; nothing judges the opponent's moves.
        int first = Me * 15, last = first + 14;
        var cols = new List<int>[28].Select(_ => new List<int>()).ToArray();
        cols[26 + Me].AddRange(Enumerable.Range(first, 14));
        cols[Me == 0 ? 23 : 0].Add(last);
        cols[Me == 0 ? 12 : 11].AddRange(Enumerable.Range(15 - first, 15));
        var board = new JSONObject("[" + string.Join(",", cols.Select(c => "[" + string.Join(",", c) + "]")) + "]");
        peer.Say("game", "msg", "dicePlayed");
        peer.Say("game", "msg", "checkerPlayed", "cm", board);
        peer.Say("game", "msg", "movesDone", "cm", board);

        Assert.True(Play.Until(() => Game.isRoundUser()));
        Host.Tap(Host.Find("Dice0"));
        Assert.True(Play.Until(() => CheckersManager.checkerList[last].playable));
        Host.Tap(Checker(last));
        var end = peer.Next("game", "gameEnded");
        Assert.Equal(Me, (int)end["winnerUser"].n);
        Assert.True(end["hasWinnerGammon"].b);
        Assert.Equal((Localization.get("result_box_win_title"), GameUtils.formatUserCoin(5200), 3), Result());
        Assert.Empty(PlayerLoop.Errors);
        Play.Stop();
    }
}
