// The host's builder for DashboardScene: DashboardMainController with its overlay area and its
// sections, each a DashboardSectionController with an Overlay child and its own controller.
using UnityEngine;

public static partial class Host
{
    /// <summary>A dashboard section: positions p0..p2 are blank children, Overlay blocks it while it moves.</summary>
    static GameObject Section(string name, GameObject parent)
    {
        var section = Go(name, parent);
        Go("Overlay", section);
        section.AddComponent<DashboardSectionController>();
        return section;
    }

    static void Scene_DashboardScene()
    {
        var main = Go("DashboardMain");
        var dmc = main.AddComponent<DashboardMainController>();
        dmc.TransitionCover = Cover();
        dmc.OverlayArea = Go("OverlayArea", main);
        dmc.OverlayArea.AddComponent<OverlayAreaController>();

        dmc.Dashboard = Section("Dashboard", main);
        var dc = dmc.Dashboard.AddComponent<DashboardController>();
        dc.Avatar = Avatar("Avatar", dmc.Dashboard);
        dc.username = Go("username", dmc.Dashboard);
        dc.userCoin = Go("userCoin", dmc.Dashboard);

        dmc.LevelSelect = Section("LevelSelectSection", main);
        dmc.Matching = Section("Matching", main);
        dmc.Shop = Section("Shop", main);
        dmc.Free = Section("Free", main);
        dmc.Settings = Section("Settings", main);
        dmc.Friends = Section("Friends", main);
        dmc.BestPlayers = Section("BestPlayers", main);
    }
}
