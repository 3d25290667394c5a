/*
 * Same flow as the country list, but for the world-wide ranking. The panel starts a spinner and
 * clears old rows before activation, asks the server on activation, and builds one world row per
 * Friends.list entry when the matching server event arrives. Tweens use the ids bpiw and
 * bpiwLooping so they can be killed on deactivation or destroy.
 */
using UnityEngine;
using Shared;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using SA.Analytics.Google;

public class BestControllerInWorld : MonoBehaviour {

    public GameObject Canvas;
    public GameObject Content;
    public GameObject loop;
    public GameObject Overlay;

    public DashboardMainController dmc;

    void Awake() {
        NetworkManager.onServer += onServer;
    }

    // Start is called before the first frame update
    void Start() {
        Canvas.SetActive(false);
    }

    void onServer(string type) {
        if (type == "bestPlayersInWorldArrived") {
            loop.GetComponent<Image>().DOFade(0f, 0.25f).SetId("bpiw");
            // Killing the infinite rotation stops the spinner, and the fade to zero above hides
            // it.
            DOTween.Kill("bpiwLooping");
            buildFriendItems();
        }
    }

    public void whenBeforeActivated() {

        Manager.Client.SendScreenHit("BestPlayersInWorldScene");

        Canvas.SetActive(true);

        destroyFriends();
        for (int i = 0; i < Content.transform.childCount; i++) {
            Destroy(Content.transform.GetChild(i).gameObject);
        }

        loop.GetComponent<Image>().DOFade(1f, 0.25f).SetId("bpiw");
        loop.transform.DOLocalRotate(new Vector3(0, 0, -360), 0.5f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetId("bpiwLooping").SetLoops(-1, LoopType.Incremental);

    }

    public void whenActivated() {
        AdjustManager.sceneBestPlayersInWorld();
        JSONObject me = new JSONObject(JSONObject.Type.OBJECT);
        me.AddField("type", "getBestPlayersInWorld");
        // This request carries no country, unlike the country list.
        NetworkManager.say(me);
    }

    public void whenBeforeDeactivated() {

    }

    public void whenDeactivated() {
        destroyFriends();
        DOTween.Kill("bpiwLooping");
        Canvas.SetActive(false);
        Overlay.SetActive(false);
    }

    void buildFriendItems() {
        for (int i = 0; i < Friends.list.Count; i++) {

            GameObject item = Instantiate(Resources.Load("Prefabs/BestPlayerWorldListItemPrefab", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;

            item.transform.SetParent(Content.transform, false);

            item.GetComponent<BestPlayerWorldListItemController>().build(Friends.list[i], i);

        }
        // Content height grows by 150 per row, e.g. 3 players give 450, so the scroll area fits
        // the list.
        Content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 150 * Friends.list.Count);
    }

    void destroyFriends() {
        // Destroy takes effect after the frame, so indices stay valid during this loop.
        for (int i = 0; i < Content.transform.childCount; i++) {
            Destroy(Content.transform.GetChild(i).gameObject);
        }
    }

    private void OnDestroy() {

        // Unsubscribes from the static event so it no longer calls into a destroyed object.
        NetworkManager.onServer -= onServer;

        destroyFriends();

        DOTween.Kill("bpiwLooping");
        DOTween.Kill("bpiw");
    }

}
