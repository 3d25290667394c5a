// The host's builder for DashboardScene: DashboardMainController with its overlay area and its
// sections, each a DashboardSectionController with an Overlay child and its own controller (what the
// other sections show lies under their Canvas, which their controllers turn on and off); and the
// prefabs that the dashboard's scripts load.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Host
{
    /// <summary>A dashboard section: positions p0..p2 are blank children, Overlay blocks it while it moves.</summary>
    static GameObject Section(string name, GameObject parent)
    {
        // The child must be named Overlay, because the Dashboard, Friends and BestPlayers builders
        // look it up by that name with transform.Find after calling this.
        var section = Go(name, parent);
        Go("Overlay", section);
        section.AddComponent<DashboardSectionController>();
        return section;
    }

    /// <summary>
    /// Makes a named child under parent and returns the added component, not the object; callers
    /// take .gameObject when a field wants the object.
    /// </summary>
    static T Ui<T>(string name, GameObject parent) where T : Component => Go(name, parent).AddComponent<T>();

    static GameObject Text(string name, GameObject parent, string text)
    {
        // Returns the object rather than the text component, since CounterManager's number fields
        // are assigned GameObjects.
        var t = Ui<TextMeshProUGUI>(name, parent);
        t.text = text;
        return t.gameObject;
    }

    static GameObject CheckBox(string id, GameObject parent)
    {
        // One string is both the object's name and the controller's id, so darkboardtheme and
        // soundeffects identify each box by either.
        var b = Ui<SettingsCheckBoxController>(id, parent);
        b.id = id;
        return b.gameObject;
    }

    static void Scene_DashboardScene()
    {
        // Each section is a child of DashboardMain and is kept in a field of
        // DashboardMainController; the sections that call back into it get dmc assigned.
        var main = Go("DashboardMain");
        var dmc = main.AddComponent<DashboardMainController>();
        dmc.TransitionCover = Cover();
        dmc.OverlayArea = Go("OverlayArea", main);
        dmc.OverlayArea.AddComponent<OverlayAreaController>();
        main.AddComponent<ExperienceBonusManager>();

        dmc.Dashboard = Section("Dashboard", main);
        var dc = dmc.Dashboard.AddComponent<DashboardController>();
        // This relies on Section having already made the Overlay child; Find returns the first
        // direct child with that name.
        dc.Overlay = dmc.Dashboard.transform.Find("Overlay").gameObject;
        dc.Avatar = Avatar("Avatar", dmc.Dashboard);
        dc.username = Go("username", dmc.Dashboard);
        dc.userCoin = Go("userCoin", dmc.Dashboard);
        // The same ExperienceManager and FlagManager types take type "user" here, while the flag
        // in Matching takes "opponent".
        Ui<ExperienceManager>("userExperience", dmc.Dashboard).type = "user";
        Ui<FlagManager>("userFlag", dmc.Dashboard).type = "user";

        dmc.LevelSelect = Section("LevelSelectSection", main);
        var lsc = dmc.LevelSelect.AddComponent<LevelSelectController>();
        lsc.Canvas = Go("Canvas", dmc.LevelSelect);
        var left = Ui<Button>("buttonLeft", lsc.Canvas);
        // Each lambda captures lsc, and the two buttons differ only in the direction string they
        // pass to go.
        left.onClick.AddListener(() => lsc.go("left"));
        var right = Ui<Button>("buttonRight", lsc.Canvas);
        right.onClick.AddListener(() => lsc.go("right"));
        // The controller keeps the buttons' objects, not their Button components.
        lsc.buttonLeft = left.gameObject;
        lsc.buttonRight = right.gameObject;
        lsc.scrollPanel = Go("ScrollPanel", lsc.Canvas);
        // A canvas's units are about a hundredth of the world's, which the item scaling reckons with.
        lsc.scrollPanel.transform.localScale = new Vector3(0.01f, 0.01f, 1);
        Go("p0", lsc.scrollPanel);
        var spm = lsc.scrollPanel.AddComponent<ScrollPanelManager>();
        spm.lsc = lsc;
        spm.content = Go("Content", lsc.scrollPanel);
        // Loads from the same Prefabs/ path that the board's Asset helper uses, here with the
        // generic Resources.Load.
        spm.LevelItemPrefab = Resources.Load<GameObject>("Prefabs/LevelItemPrefab");

        dmc.Matching = Section("Matching", main);
        var mc = dmc.Matching.AddComponent<MatchingController>();
        mc.dmc = dmc;
        mc.UserAvatar = Avatar("UserAvatar", dmc.Matching);
        mc.OpponentAvatar = Avatar("OpponentAvatar", dmc.Matching);
        mc.opponentLevel = Go("opponentLevel", dmc.Matching);
        // The level text is a label child, while the controller holds only its parent,
        // opponentLevel.
        Ui<TextMeshProUGUI>("label", mc.opponentLevel);
        var flag = Ui<FlagManager>("opponentFlag", dmc.Matching);
        flag.type = "opponent";
        mc.opponentFlag = flag.gameObject;
        mc.qmark = Ui<QMarkManager>("qmark", dmc.Matching).gameObject;
        var counter = Ui<CounterManager>("counter", dmc.Matching);
        // The three counter digits are made with their texts already set to 1, 2 and 3.
        counter.number1 = Text("number1", counter.gameObject, "1");
        counter.number2 = Text("number2", counter.gameObject, "2");
        counter.number3 = Text("number3", counter.gameObject, "3");
        mc.counter = counter.gameObject;

        dmc.Shop = Section("Shop", main);
        // Purchaser sits on the Shop section itself, beside ShopController, rather than on a
        // child.
        dmc.Shop.AddComponent<Purchaser>();
        var shop = dmc.Shop.AddComponent<ShopController>();
        shop.dmc = dmc;
        shop.Canvas = Go("Canvas", dmc.Shop);
        shop.bars = Go("bars", shop.Canvas);
        // Builds six coin bars, bar0 to bar5. Each has a BarActive child, a CheckBox child holding
        // a cap Image, and its own AddCoinBarManager.
        for (int i = 0; i < 6; i++)
        {
            var bar = Go("bar" + i, shop.bars);
            Go("BarActive", bar);
            Ui<Image>("cap", Go("CheckBox", bar));
            bar.AddComponent<AddCoinBarManager>();
        }

        dmc.Free = Section("Free", main);
        var free = dmc.Free.AddComponent<FreeController>();
        free.dmc = dmc;
        free.Canvas = Go("Canvas", dmc.Free);
        Ui<TBonusManager>("DailyBonus", free.Canvas);

        dmc.Settings = Section("Settings", main);
        var sc = dmc.Settings.AddComponent<SettingsController>();
        // Settings reuses the dashboard's cover object, so no second cover is made for it.
        sc.TransitionCover = dmc.TransitionCover;
        sc.Canvas = Go("Canvas", dmc.Settings);
        sc.darkBoardButton = CheckBox("darkboardtheme", sc.Canvas);
        sc.soundEffectsButton = CheckBox("soundeffects", sc.Canvas);

        dmc.Friends = Section("Friends", main);
        var fc = dmc.Friends.AddComponent<FriendsController>();
        fc.dmc = dmc;
        fc.Canvas = Go("Canvas", dmc.Friends);
        fc.Content = Go("Content", fc.Canvas);
        // Friends and BestPlayers build the same Canvas, Content and Overlay tree and differ only
        // in the controller they add.
        fc.Overlay = dmc.Friends.transform.Find("Overlay").gameObject;

        dmc.BestPlayers = Section("BestPlayers", main);
        var bc = dmc.BestPlayers.AddComponent<BestController>();
        bc.dmc = dmc;
        bc.Canvas = Go("Canvas", dmc.BestPlayers);
        bc.Content = Go("Content", bc.Canvas);
        bc.Overlay = dmc.BestPlayers.transform.Find("Overlay").gameObject;
    }

    /// <summary>A level of the carousel: cover and ok fade over it, one of its two buttons shows.</summary>
    static GameObject Prefab_LevelItemPrefab()
    {
        // No button gets a listener here, and LevelItemManager is added after all four children
        // exist.
        var g = Go("LevelItemPrefab");
        Ui<Image>("cover", g);
        Ui<Image>("ok", g);
        Ui<Button>("SelectButton", g);
        Ui<Button>("AddButton", g);
        g.AddComponent<LevelItemManager>();
        return g;
    }

    /// <summary>
    /// These prefabs are only a root with one controller each, the list items included.
    /// </summary>
    static GameObject Prefab_OverlayCoinEarnedPrefab() => Overlay<OverlayCoinEarnedController>("OverlayCoinEarnedPrefab");
    static GameObject Prefab_OverlayMessagePrefab() => Overlay<OverlayMessageController>("OverlayMessagePrefab");
    static GameObject Prefab_OverlayExperienceEarnedPrefab() => Overlay<OverlayExperienceEarnedController>("OverlayExperienceEarnedPrefab");
    static GameObject Prefab_FriendListItemPrefab() => Overlay<FriendListItemController>("FriendListItemPrefab");
    static GameObject Prefab_BestPlayerListItemPrefab() => Overlay<BestPlayerListItemController>("BestPlayerListItemPrefab");

    /// <summary>The daily bonus: its dice (Dice0, Dice1) spin until a finger touches one.</summary>
    static GameObject Prefab_OverlayDailyBonusPrefab()
    {
        var g = Go("OverlayDailyBonusPrefab");
        // Both managers sit on the root, with BonusDiceManager added first.
        g.AddComponent<BonusDiceManager>();
        g.AddComponent<OverlayDailyBonusController>();
        return g;
    }

    static GameObject Prefab_OverlayDMRequestPrefab()
    {
        var g = Go("OverlayDMRequestPrefab");
        // Avatar always puts FaceManager on CircleMask, so this lookup reaches the face that the
        // request controller is given.
        var face = Avatar("avatar", g).transform.Find("CircleMask").GetComponent<FaceManager>();
        g.AddComponent<OverlayDMRequestController>().avatarFace = face;
        return g;
    }
}
