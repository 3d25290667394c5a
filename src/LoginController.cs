/*
 * Login scene. Awake deletes the stored credentials and disconnects, and Start animates the UI in.
 * An access token then comes either from Facebook login or from polling the desktop auth URL with
 * a random 10-character game code. The token goes to NetworkManager.Connect. On connect the
 * version is checked, the credentials are saved and the router scene loads; a rejection of
 * "err_already" is treated the same way, and any other rejection re-enables the button.
 */
using System;
using System.Security.Cryptography;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using BestHTTP;
using TMPro;

public class LoginController : MonoBehaviour
{
    public GameObject Overlay;
    public GameObject TransitionCover;
    public QMarkManager qm;
    public Button fbbutton;
    public GameObject topArea;
    public GameObject bottomArea;
    public GameObject Avatar;

    private string authkey;
    private string isdebug;
    private string code;

    private OverlayLoginAreaController olac;
    /// <summary>
    /// Counts short poll answers in a row; see OnServerAnswered.
    /// </summary>
    private int counter = 0;

    void Awake()
    {
        NetworkManager.onConnect += onConnected;
        NetworkManager.onAuthRejected += onAuthRejected;
        FBManager.onAccessTokenArrived += onAccessTokenArrived;

        // Generated once per scene load, so every poll in a round sends the same game code.
        code = GameUtils.getRandomString(10, 10);

        SA.Analytics.Google.Manager.Client.SendScreenHit("LoginScene");

        Storage.deletedata("authkey");
        Storage.deletedata("isdebug");
        Storage.save();

        NetworkManager.Disconnect();
    }

    void Start()
    {
        TransitionCover.GetComponent<CoverController>().hide();
        Avatar.transform.DOScale(new Vector3(0, 0, 0), 0.4f).SetId("login").From().SetEase(Ease.OutBounce).SetDelay(0.4f);
        // From() animates each area in from the given offset to where it sits in the scene. Only
        // this tween's completion starts the question-mark animation.
        topArea.transform.DOLocalMoveY(827, 0.6f).SetId("login").From().SetEase(Ease.OutBounce).SetDelay(0.1f).OnComplete(doQM);
        bottomArea.transform.DOLocalMoveY(-833, 0.6f).SetId("login").From().SetEase(Ease.OutBounce).SetDelay(0.2f);
        SoundManagerHook.sm.play("slide");

        olac = gameObject.GetComponent<OverlayLoginAreaController>();
        olac.build(this);

        counter = 0;
    }

    void doQM()
    {
        qm.show(false);
        SoundManagerHook.sm.play("double_tapped");
    }

    /// <summary>
    /// Undoes the disabled look set by facebookConnectClicked and checkForGameCode, and shows the
    /// marker with false instead of true.
    /// </summary>
    public void releaseButton()
    {
        fbbutton.interactable = true;
        fbbutton.gameObject.GetComponent<_2dxFX_Shiny_Reflect>().enabled = true;
        fbbutton.gameObject.transform.Find("label").GetComponent<TextMeshProUGUI>().alpha = 1;

        qm.show(false);
    }

    public void facebookConnectClicked()
    {
        fbbutton.interactable = false;
        fbbutton.gameObject.GetComponent<_2dxFX_Shiny_Reflect>().enabled = false;
        fbbutton.gameObject.transform.Find("label").GetComponent<TextMeshProUGUI>().alpha = 0.2f;

        qm.show(true);

        FBManager.login();
    }

    private void checkForGameCode()
    {
        fbbutton.interactable = false;
        fbbutton.gameObject.GetComponent<_2dxFX_Shiny_Reflect>().enabled = false;
        fbbutton.gameObject.transform.Find("label").GetComponent<TextMeshProUGUI>().alpha = 0.2f;

        qm.show(true);

        HTTPRequest request = new HTTPRequest(new Uri(GameSettings.pack["desktopAuthUrl"].str + "/qcode/"), HTTPMethods.Post, false, false, OnServerAnswered);
        request.AddField("gamecode", code);
        request.Send();
    }

    void OnServerAnswered(HTTPRequest request, HTTPResponse response)
    {
        // A null response means the request failed, and the scene is left for the router scene
        // without retrying.
        if (response == null)
        {
            routeToRouterScene();
            return;
        }
        else
        {
            // After 5 empty answers polling stops and an error is shown, unless this answer carries
            // the token. The counter resets, so a later check starts a new round of 5.
            if(counter>=5 && response.DataAsText.Length <= 10)
            {
                olac.openErrNoAnswer(Localization.get("login_noanswer_title"), Localization.get("login_noanswer_content"));
                counter = 0;
                return;
            }
            else
            {
                string answer = response.DataAsText;
                // Any answer longer than 10 characters is taken as the access token. With the
                // counter at 0 to 4, a short answer raises the counter and polls again 3 s later.
                // So the error appears on the sixth short answer in a row.
                if (answer.Length > 10)
                {
                    accessTokenFound(answer);
                    return;
                }
                else
                {
                    counter++;
                    // The retry carries the "login_cycle" id, so OnDestroy can cancel a poll that
                    // is still pending.
                    DOVirtual.DelayedCall(3, checkForGameCode).SetId("login_cycle");
                }
            }
        }
    }

    void accessTokenFound(string at)
    {
        authkey = at;
        // Tokens from either path connect with isdebug set to "n".
        isdebug = "n";
        NetworkManager.Connect(authkey, isdebug);
    }

    private void onAccessTokenArrived(string at)
    {
        // "cancelled" is a marker meaning the Facebook login was cancelled rather than a token, so
        // the button is simply re-enabled.
        if (at == "cancelled")
        {
            releaseButton();
            return;
        }
        else
            accessTokenFound(at);
    }

    public void onConnected()
    {
        // If the version check fails, the update overlay opens and the credentials are not saved,
        // so the next launch starts logged out again.
        if(!VersionController.check())
        {
            olac.openUpdate();
            return;
        }
        connectionDone();
        routeToRouterScene();
    }

    private void connectionDone()
    {
        qm.hide();
        // Credentials are stored only after the connection is confirmed, since Awake deleted them
        // at scene start.
        Storage.setdata("authkey", authkey);
        Storage.setdata("isdebug", isdebug);
        Storage.save();
    }

    private void routeToRouterScene()
    {
        TransitionCover.GetComponent<CoverController>().show();
        DOVirtual.DelayedCall(0.25f, shiftToRouterScene);
    }

    void shiftToRouterScene()
    {
        SceneManager.LoadScene("RouterScene");
    }

    public void onAuthRejected(string reason)
    {
        // "err_already" counts as a connection that already exists, so it follows the same path as
        // a successful connect.
        if (reason == "err_already")
        {
            connectionDone();
            routeToRouterScene();
        }
        else
        {
            print("problem");
            releaseButton();
        }
    }

    void OnDestroy()
    {
        DOTween.Kill("login_cycle");
        DOTween.Kill("login");
        NetworkManager.onConnect -= onConnected;
        NetworkManager.onAuthRejected -= onAuthRejected;
        FBManager.onAccessTokenArrived -= onAccessTokenArrived;
    }
}
