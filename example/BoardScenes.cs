// The host's builders for the board scenes (BoardScene1, BoardScene2 and their _ipad twins: the same
// objects) and the result scene, with the prefabs they instantiate. The board lies at the origin:
// points 0-11 along the top (stacking down), 12-23 along the bottom (stacking up), the bars in the
// middle, the borne-off piles on the right; a column collider spans each point's half of the board.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Host
{
    static void Scene_BoardScene1() => Board();
    static void Scene_BoardScene2() => Board();

    /// <summary>Where point i (0-27) lies as this player sees the board.</summary>
    static Vector3 Point(int i)
    {
        float x(int k) => 6 - k - (k >= 6 ? 1 : 0);
        if (i < 12) return new Vector3(x(i), 4, 0);
        if (i < 24) return new Vector3(x(23 - i), -4, 0);
        return new[] { new Vector3(0, 1.5f, 0), new Vector3(0, -1.5f, 0), new Vector3(7.5f, -4, 0), new Vector3(7.5f, 4, 0) }[i - 24];
    }

    static void Board()
    {
        var board = Go("Board");
        var hm = board.AddComponent<HelperManager>();
        hm.CheckerHelperArea = Go("CheckerHelperArea", board);
        hm.CheckerHelperPrefab = Asset("CheckerHelperPrefab");

        var uac = board.AddComponent<UserAreaController>();
        uac.opponent = TimedAvatar("opponent", board);
        uac.user = TimedAvatar("user", board);
        uac.buttonExit = Go("buttonExit", board).AddComponent<Button>();
        uac.buttonExit.onClick.AddListener(uac.buttonExitClicked);

        var dm = board.AddComponent<DiceManager>();
        dm.Dice0 = Go("Dice0", board);
        dm.Dice1 = Go("Dice1", board);
        dm.Dice0.AddComponent<MeshRenderer>();
        dm.Dice1.AddComponent<MeshRenderer>();
        dm.p1 = Go("p1", board);
        dm.p1.transform.localPosition = new Vector3(3.5f, 0, 0);
        dm.p2 = Go("p2", board);
        dm.p2.transform.localPosition = new Vector3(-3.5f, 0, 0);
        dm.SmokePrefab = Asset("SmokePrefab");
        dm.DiceDiePrefab = Asset("DiceDiePrefab");

        var cm = board.AddComponent<CheckersManager>();
        cm.Checker0Prefab = Asset("Checker0Prefab");
        cm.Checker1Prefab = Asset("Checker1Prefab");
        cm.CheckerArea = Go("CheckerArea", board);
        cm.Points = Go("Points", board);
        for (int i = 0; i < 28; i++) Go("p" + i, cm.Points).transform.localPosition = Point(i);
        // Collider i is drawn at point i, so it stands for the board column Engine maps there: named
        // after that column, a drag onto Col5 drops on column 5.
        cm.Cols = Go("Cols", board);
        for (int i = 0; i < 24; i++)
        {
            var col = Go("Col" + Engine.getNetColId(i), cm.Cols);
            col.transform.localPosition = new Vector3(Point(i).x, i < 12 ? 2.25f : -2.25f, 0);
            col.AddComponent<BoxCollider2D>().size = new Vector2(1, 4.5f);
        }
        cm.Undo = Button2D("Undo", board);
        cm.Undo.AddComponent<UndoController>();
        cm.Done = Button2D("Done", board);
        cm.Done.AddComponent<DoneController>();
        cm.Double = Go("Double", board);
        Button2D("Double", cm.Double);
        Go("Magic", cm.Double).AddComponent<ParticleSystem>();
        cm.Double.AddComponent<DoubleController>();

        var obc = board.AddComponent<OverlayBoardController>();
        OverlayPlaces(board, out obc.area, out obc.p0, out obc.p3, out obc.p4);

        var counter = Go("CounterArea");
        Go("Masker", counter).AddComponent<Image>();
        counter.AddComponent<CounterAreaController>();
        var layer = Go("TransitionLayer");
        Go("Forground", layer).AddComponent<SpriteRenderer>();
        Go("Mask", layer);
        layer.SetActive(false);
        var cam = Go("cam");
        var camera = cam.AddComponent<Camera>();
        cam.AddComponent<CameraManager>();

        // Last, so that the parts it builds in its Awake have woken.
        var bc = board.AddComponent<BoardController>();
        bc.cam = camera;
        bc.TransitionCover = Cover();
        bc.TransitionLayer = layer;
        board.AddComponent<BoardText>();
    }

    /// <summary>A sprite button that EasyTouch picks: SpriteRenderer and BoxCollider2D.</summary>
    static GameObject Button2D(string name, GameObject parent)
    {
        var g = Go(name, parent);
        g.AddComponent<SpriteRenderer>();
        g.AddComponent<BoxCollider2D>();
        return g;
    }

    /// <summary>An overlay area with the places overlays come from (p3), rest at (p0) and leave to (p4).</summary>
    static void OverlayPlaces(GameObject parent, out GameObject area, out GameObject p0, out GameObject p3, out GameObject p4)
    {
        var overlay = Go("Overlay", parent);
        area = Go("area", overlay);
        p0 = Go("p0", overlay);
        p3 = Go("p3", overlay);
        p3.transform.localPosition = new Vector3(-20, 0, 0);
        p4 = Go("p4", overlay);
        p4.transform.localPosition = new Vector3(20, 0, 0);
    }

    /// <summary>A player's avatar with the turn timer's glare: AvatarManager, Glare, GlareWrapper
    /// with GlareParticle, and the FG badges (Flag, Star).</summary>
    static GameObject TimedAvatar(string name, GameObject parent)
    {
        var avatar = Avatar(name, parent);
        var am = avatar.AddComponent<AvatarManager>();
        am.Glare = Go("Glare", avatar);
        am.Glare.AddComponent<Image>();
        am.GlareWrapper = Go("GlareWrapper", avatar);
        Go("GlareParticle", am.GlareWrapper).AddComponent<ParticleSystem>();
        var fg = Go("FG", avatar);
        Go("Flag", fg);
        Go("Star", fg);
        return avatar;
    }

    static GameObject Asset(string name) => (GameObject)Resources.Load("Prefabs/" + name);

    /// <summary>A checker one checker wide (0.9 of a point's width).</summary>
    static GameObject Checker(string name)
    {
        var g = Go(name);
        g.transform.localScale = new Vector3(0.9f, 0.9f, 1);
        g.AddComponent<SpriteRenderer>();
        g.AddComponent<Animator>();
        g.AddComponent<CircleCollider2D>();
        g.AddComponent<CheckerController>();
        return g;
    }

    static GameObject Prefab_Checker0Prefab() => Checker("Checker0Prefab");
    static GameObject Prefab_Checker1Prefab() => Checker("Checker1Prefab");
    static GameObject Prefab_CheckerHelperPrefab() => Go("CheckerHelperPrefab").AddComponent<ParticleSystem>().gameObject;
    static GameObject Prefab_OverlayExitPrefab() => Overlay<OverlayExitController>("OverlayExitPrefab");
    static GameObject Prefab_OverlayRaisePrefab() => Overlay<OverlayRaiseController>("OverlayRaisePrefab");

    static GameObject Prefab_OverlayAwaitingPrefab()
    {
        var g = Overlay<OverlayAwaitingController>("OverlayAwaitingPrefab");
        g.GetComponent<OverlayAwaitingController>().opponentAvatar = TimedAvatar("opponentAvatar", g);
        return g;
    }

    static GameObject Prefab_OverlayRaiseResponsePrefab()
    {
        var g = Overlay<OverlayRaiseResponseController>("OverlayRaiseResponsePrefab");
        g.GetComponent<OverlayRaiseResponseController>().userAvatar = TimedAvatar("userAvatar", g);
        return g;
    }

    static void Scene_ResultScene()
    {
        var result = Go("Result");
        var orac = result.AddComponent<OverlayResultAreaController>();
        OverlayPlaces(result, out orac.area, out orac.p0, out orac.p3, out orac.p4);
        result.AddComponent<ResultController>().TransitionCover = Cover();
    }

    /// <summary>The result box: a slot in StarArea for each star a game can give (up to 3).</summary>
    static GameObject Prefab_OverlayResultPrefab()
    {
        var g = Overlay<OverlayResultController>("OverlayResultPrefab");
        var orc = g.GetComponent<OverlayResultController>();
        orc.StarArea = Go("StarArea", g);
        for (int i = 0; i < 3; i++) Go("slot" + i, orc.StarArea).transform.localPosition = new Vector3(i - 1, 0, 0);
        orc.StarPrefab = Asset("StarPrefab");
        return g;
    }

    static GameObject Prefab_StarPrefab()
    {
        var g = Go("StarPrefab");
        g.AddComponent<Image>();
        Go("Par", g).AddComponent<ParticleSystem>();
        return g;
    }

    static GameObject Prefab_OverlayMessageForResultPrefab() => Overlay<OverlayMessageForResultController>("OverlayMessageForResultPrefab");
}

/// <summary>The renderer's stand-in for the board: names each checker by its id (Checker0 ..
/// Checker29) so a person can tap or drag it, and keeps a text of the dice and of the columns
/// (column: checker ids, the last one on top) for `show`.</summary>
public class BoardText : MonoBehaviour
{
    TMPro.TextMeshProUGUI text;

    void Start()
    {
        foreach (var c in CheckersManager.checkerList) c.gameObject.name = "Checker" + c.id;
        var g = new GameObject("Position");
        g.transform.SetParent(transform, false);
        text = g.AddComponent<TMPro.TextMeshProUGUI>();
    }

    void Update()
    {
        if (Game.cm == null) return;
        var cols = Enumerable.Range(0, Game.cm.Count).Where(i => Game.cm[i].Count > 0)
            .Select(i => i + ":" + string.Join(",", Enumerable.Range(0, Game.cm[i].Count).Select(j => (int)Game.cm[i][j].n)));
        text.text = (Game.isRoundUser() ? "your turn" : "opponent's turn") + ", you play checkers " + (Game.userType == 0 ? "0-14" : "15-29")
            + ", dice " + string.Join(" ", Game.dices) + " | " + string.Join(" ", cols);
    }
}
