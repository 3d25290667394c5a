/*
 * Shows how much experience the player earned, then hands off to a coin-earned overlay for the
 * coins that go with it. build sets the text, punches the icon with a sound, slides the panel in,
 * writes User.experience, raises onExperienceChanged and tells the server. Closing slides the
 * panel to p4, and destroyMe opens the coin overlay with the stored coinAmount before destroying
 * the panel. updateAll lets other code raise the same change event.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OverlayExperienceEarnedController : MonoBehaviour
{
    /// <summary>
    /// EVENTS 
    /// </summary>
    public delegate void onExperienceUpdatedEvent();

    /// <summary>
    /// Raised by build and by updateAll.
    /// </summary>
    public static event onExperienceUpdatedEvent onExperienceChanged;

    /// <summary>
    /// PUBLIC VARIABLES
    /// </summary>
    public GameObject wrapper;
    public GameObject background;
    public GameObject cover;

    public GameObject closeButton;
    public GameObject icon;
    public TextMeshProUGUI experienceText;

    private GameObject p4;
    private OverlayAreaController oac;
    private string id;
    /// <summary>
    /// Saved in build and used only when destroyMe opens the coin overlay.
    /// </summary>
    private int coinAmount;

    /// <summary>
    /// METHODS
    /// </summary>

    // awake()
    private void Awake()
    {
        id = "oee" + GameUtils.getRandomString(9, 10);
    }

    /// <summary>
    /// Raises the change event without changing User.experience.
    /// </summary>
    public static void updateAll()
    {
        onExperienceChanged();
    }

    public void build(OverlayAreaController oac, GameObject p0, GameObject p3, GameObject p4, int experienceAmount, int coinAmount)
    {
        this.p4 = p4;
        this.coinAmount = coinAmount;

        experienceText.text = experienceAmount.ToString();

        // Punch of 0.5 on each axis over 0.4 s, with 10 vibrations and elasticity 1, after a 0.2 s
        // delay. OnStart fires after the delay, so the cash sound matches the punch.
        icon.transform.DOPunchScale(new Vector3(0.5f, 0.5f, 0.5f), 0.4f, 10, 1).SetId(id).SetDelay(0.2f).OnStart(punchStart);

        cover.SetActive(true);
        background.GetComponent<Image>().DOFade(0.7f, 0.5f).SetId(id);

        wrapper.transform.position = new Vector3(p3.transform.position.x, p3.transform.position.y, 0);

        wrapper.transform.DOMove(new Vector3(p0.transform.position.x, p0.transform.position.y, 0), 0.5f, false).SetEase(Ease.OutQuart).SetId(id).OnComplete(enable);
        wrapper.transform.DORotate(new Vector3(10, 10, 10), 0);
        wrapper.transform.DORotate(new Vector3(0, 0, 0), 0.7f).SetEase(Ease.OutBack).SetId(id);

        closeButton.transform.DOScale(2, 0);
        closeButton.transform.DOScale(1, 0.7f).SetEase(Ease.OutBack).SetId(id);

        // Assignment, not addition: experienceAmount is taken as the new total, and the event
        // handlers read it.
        User.experience = experienceAmount;
        onExperienceChanged();

        JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
        j.AddField("type", "experienceEarnedReleased");
        NetworkManager.say(j);
    }

    private void punchStart()
    {
        SoundManagerHook.sm.play("cash", 1f);
    }

    public void shareClicked()
    {
        // Shares the total that build stored.
        FBManager.shareExperience(User.experience.ToString());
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
        disable();
        
        wrapper.transform.DOMove(p4.transform.position, 0.5f).SetEase(Ease.InCubic).SetId(id).OnComplete(destroyMe);
        wrapper.transform.DORotate(new Vector3(10, 10, 10), 0.5f).SetEase(Ease.OutQuart).SetId(id);

        closeButton.transform.DOScale(0, 0.5f).SetEase(Ease.OutQuart).SetId(id);
        background.GetComponent<Image>().DOFade(0, 0.5f).SetId(id);
    }

    // destroyMe()
    private void destroyMe()
    {
        // Opened before Destroy, so the coin overlay follows this panel's exit directly.
        DashboardMainController.oac.openCoinEarned(coinAmount, Localization.get("coin_earned_bottom_experience"));
        Destroy(this.gameObject);
    }

    private void OnDestroy()
    {
        // Kills this panel's tagged tweens, including a punch that may still be waiting on its
        // delay.
        DOTween.Kill(id);
    }
}
