/*
 * Animates a raise-response panel in and out and sends the player's answer over the network.
 * build() slides the wrapper from p3 to p0 and fills the texts and avatar from Game and User. The
 * cover stays active until the slide ends, when enable() hides it. A choice sends doubleResponse
 * with its type and calls close(), which covers the panel again, slides it to p4 and destroys the
 * GameObject once that move completes.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
public class OverlayRaiseResponseController : MonoBehaviour {
    public GameObject wrapper;
    public GameObject background;
    public GameObject cover;
    public GameObject closeButton;

    //ici text
    public GameObject doubleCoinText;
    public GameObject allCoinText;
    public GameObject story;

    public GameObject Double;
    public GameObject All;

    public GameObject userAvatar;
    private AvatarManager userAvatarManager;


    private GameObject p4;

    public void build(BoardController bc, GameObject p0, GameObject p3, GameObject p4) {
        this.p4 = p4;
        cover.SetActive(true);
        background.GetComponent<Image>().DOFade(0.6f, 0.5f);
        wrapper.transform.position = p3.transform.position;
        wrapper.transform.DOMove(p0.transform.position, 0.5f).SetEase(Ease.OutQuart).SetId("overlayRaiseResponse").OnComplete(enable);
        // A zero-duration tween snaps the tilt to 10 degrees per axis, and the next tween eases it
        // flat over 0.7 s. The close button likewise starts at scale 2.
        wrapper.transform.DORotate(new Vector3(10.0f, 10.0f, 10.0f), 0);
        wrapper.transform.DORotate(new Vector3(0.0f, 0.0f, 0.0f), 0.7f).SetEase(Ease.OutBack); 
        closeButton.transform.DOScale(2.0f, 0);
        closeButton.transform.DOScale(1.0f, 0.7f).SetEase(Ease.OutBack).SetId("overlayRaiseResponse"); 

    //retour texte
        doubleCoinText.GetComponent<TextMeshProUGUI>().text = GameUtils.formatLevelCoin(Game.doubleAmount); 
        allCoinText.GetComponent<TextMeshProUGUI>().text = GameUtils.formatLevelCoin(Game.allAmount); 
        // The __name__ placeholder in the localized title becomes the opponent's first name.
        story.GetComponent<TextMeshProUGUI>().text = Localization.get("double_response_title").Replace("__name__", Game.opponent.first_name);  

        // For any dtype other than "all", the All button is hidden and Double is centred at the
        // local origin.
        if (Game.dtype != "all") {
            All.SetActive(false);
            Double.transform.localPosition = new Vector3(0,0,0);
        }    

        // The Flag and Star badges are turned off before the avatar is built and activated with
        // the request and wasted-time values.
        userAvatar.transform.Find("FG").transform.Find("Flag").gameObject.SetActive(false);
        userAvatar.transform.Find("FG").transform.Find("Star").gameObject.SetActive(false);
        userAvatarManager = userAvatar.GetComponent<AvatarManager>();
        userAvatarManager.transform.Find("CircleMask").GetComponent<FaceManager>().init(User.facebook_id);
        userAvatarManager.build();
        userAvatarManager.activate(Game.doublingRequestTime, Game.wastedDoubleTime);
    }

    private void enable() {
        this.cover.SetActive(false);
    }

    private void disable() {
        this.cover.SetActive(true);
    }

    public void buttonAll() {
        doubleClicked("all");
    }

    public void buttonDouble() {
        doubleClicked("double");
    }

    private void doubleClicked(string type) {
        JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
        j.AddField("type", "game");
        j.AddField("msg", "doubleResponse");
        j.AddField("dtype", type);
        NetworkManager.say(j);
        close();
    }

    public void closeButtonClicked() {
        JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
        j.AddField("type", "game");
        j.AddField("msg", "doubleRequestDeclined");
        NetworkManager.say(j);
        // This only covers the panel again to block further taps. It does not start the exit tween
        // that close() runs.
        disable();
    }

    public void close() {
        disable();
        // destroyMe runs when this move completes, and OnDestroy then kills the remaining
        // "overlayRaiseResponse" tweens.
        this.wrapper.transform.DOMove(this.p4.transform.position, 0.5f).SetEase(Ease.InCubic).SetId("overlayRaiseResponse").OnComplete(destroyMe);   
        this.wrapper.transform.DORotate(new Vector3(10.0f, 10.0f, 10.0f), 0.5f).SetEase(Ease.OutQuart);   
        this.closeButton.transform.DOScale(0,0.5f).SetEase(Ease.OutQuart).SetId("overlayRaiseResponse");   
        this.background.GetComponent<Image>().DOFade(0.0f,0.5f);
    }

    private void destroyMe() {
        Destroy(this.gameObject);
    }

    private void OnDestroy() {
        DG.Tweening.DOTween.Kill("overlayRaiseResponse");
    }
}
