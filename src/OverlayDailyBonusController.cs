/*
 * Shows the daily bonus panel, rolls the bonus dice and hands off to the coin-earned overlay.
 * build slides the panel in and starts the BonusDiceManager on the same object with the user's two
 * stored dice values. dropped then raises onDailyBonusRevealed, reports the bonus amount to the
 * server and schedules close and the coin overlay. close slides the panel out to p4 and destroys
 * it when the move ends.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OverlayDailyBonusController : MonoBehaviour
{
    /// <summary>
    /// EVENTS 
    /// </summary>
    public delegate void onDailyBonusRevealedEvent();

    /// <summary>
    /// Raised from dropped, right after the two delayed calls are scheduled.
    /// </summary>
    public static event onDailyBonusRevealedEvent onDailyBonusRevealed;

    /// <summary>
    /// PUBLIC VARIABLES
    /// </summary>
    public GameObject wrapper;
    public GameObject background;
    public GameObject cover;

    public GameObject closeButton;
    public TextMeshProUGUI title;

    private GameObject p4;
    private string id;
    /// <summary>
    /// Looked up in Awake on this same GameObject. build needs it to be present.
    /// </summary>
    private BonusDiceManager bdm;

    /// <summary>
    /// METHODS
    /// </summary>

    // awake()
    private void Awake()
    {
        id = "odb" + GameUtils.getRandomString(9, 10);
        bdm = this.gameObject.GetComponent<BonusDiceManager>();
    }

    public void build(OverlayAreaController oac, GameObject p0, GameObject p3, GameObject p4)

    {
        this.p4 = p4;

        cover.SetActive(true);
        // This fade carries no id, unlike the move tween below.
        background.GetComponent<Image>().DOFade(0.7f, 0.5f);

        wrapper.transform.position = new Vector3(p3.transform.position.x, p3.transform.position.y, 0);

        wrapper.transform.DOMove(new Vector3(p0.transform.position.x, p0.transform.position.y, 0), 0.5f, false).SetEase(Ease.OutQuart).SetId(id).OnComplete(enable);
        wrapper.transform.DORotate(new Vector3(10, 10, 10), 0);
        wrapper.transform.DORotate(new Vector3(0, 0, 0), 0.7f).SetEase(Ease.OutBack).SetId(id);

        closeButton.transform.DOScale(2, 0);
        closeButton.transform.DOScale(1, 0.7f).SetEase(Ease.OutBack).SetId(id);

        // Passes this controller and both dice values to the dice manager.
        bdm.play(this, User.dailyBonusDice1, User.dailyBonusDice2);
    }

    /// <summary>
    /// Timeline: close starts at 1.0 s, and its 0.5 s move destroys the panel at about 1.5 s. The
    /// coin overlay opens at 1.6 s, after the panel is gone. The close button is disabled so the
    /// user cannot start a second close.
    /// </summary>
    public void dropped()
    {
       DOVirtual.DelayedCall(1f, new TweenCallback(close));
       DOVirtual.DelayedCall(1.6f, new TweenCallback(openCoinEarned));
       closeButton.GetComponent<Button>().enabled = false;
       onDailyBonusRevealed();

        JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
        j.AddField("type", "dailyBonusReleased");
        // Sends the same User.dailyBonusAmount that the coin overlay later displays.
        j.AddField("bonus", User.dailyBonusAmount);
        NetworkManager.say(j);
    }

    private void openCoinEarned()
    {
        // Opens through the shared overlay controller on DashboardMainController, not through the
        // oac argument passed to build.
        DashboardMainController.oac.openCoinEarned(User.dailyBonusAmount, Localization.get("coin_earned_bottom_dailybonus"));
    }

    private void enable()
    {
        cover.SetActive(false);
    }

    private void disable()
    {
        cover.SetActive(true);
    }

    // close()
    public void close()
    {
        // Blocks input during the exit.
        disable();

        // Only the move tween carries the id; the rotate, scale and fade tweens here are not
        // killed by OnDestroy.
        wrapper.transform.DOMove(p4.transform.position, 0.5f).SetEase(Ease.InCubic).SetId(id).OnComplete(destroyMe);
        wrapper.transform.DORotate(new Vector3(10, 10, 10), 0.5f).SetEase(Ease.OutQuart);

        closeButton.transform.DOScale(0, 0.5f).SetEase(Ease.OutQuart);
        background.GetComponent<Image>().DOFade(0, 0.5f);
    }

    // destroyMe()
    private void destroyMe()
    {
        // Runs when the exit move completes.
        Destroy(this.gameObject);
    }

    private void OnDestroy()
    {
        DOTween.Kill(id);
    }
}
