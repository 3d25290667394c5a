using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// Routes a start or a return: stored credentials connect to the server, none lead to login. The
/// server's posture leads to the dashboard, or a recovered game to the board.
/// </summary>
public class RouterController : MonoBehaviour
{
    public GameObject TransitionCover;

    private OverlayRouterAreaController orac;

    void Awake()
    {
        NetworkManager.onConnect += onConnected;
        NetworkManager.onAuthRejected += onAuthRejected;
        NetworkManager.onServer += onServer;
        NetworkManager.onServerError += onServerError;
    }

    void Start()
    {
        TransitionCover.GetComponent<CoverController>().hide();

        orac = gameObject.GetComponent<OverlayRouterAreaController>();
        orac.build(this);

        connect();
    }

    private void connect()
    {
        if (Storage.getdata("authkey") == null)
        {
            shiftTo("LoginScene");
            return;
        }
        NetworkManager.Connect(Storage.getdata("authkey"), Storage.getdata("isdebug"));
    }

    /// <summary>
    /// Connects again after a short wait, once the other device has been told to leave.
    /// </summary>
    public void waitAndReconnect()
    {
        DOVirtual.DelayedCall(1f, connect).SetId("router");
    }

    private void onConnected()
    {
        if (!VersionController.check())
        {
            shiftTo("LoginScene");
        }
    }

    private void onServer(string type)
    {
        // A user in a running game gets the recovered game right after the posture.
        if (type == "postureArrived" && User.state != "gaming")
        {
            shiftTo("DashboardScene");
        }
        else if (type == "recoverTheGame")
        {
            string scene = Storage.getdata("darkBoardThemeState") == "n" ? "BoardScene1" : "BoardScene2";
            shiftTo(GameUtils.isIpad() ? scene + "_ipad" : scene);
        }
    }

    private void onAuthRejected(string reason)
    {
        if (reason == "err_already")
        {
            orac.openErrAlreadyMessage(Localization.get("err_already_title"), Localization.get("err_already_content"));
        }
        else
        {
            shiftTo("LoginScene");
        }
    }

    private void onServerError(string type)
    {
        shiftTo("InternetScene");
    }

    private void shiftTo(string scene)
    {
        TransitionCover.GetComponent<CoverController>().show();
        DOVirtual.DelayedCall(0.25f, () => { SceneManager.LoadScene(scene); }).SetId("router");
    }

    void OnDestroy()
    {
        DOTween.Kill("router");
        NetworkManager.onConnect -= onConnected;
        NetworkManager.onAuthRejected -= onAuthRejected;
        NetworkManager.onServer -= onServer;
        NetworkManager.onServerError -= onServerError;
    }
}
