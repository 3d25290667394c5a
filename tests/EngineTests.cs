/*
 * Checks Engine.calculateMoves and Game's move bookkeeping on hand-built boards. The constructor
 * registers 30 checkers whose ids and types match the board layout. Board turns a column map into
 * the 28-column JSON, Moves calls the engine, and Text flattens the result into a string that an
 * assertion can compare. The results show that columns 24 and 25 are the bars for types 0 and 1,
 * and 26 and 27 hold their borne-off checkers. Game and CheckersManager hold static state, which
 * is why test parallelization is turned off.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Engine's rules as the board uses them, on positions laid out as the server sends them:
/// 28 columns of checker ids; checkers 0-14 are type 0 (moving up from column 0), 15-29 type 1.</summary>
public class EngineTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with a fresh list whose
    /// index, id and type agree: ids 0-14 are type 0 and 15-29 are type 1.
    /// </summary>
    public EngineTests()
    {
        CheckersManager.checkerList = new List<CheckerController>();
        for (int i = 0; i < 30; i++)
        {
            var co = new GameObject("checker" + i).AddComponent<CheckerController>();
            co.id = i;
            co.type = i < 15 ? 0 : 1;
            CheckersManager.checkerList.Add(co);
        }
    }

    /// <summary>A board from column → ids; the checkers of neither side that are not placed are
    /// borne off.</summary>
    static JSONObject Board(Dictionary<int, int[]> cols)
    {
        // Any checker the caller did not place goes to its side's borne-off column. TryAdd leaves
        // a caller-given 26 or 27 alone. For {0:[0],23:[15]}, column 26 gets 1..14 and 27 gets
        // 16..29. The caller's dictionary is changed in place.
        var placed = cols.Values.SelectMany(x => x).ToHashSet();
        cols.TryAdd(26, Enumerable.Range(0, 15).Where(i => !placed.Contains(i)).ToArray());
        cols.TryAdd(27, Enumerable.Range(15, 15).Where(i => !placed.Contains(i)).ToArray());
        // Every one of the 28 columns is written, and unlisted ones become "[]", giving e.g.
        // "[[0],[],...,[1,...,14],[16,...,29]]".
        return new JSONObject("[" + string.Join(",", Enumerable.Range(0, 28).Select(i =>
            "[" + string.Join(",", cols.TryGetValue(i, out var ids) ? ids : new int[0]) + "]")) + "]");
    }

    static List<List<Move>> Moves(JSONObject cm, int userType, params int[] dice) =>
        Engine.calculateMoves(cm, dice.ToList(), userType);

    /// <summary>
    /// Packs are separated by spaces and the moves within a pack by '+', each as
    /// id:from&gt;to(die), e.g. "0:0&gt;3(3)+15:3&gt;25(-1)".
    /// </summary>
    static string Text(List<List<Move>> packs) =>
        string.Join(" ", packs.Select(p => string.Join("+", p.Select(m => $"{m.checkerid}:{m.from}>{m.to}({m.dice})"))));

    [Fact]
    public void OrdinaryMovesGoForwardForEachSide()
    {
        var cm = Board(new() { [0] = new[] { 0 }, [23] = new[] { 15 } });
        Assert.Equal("0:0>3(3)", Text(Moves(cm, 0, 3)));
        Assert.Equal("15:23>20(3)", Text(Moves(cm, 1, 3)));
    }

    [Fact]
    public void PointHeldByTwoOpposingCheckersIsClosed()
    {
        // Die 3 would land on the two type-1 checkers at 3, so it yields no pack. Die 4 passes
        // over them to the empty column 4.
        var cm = Board(new() { [0] = new[] { 0 }, [3] = new[] { 15, 16 } });
        Assert.Empty(Moves(cm, 0, 3));
        Assert.Equal("0:0>4(4)", Text(Moves(cm, 0, 4)));
    }

    [Fact]
    public void HittingASingleOpposingCheckerSendsItToTheBar()
    {
        // A hit is one pack of two moves: the mover, then the hit checker sent to its bar with die
        // -1. Type 1 goes 10→0 with a 10 and sends checker 0 to 24.
        var cm = Board(new() { [0] = new[] { 0 }, [3] = new[] { 15 }, [10] = new[] { 16 } });
        Assert.Equal("0:0>3(3)+15:3>25(-1)", Text(Moves(cm, 0, 3)));
        Assert.Equal("16:10>0(10)+0:0>24(-1)", Text(Moves(cm, 1, 10)));
    }

    [Fact]
    public void ACheckerOnTheBarMustEnterFirst()
    {
        // Checker 0 on bar 24 enters at die-1, so a 1 lands on 0. A 2 would land on the closed
        // column 1, and checker 1 at 10 gets no move, so the list is empty. Type 1 enters from 25
        // at 24-die: 3 gives 21.
        var cm = Board(new() { [24] = new[] { 0 }, [10] = new[] { 1 }, [1] = new[] { 15, 16 } });
        Assert.Equal("0:24>0(1)", Text(Moves(cm, 0, 1)));
        Assert.Empty(Moves(cm, 0, 2));
        var cm1 = Board(new() { [25] = new[] { 15 }, [0] = new[] { 0 } });
        Assert.Equal("15:25>21(3)", Text(Moves(cm1, 1, 3)));
    }

    [Fact]
    public void BearingOffTakesTheExactDieOrALargerOneFromTheRearmostChecker()
    {
        // With a 2, checker 1 at 22 reaches 24 exactly and bears off. With a 4, 20+4=24 bears off,
        // and 22 is not offered. With a 6 only the rearmost checker, at 20, may use the larger
        // die.
        var cm = Board(new() { [20] = new[] { 0 }, [22] = new[] { 1 } });
        Assert.Equal("0:20>22(2) 1:22>26(2)", Text(Moves(cm, 0, 2)));
        Assert.Equal("0:20>26(4)", Text(Moves(cm, 0, 4)));
        Assert.Equal("0:20>26(6)", Text(Moves(cm, 0, 6)));
        var cm1 = Board(new() { [3] = new[] { 15 }, [1] = new[] { 16 } });
        // Type 1 mirrors this: 1-2 reaches -1 and bears off, and 3-4 does the same.
        Assert.Equal("16:1>27(2) 15:3>1(2)", Text(Moves(cm1, 1, 2)));
        Assert.Equal("15:3>27(4)", Text(Moves(cm1, 1, 4)));
        Assert.Equal("15:3>27(6)", Text(Moves(cm1, 1, 6)));
    }

    [Fact]
    public void NoBearingOffWhileACheckerIsOutsideHome()
    {
        // Checker 0 at 10 is outside home, so 22+2 may not bear off. For type 1 the checker at 8
        // blocks 3-4 the same way.
        var cm = Board(new() { [10] = new[] { 0 }, [22] = new[] { 1 } });
        Assert.Equal("0:10>12(2)", Text(Moves(cm, 0, 2)));
        var cm1 = Board(new() { [3] = new[] { 15 }, [8] = new[] { 16 } });
        Assert.Equal("16:8>4(4)", Text(Moves(cm1, 1, 4)));
    }

    [Fact]
    public void PlayedThenUndoPlayedRestoresTheBoardAndTheDice()
    {
        var cm = Board(new() { [0] = new[] { 0, 1 }, [3] = new[] { 15 }, [5] = new[] { 16, 17 } });
        string before = cm.ToString();
        Game.cm = cm;
        Game.userType = 0;
        Game.dices = new List<int> { 3, 4 };
        Game.reset();
        int moved = 0;
        Game.onCheckerMoveEvent count = () => moved++;
        Game.onCheckerMove += count;
        try
        {
            // Die 3 from 0 hits the single checker at 3, and the pack with two moves is that hit.
            // Die 4 gives a one-move pack.
            var hit = Game.getMovesPack().First(p => p.Count == 2);
            Game.played(hit);
            // After the hit, checker 1 stays on 0, checker 0 sits on 3, 15 is on bar 25, and the
            // used 3 is removed from Game.dices.
            Assert.Equal("[0]", Game.cm[0].ToString());
            Assert.Equal("[1]", Game.cm[3].ToString());
            Assert.Equal("[15]", Game.cm[25].ToString());
            Assert.Equal(new[] { 4 }, Game.dices);
            Game.undoPlayed();
            Assert.Equal(before, Game.cm.ToString());
            // The dice come back in an order the assertion does not rely on, so they are sorted
            // before comparing.
            Assert.Equal(new[] { 3, 4 }, Game.dices.OrderBy(d => d));
            // One onCheckerMove event is counted between played and undoPlayed. The handler is
            // removed in finally so it does not outlive this test.
            Assert.Equal(2, moved);
        }
        finally { Game.onCheckerMove -= count; }
    }

    [Fact]
    public void MovesPackKeepsOnlyTheFirstMovesThatLeaveTheOtherDiePlayable()
    {
        // 6 first brings checker 0 home, so checker 1 may then bear off with the 2; 2 first leaves
        // it outside home with 23 closed, and the 6 could not be played.
        var cm = Board(new() { [15] = new[] { 0 }, [22] = new[] { 1 }, [23] = new[] { 15, 16 } });
        // getMovesPack takes no arguments and reads Game.cm, Game.userType and Game.dices, so they
        // are set before calling it. userType stays 0 for the second board too.
        Game.cm = cm;
        Game.userType = 0;
        Game.dices = new List<int> { 2, 6 };
        // The engine alone offers both first moves, and only getMovesPack drops 15>17.
        Assert.Equal("0:15>17(2) 0:15>21(6)", Text(Moves(cm, 0, 2, 6)));
        Assert.Equal("0:15>21(6)", Text(Game.getMovesPack()));

        // Of three first moves, 0 onto 1 leaves both checkers before the closed 3 with the 2.
        Game.cm = Board(new() { [0] = new[] { 0 }, [1] = new[] { 1 }, [3] = new[] { 15, 16 } });
        Game.dices = new List<int> { 1, 2 };
        Assert.Equal("0:0>1(1) 1:1>2(1) 0:0>2(2)", Text(Moves(Game.cm, 0, 1, 2)));
        Assert.Equal("1:1>2(1) 0:0>2(2)", Text(Game.getMovesPack()));
    }
}
