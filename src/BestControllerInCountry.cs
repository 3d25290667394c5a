/*
 * Shows a ranked list of the best players in the user's country, fetched from the server. The
 * spinner starts and old rows are cleared before activation, and the request goes out on
 * activation. When the shared server event reports the reply, one prefab row is built per entry in
 * Friends.list. Deactivation and destruction clear the rows and kill the tweens by their ids.
 */
using UnityEngine;
using Shared;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using SA.Analytics.Google;

public class BestControllerInCountry : MonoBehaviour {

    public GameObject Canvas;
    public GameObject Content;
    public GameObject loop;
    public GameObject Overlay;

    public DashboardMainController dmc;
    public TextMeshProUGUI title;

    void Awake() {
        // Subscribed in Awake rather than Start, so replies are heard while the canvas is
        // inactive; removed in OnDestroy.
        NetworkManager.onServer += onServer;
    }

    // Start is called before the first frame update
    void Start() {
        Canvas.SetActive(false);
    }

    void onServer(string type) {
        if (type == "bestPlayersInCountryArrived") {
            loop.GetComponent<Image>().DOFade(0f, 0.25f).SetId("bpic");
            // The rotation loops forever, so it only stops when killed by its id.
            DOTween.Kill("bpicLooping");
            buildFriendItems();
        }
    }

    public void whenBeforeActivated() {

        Manager.Client.SendScreenHit("BestPlayersInCountryScene");

        Canvas.SetActive(true);

        title.text = Localization.get("best_players_country_title").Replace("__country__", User.country);

        destroyFriends();
        for (int i = 0; i < Content.transform.childCount; i++) {
            Destroy(Content.transform.GetChild(i).gameObject);
        }

        loop.GetComponent<Image>().DOFade(1f, 0.25f).SetId("bpic");
        // Adds -360 degrees every 0.5 s at a steady speed; incremental loops keep turning without
        // snapping back.
        loop.transform.DOLocalRotate(new Vector3(0, 0, -360), 0.5f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetId("bpicLooping").SetLoops(-1, LoopType.Incremental);

    }

    public void whenActivated() {
        AdjustManager.sceneBestPlayersInCountry();
        JSONObject me = new JSONObject(JSONObject.Type.OBJECT);
        me.AddField("type", "getBestPlayersInCountry");
        me.AddField("country", User.country);
        NetworkManager.say(me);
    }

    public void whenBeforeDeactivated() {

    }

    public void whenDeactivated() {
        destroyFriends();
        DOTween.Kill("bpicLooping");
        Canvas.SetActive(false);
        Overlay.SetActive(false);
    }

    void buildFriendItems() {
        for (int i = 0; i < Friends.list.Count; i++) {

            GameObject item = Instantiate(Resources.Load("Prefabs/BestPlayerListItemPrefab", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;

            item.transform.SetParent(Content.transform, false);

            item.GetComponent<BestPlayerListItemController>().build(Friends.list[i], i);

        }
        // Each row is 150 units high, so 10 entries give a content height of 1500.
        Content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 150 * Friends.list.Count);
    }

    void destroyFriends() {
        // Destroy takes effect at the end of the frame, so childCount stays steady while indexing.
        for (int i = 0; i < Content.transform.childCount; i++) {
            Destroy(Content.transform.GetChild(i).gameObject);
        }
    }

    private void OnDestroy() {

        NetworkManager.onServer -= onServer;

        destroyFriends();

        DOTween.Kill("bpicLooping");
        DOTween.Kill("bpic");
    }

}
