/*
 * Shows a finished game's result overlay, then fades to the dashboard. Start builds the overlay
 * area and opens the result with the user's coins and the experience for their side. carryOn shows
 * the cover and loads DashboardScene 0.25 s later. A share answer from FBManager opens a message
 * and carries on 2.5 s after it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// Result scene: shows the game's outcome, then carries on to the dashboard, after sharing the
/// board's screenshot when the player asked for it.
/// </summary>
public class ResultController : MonoBehaviour
{
    public GameObject TransitionCover;

    private OverlayResultAreaController orac;

    void Awake()
    {
        // The event is static, so OnDestroy unsubscribes it again.
        FBManager.onShareGamePhoto += onShareGamePhoto;
    }

    void Start()
    {
        TransitionCover.GetComponent<CoverController>().hide();

        orac = gameObject.GetComponent<OverlayResultAreaController>();
        orac.build(this);

        // winnerUser equals Game.userType only when this player won, which picks winnerxp over
        // loserxp.
        bool iswin = Game.levelResult.winnerUser == Game.userType;
        orac.openResult(User.coins, iswin ? Game.levelResult.winnerxp : Game.levelResult.loserxp, iswin);
    }

    public void carryOn()
    {
        TransitionCover.GetComponent<CoverController>().show();
        DOVirtual.DelayedCall(0.25f, () => { SceneManager.LoadScene("DashboardScene"); }).SetId("result");
    }

    public void doScreenShotShare()
    {
        FBManager.shareGamePhoto(Storage.getdata("authkey"), DashboardMainController.screenshot);
    }

    private void onShareGamePhoto(string result)
    {
        orac.openMessage(Localization.get("share_" + result + "_title"), Localization.get("share_" + result + "_content"));
        DOVirtual.DelayedCall(2.5f, carryOn).SetId("result");
    }

    void OnDestroy()
    {
        DOTween.Kill("result");
        FBManager.onShareGamePhoto -= onShareGamePhoto;
    }
}
