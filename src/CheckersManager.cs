/*
 * Builds the board's column colliders, point positions and thirty checker objects, then runs each
 * turn. play() fetches the legal move packs from Game, marks the first checker of each pack
 * playable, and hooks EasyTouch tap and drag handlers only while at least one pack exists. A tap
 * picks a pack by die value through getMovesPackIndex. A drag end maps the drop position to a
 * highlighted column and picks the pack whose first move matches. Either path reports the pack
 * through doPlay and calls play() again, until no packs remain and movesFinished shows Done or
 * ends the turn. build must run before play, because it fills the static sizes and lists the other
 * methods read.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using HedgehogTeam.EasyTouch;

public class CheckersManager : MonoBehaviour
{
    /// <summary>
    /// Board measurements filled in by build and read through the class rather than an instance.
    /// </summary>
    public static float CheckerWidth, ColHeight, zipoffset;
    public static float checkerZ = -1.0f;
    public static int MaxCheckerAmountPerColumn;
    public static int CleanCheckerAmountPerColumn = 5;
    public static List<Vector2> PointList;
    /// <summary>
    /// Indexed by checker id: build creates ids 0 to 29 in order, so checkerList[id].id == id, and
    /// repositionCheckers and move packs rely on that.
    /// </summary>
    public static List<CheckerController> checkerList;

    public GameObject Checker0Prefab, Checker1Prefab, CheckerArea;
    public GameObject Points, Cols;
    public GameObject Undo, Done, Double;

    List<BoxCollider2D> colColliderList;
    /// <summary>
    /// Replaced on every play(). Each inner list is one sequence of moves, but only its first move
    /// (checkerid, from, to, dice) is examined here.
    /// </summary>
    List<List<Move>> movesPack;
    BoardController bc;
    HelperManager hm;
    /// <summary>
    /// Starts true because no EasyTouch handlers are subscribed yet; enableCheckers and
    /// disableCheckers keep this flag matching the subscriptions.
    /// </summary>
    bool isCheckersDisabled = true;

    public void build(BoardController bc, HelperManager hm)
    {
        this.hm = hm;
        this.bc = bc;
        CheckerWidth = Checker1Prefab.GetComponent<SpriteRenderer>().bounds.size.x;
        ColHeight = Cols.transform.GetChild(0).GetComponent<BoxCollider2D>().bounds.size.y;
        // Rounds up so a partly fitting checker still counts; e.g. ColHeight 5.2 and CheckerWidth
        // 1.0 give 6.
        MaxCheckerAmountPerColumn = Mathf.CeilToInt(ColHeight / CheckerWidth);
        zipoffset = CheckerWidth * 1.0f / 10.0f;
        createCols();
        createPoints();
        createCheckers();
        // Must follow createCheckers, since repositioning indexes checkerList by id.
        repositionCheckers(true);
        hm.build();
        Undo.GetComponent<UndoController>().build(this);
        Done.GetComponent<DoneController>().build(this);
        Double.GetComponent<DoubleController>().build(this);
    }

    public void play()
    {
        // Clears every flag first so that after the loop below only checkers heading a current
        // pack are playable.
        foreach (CheckerController checker in checkerList)
        {
            checker.setPlayable(false);
        }
        repositionCheckers(false);
        movesPack = Game.getMovesPack();
        if (movesPack.Count > 0)
        {
            foreach (List<Move> mp in movesPack)
            {
                checkerList[mp[0].checkerid].setPlayable(true);
            }
            enableCheckers();
            Done.GetComponent<DoneController>().hide();
        }
        else
        {
            // No legal moves: input is unhooked and the turn goes straight to the Done/end
            // decision.
            disableCheckers();
            movesFinished();
        }

        // Undo is offered only when something has been played this turn and not every checker is
        // collected yet.
        if (Game.savedMovePacks.Count>0 && !Engine.allCheckersCollected(Game.cm,Game.userType))
        {
            Undo.GetComponent<UndoController>().show();
        }
        else
        {
            Undo.GetComponent<UndoController>().hide();
        }
    }

    //Logic
    public void doPlay(int selectedMovePackIndex)
    {
        // Game records the chosen pack, then play() re-queries packs so the next move reflects the
        // new position.
        Game.played(movesPack[selectedMovePackIndex]);
        play();
    }

    void movesFinished()
    {
        // Done waits for confirmation only if moves were made; otherwise the turn ends at once
        // through doneTapped.
        if (Game.savedMovePacks.Count > 0 && !Engine.allCheckersCollected(Game.cm, Game.userType))
        {
            Done.GetComponent<DoneController>().show();
        }
        else
        {
            doneTapped();
        }
    }

    public void doubleTapped()
    {
        SoundManagerHook.sm.play("double_tapped", 1.0f);
        bc.openDoubleArea();
    }

    public void showDoubleButton()
    {
        Double.GetComponent<DoubleController>().show();
    }

    public void hideDoubleButton()
    {
        Double.GetComponent<DoubleController>().hide();
    }

    public void doneTapped()
    {
        SoundManagerHook.sm.play("done_tapped", 1.0f);
        Undo.GetComponent<UndoController>().hide();
        Done.GetComponent<DoneController>().hide();
        bc.onMovesDone();
    }

    public void undoTapped()
    {
        SoundManagerHook.sm.play("undo_tapped", 1.0f);
        // Input is unhooked before undoing; play() re-enables it if the restored position has
        // packs.
        disableCheckers();
        Game.undoPlayed();
        play();
    }

    void enableCheckers()
    {
        // The guard keeps each handler subscribed at most once, so one tap cannot run doPlay twice
        // through duplicate static event subscriptions.
        if (!isCheckersDisabled)
        {
            return;
        }
        isCheckersDisabled = false;
        EasyTouch.On_SimpleTap += onTap;
        EasyTouch.On_DragStart += onDragStart;
        EasyTouch.On_Drag += onDrag;
        EasyTouch.On_DragEnd += onDragEnd;
    }

    void disableCheckers()
    {
        if (isCheckersDisabled)
        {
            return;
        }
        isCheckersDisabled = true;
        EasyTouch.On_SimpleTap -= onTap;
        EasyTouch.On_DragStart -= onDragStart;
        EasyTouch.On_Drag -= onDrag;
        EasyTouch.On_DragEnd -= onDragEnd;
    }

    //Reference given as CC to find out corresponding PackID
    public int getMovesPackIndex(CheckerController co)
    {
        // Result -1 means the checker heads no pack. When the home is filled, an exact-distance
        // die wins first: user type 0 at colid 20 needs 24-20=4, and type 1 at colid 3 needs
        // 3+1=4. Failing that, the pack for this checker with the largest first die is taken. Ties
        // keep the earliest pack because the comparison is strict.
        int packIndex = -1;

        if (Engine.hasHomeFilled(Game.cm, Game.userType))
        {
            int acceptedDice;
            if (Game.userType == 0)
                acceptedDice = (24 - co.colid);
            else
                acceptedDice = co.colid + 1;
            
            for (int i=0; i < movesPack.Count; i++)
            {
                if (movesPack[i][0].checkerid == co.id && acceptedDice == movesPack[i][0].dice)
                {
                    packIndex = i;
                    break;
                }
            }
        }
        
        if(packIndex==-1)
        {
            int maxMovesPackDice = -1;
            for (int i = 0; i < movesPack.Count; i++)
            {
                if (movesPack[i][0].checkerid == co.id && movesPack[i][0].dice > maxMovesPackDice)
                {
                    maxMovesPackDice = movesPack[i][0].dice;
                    packIndex = i;
                }
            }
        }
        return packIndex;
    }

    public void onTap(Gesture gesture)
    {
        foreach (CheckerController checker in checkerList)
        {
            // pickedObject is one object, so at most one checker matches. Checkers still animating
            // are ignored.
            if (checker.playable && !checker.isMoving && gesture.pickedObject == checker.gameObject)
            {
                int packIndex = getMovesPackIndex(checker);
                if (packIndex != -1)
                {
                    doPlay(packIndex);
                }
            }
        }
    }

    public void onDragStart(Gesture gesture)
    {
        foreach (CheckerController checker in checkerList)
        {
            if (checker.playable && gesture.pickedObject == checker.gameObject)
            {
                hoverColumns(checker.id);
            }
        }
    }

    public void onDrag(Gesture gesture)
    {
         foreach (CheckerController checker in checkerList)
         {
             if(checker.playable && gesture.pickedObject==checker.gameObject)
             {
                Vector3 pos = gesture.GetTouchToWorldPoint(gesture.position);
                // Z is fixed at -1 (checkerZ's starting value), in front of the resting checkers.
                checker.gameObject.transform.localPosition = new Vector3(pos.x,pos.y, -1);
             }
         }
    }

    public void onDragEnd(Gesture gesture)
    {
        foreach(CheckerController checker in checkerList)
        {
            if(checker.playable && gesture.pickedObject==checker.gameObject)
            {
                // -1 means the checker was not dropped over a highlighted column, so everything
                // snaps back to its position in Game.cm.
                int col = getCheckersEndedCol(checker);
                if(col!=-1)
                {
                    int movePackIndex = getMovePackIndex(checker.id, checker.colid, col);
                    doPlay(movePackIndex);
                }
                else
                {
                    repositionCheckers(false);
                }
                // Helpers are cleared whether or not a move was made.
                unhoverColumns();                
            }
        }
    }

    //returns the index of the move pack starting with the given move, else -1
    int getMovePackIndex(int checkerid, int from, int to)
    {
        int movePackIndex = -1;
        for (int i = 0; i < movesPack.Count; i++)
        {
            if (movesPack[i][0].checkerid == checkerid && movesPack[i][0].from == from && movesPack[i][0].to == to) {
                movePackIndex = i;
                break;
            }
        }
        return movePackIndex;
    }

    int getCheckersEndedCol(CheckerController co)
    {
        Vector3 checkerCenter = co.gameObject.GetComponent<CircleCollider2D>().bounds.center;
        checkerCenter.z = -0.1f; //this is to fit z of BoxCollider2D
        int col = -1;
        // Only colliders whose column has a helper shown are tested, so drops on unreachable
        // columns yield -1. The list index i is the raw column index, converted with
        // Engine.getNetColId both for the helper lookup and for the returned value.
        for (int i = 0; i < colColliderList.Count; i++)
        {
            if (hm.hasColid(Engine.getNetColId(i)))
            {
                if (colColliderList[i].gameObject.GetComponent<BoxCollider2D>().bounds.Contains(checkerCenter))
                {
                    col = i;
                    break;
                }
            }
        }
        if (col != -1)
            col = Engine.getNetColId(col);
        return col;
    }

    //HelperManager Functions
    void hoverColumns(int checkerid)
    {
        SoundManagerHook.sm.play("helper_show", 1.0f);
        // One helper per pack of this checker, placed at the destination of that pack's first
        // move.
        List<List<Move>> moveList = getMovesPackByCheckerID(checkerid);
        foreach (List<Move> moves in moveList)
        {
            hm.addHelper(moves[0].to);
        }
    }

    void unhoverColumns()
    {
        hm.removeAll();
    }

    List<List<Move>> getMovesPackByCheckerID(int checkerid)
    {
        List<List<Move>> packList = new List<List<Move>>();
        foreach (List<Move> moves in movesPack)
        {
            if(moves[0].checkerid == checkerid)
            {
                packList.Add(moves);
            }
        }
        return packList;
    }

    //Creators
    public void repositionCheckers(bool instant = false)
    {
        // Game.cm is indexed by column, then by stack position, and .n holds the checker id. Ids
        // beyond the created checkers are skipped.
        for (int i = 0; i < Game.cm.Count; i++)
        {
            for (int j = 0; j < Game.cm[i].Count; j++)
            {
                int id = (int)Game.cm[i][j].n;
                if(id<checkerList.Count)
                    checkerList[id].reposition(instant, i, j);
            }
        }
    }

    void createPoints()
    {
        PointList = new List<Vector2>();
        // Reads children p0 to p27 in order, so PointList[i] is the world position of point i.
        for (int i = 0; i < 28; i++)
        {
            PointList.Add(Points.transform.Find("p" + i).position);
        }
    }

    void createCheckers()
    {
        checkerList = new List< CheckerController>();
        // Ids 0 to 14 come from Checker0Prefab with type 0, and ids 15 to 29 from Checker1Prefab
        // with type 1. SetParent with false keeps the prefab's local transform under CheckerArea.
        for (int i = 0; i < 30; i++)
        {
            GameObject checker;
            CheckerController co;
            if (i < 15)
            {
                checker = (GameObject)Instantiate(Checker0Prefab, Vector3.zero, Quaternion.identity);
                co = checker.GetComponent<CheckerController>();
                co.type = 0;
            }
            else
            {
                checker = (GameObject)Instantiate(Checker1Prefab, Vector3.zero, Quaternion.identity);
                co = checker.GetComponent<CheckerController>();
                co.type = 1;
            }
            checker.transform.SetParent(CheckerArea.transform, false);
            co.cm = this;
            co.id = i;
            checkerList.Add(co);
        }
    }

    void createCols()
    {
        colColliderList = new List<BoxCollider2D>();
        // List order follows child order, which getCheckersEndedCol treats as the raw column
        // index.
        for(int i = 0; i < Cols.transform.childCount; i++)
        {
            colColliderList.Add(Cols.transform.GetChild(i).GetComponent<BoxCollider2D>());
        }
    }

    void OnDestroy()
    {
        // EasyTouch events are static, so handlers must be removed or they would keep calling into
        // a destroyed object.
        disableCheckers();
    }

}
