/*
 * Shows an incoming direct-match request as an animated panel and turns the player's answer into
 * either a local event or a decline message to the server. build slides the wrapper from p3 to p0
 * and fills in the opponent's name, experience and face, and the level's name, coins and time,
 * from Game.dmrequestData and GameSettings.pack. acceptClicked copies the opponent into
 * Game.opponent, sets the selected level, marks the request accepted and closes the panel. close
 * slides the panel to p4, and destroyMe then raises onDMRequestAccepted or sends a
 * dmRequestDeclined message before destroying the object. The cover blocks input while the panel
 * moves in and out.
 */
using DG.Tweening;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OverlayDMRequestController : MonoBehaviour
{
    /// <summary>
    /// EVENTS 
    /// </summary>
    public delegate void onDMRequestAcceptedEvent();

    /// <summary>
    /// Raised only from destroyMe, after an accepted request's exit tween ends and while
    /// Game.dmrequestData is still set.
    /// </summary>
    public static event onDMRequestAcceptedEvent onDMRequestAccepted;

    /// <summary>
    /// PUBLIC VARIABLES
    /// </summary>
    public GameObject wrapper;
    public GameObject background;
    /// <summary>
    /// Input blocker: turned on at the start of build and close, and turned off by enable once the
    /// entrance move ends.
    /// </summary>
    public GameObject cover;

    public GameObject closeButton;
    public TextMeshProUGUI title;
    public TextMeshProUGUI levelname;
    public TextMeshProUGUI levelcoins;
    public TextMeshProUGUI leveltime;
    public TextMeshProUGUI avatarStar;
    public FaceManager avatarFace;

    /// <summary>
    /// Exit target saved by build so that close knows where to send the wrapper.
    /// </summary>
    private GameObject p4;
    private OverlayAreaController oac;
    private string id;
    /// <summary>
    /// Set only by acceptClicked; destroyMe reads it to choose between raising the event and
    /// sending a decline.
    /// </summary>
    private bool accepted;

    /// <summary>
    /// METHODS
    /// </summary>

    // awake()
    private void Awake()
    {
        // Tween id unique to this instance, so DOTween.Kill in OnDestroy stops only this panel's
        // tweens.
        id = "dmr" + GameUtils.getRandomString(9, 10);
    }

    /// <summary>
    /// p3 is the start point, p0 the resting point and p4 the later exit point. Game.dmrequestData
    /// must already hold the opponent and level fields read here.
    /// </summary>
    public void build(OverlayAreaController oac, GameObject p0, GameObject p3, GameObject p4)

    {
        this.p4 = p4;

        cover.SetActive(true);
        background.GetComponent<Image>().DOFade(0.7f, 0.5f).SetId(id);

        // Takes only x and y from p3 and pins z to 0, so the panel stays on the canvas plane.
        wrapper.transform.position = new Vector3(p3.transform.position.x, p3.transform.position.y, 0);

        // enable runs on completion, so the cover keeps blocking clicks until the panel has
        // arrived.
        wrapper.transform.DOMove(new Vector3(p0.transform.position.x, p0.transform.position.y, 0), 0.5f, false).SetEase(Ease.OutQuart).SetId(id).OnComplete(enable);
        // The zero-length rotate snaps the panel to a tilt, and the next tween springs it back to
        // upright.
        wrapper.transform.DORotate(new Vector3(10, 10, 10), 0);
        wrapper.transform.DORotate(new Vector3(0, 0, 0), 0.7f).SetEase(Ease.OutBack).SetId(id);

        // Same snap-then-spring pattern, scaling from 2 to 1.
        closeButton.transform.DOScale(2, 0);
        closeButton.transform.DOScale(1, 0.7f).SetEase(Ease.OutBack).SetId(id);

        // Swaps the __name__ placeholder in the localized title for the opponent's first and last
        // name, joined by a space.
        title.text = Localization.get("dmRequestTitle").Replace(
            "__name__",
            Game.dmrequestData["opponent"]["first_name"].str + " " + Game.dmrequestData["opponent"]["last_name"].str
        );

        avatarStar.text = ((int)Game.dmrequestData["opponent"]["experience"].n).ToString();
        avatarFace.init(Game.dmrequestData["opponent"]["facebook_id"].str);

        // Drops the level string's first character and parses the rest as a number. A level "L12"
        // gives 12 and then index 11 into the zero-based levels list. int.Parse throws if the rest
        // is not numeric.
        string levelnumber = Game.dmrequestData["level"].str.Remove(0, 1);
        int l = int.Parse(levelnumber) - 1;

        int time = (int)GameSettings.pack["levels"][l]["time"].f;

        levelname.text = Localization.get(Game.dmrequestData["level"].str);
        levelcoins.text = GameUtils.formatLevelCoin((int)GameSettings.pack["levels"][l]["coins"].f);
        // <sprite=1> is a TextMeshPro inline sprite placed in front of the seconds count.
        leveltime.text = "<sprite=1>" + time.ToString() + " " + Localization.get("seconds");
    }

    public void acceptClicked()
    {
        // Cover goes up first, so accept cannot be clicked again while the panel closes.
        disable();

        accepted = true;
        User.hasDirectMatchAccepted = true;
        Game.opponent = new Opponent();
        Game.opponent.facebook_id = Game.dmrequestData["opponent"]["facebook_id"].str;
        Game.opponent.first_name = Game.dmrequestData["opponent"]["first_name"].str;
        Game.opponent.last_name = Game.dmrequestData["opponent"]["last_name"].str;
        Game.opponent.country = Game.dmrequestData["opponent"]["country"].str;
        Game.opponent.coins = (int)Game.dmrequestData["opponent"]["coins"].f;
        Game.opponent.experience = (int)Game.dmrequestData["opponent"]["experience"].f;

        // Stores the raw level string, the same value that build parsed.
        DashboardMainController.selectedLevel = Game.dmrequestData["level"].str;
        // destroyMe raises onDMRequestAccepted once the close tween ends.
        close();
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
        // If dmrequestData has already been cleared, neither the event nor the decline message is
        // sent.
        if (Game.dmrequestData != null)
        {
            if (accepted)
            {
                onDMRequestAccepted();
            }
            else
            {
                JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
                j.AddField("type", "dmRequestDeclined");
                j.AddField("opponentfbid", Game.dmrequestData["opponent"]["facebook_id"].str);
                j.AddField("dmrequestid", Game.dmrequestData["dmrequestid"].str);

                NetworkManager.say(j);
                // Cleared only on decline. On accept it stays set for the event's handlers.
                Game.dmrequestData = null;
            }
        }

        Destroy(this.gameObject);
    }

    private void OnDestroy()
    {
        // Stops any tweens tagged with this instance's id that are still running.
        DOTween.Kill(id);
    }
}
