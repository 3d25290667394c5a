// The host's builders for RouterScene, LoginScene, InternetScene and the dashboard's frame, and the
// overlays that they open.
using UnityEngine;
using UnityEngine.UI;

public static partial class Host
{
    /// <summary>The full-screen cover that scenes fade out on start and in before they leave.</summary>
    static GameObject Cover() => Go("TransitionCover").AddComponent<CoverController>().gameObject;

    /// <summary>An avatar: its picture lives under CircleMask.</summary>
    static GameObject Avatar(string name, GameObject parent)
    {
        var avatar = Go(name, parent);
        Go("CircleMask", avatar).AddComponent<FaceManager>();
        return avatar;
    }

    static void Scene_RouterScene()
    {
        var router = Go("Router");
        router.AddComponent<RouterController>().TransitionCover = Cover();
        router.AddComponent<OverlayRouterAreaController>();
    }

    static void Scene_LoginScene()
    {
        var login = Go("Login");
        var lc = login.AddComponent<LoginController>();
        login.AddComponent<OverlayLoginAreaController>();
        lc.TransitionCover = Cover();
        lc.qm = Go("qm", login).AddComponent<QMarkManager>();
        lc.fbbutton = Go("fbbutton", login).AddComponent<Button>();
        lc.fbbutton.gameObject.AddComponent<_2dxFX_Shiny_Reflect>();
        Go("label", lc.fbbutton.gameObject).AddComponent<TMPro.TextMeshProUGUI>().text = "Facebook";
        lc.fbbutton.onClick.AddListener(lc.facebookConnectClicked);
        lc.Avatar = Avatar("Avatar", login);
    }

    static void Scene_InternetScene()
    {
        Go("Internet").AddComponent<InternetController>().TransitionCover = Cover();
    }

    static GameObject Prefab_OverlayMessageForRouterPrefab() => Overlay<OverlayMessageForRouterController>("OverlayMessageForRouterPrefab");
    static GameObject Prefab_OverlayMessageForLoginPrefab() => Overlay<OverlayMessageForLoginController>("OverlayMessageForLoginPrefab");
    static GameObject Prefab_OverlayUpdatePrefab() => Overlay<OverlayUpdateController>("OverlayUpdatePrefab");

    /// <summary>An overlay prefab: its controller on the root; wrapper, texts and buttons are
    /// blank children made when a copy wakes.</summary>
    static GameObject Overlay<T>(string name) where T : Component
    {
        var g = Go(name);
        g.AddComponent<T>();
        return g;
    }
}
