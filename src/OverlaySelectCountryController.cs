/*
 * Shows a country picker popup that slides in, lists every country from the settings pack, and
 * slides out when one is picked or it is closed. Picking a country updates User.country, raises a
 * static change event for listeners and tells the server. Tweens share a per-instance random id
 * that is killed on destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using Shared;
using UnityEngine.Events;
using DG.Tweening;
using SA.Analytics.Google;

public class OverlaySelectCountryController : MonoBehaviour {

    public GameObject wrapper;
    public GameObject background;
    public GameObject cover;
    public GameObject closeButton;
    public GameObject Content;
    public delegate void onCountryChangedEvent();
    public static event onCountryChangedEvent onCountryChanged;

    GameObject p4;
    string id;

    void Awake() {
        // The random suffix keeps this popup's tween id apart from other popups, so OnDestroy
        // kills only its own tweens.
        id = "osc"+GameUtils.getRandomString(9,10);
    }

    void Start() {
        SoundManagerHook.sm.play("overlay_pops", 1f);
    }

    public void build(GameObject p0, GameObject p3, GameObject p4) {

        this.p4 = p4;
        cover.SetActive(true);
        background.GetComponent<Image>().DOFade(0.7f, 0.5f).SetId(id);
        // Z is zeroed so the popup moves only in the screen plane.
        wrapper.transform.position = new Vector3(p3.transform.position.x, p3.transform.position.y, 0);
        // The cover stays active until this move completes, blocking taps mid-animation.
        wrapper.transform.DOMove(new Vector3(p0.transform.position.x, p0.transform.position.y, 0), 0.5f).SetEase(Ease.OutQuart).SetId(id).OnComplete(enable);
        wrapper.transform.DORotate(new Vector3(10, 10, 10), 0);
        wrapper.transform.DORotate(new Vector3(0, 0, 0), 0.7f).SetEase(Ease.OutBack).SetId(id);

        closeButton.transform.DOScale(2f, 0);
        closeButton.transform.DOScale(1f, 0.7f).SetEase(Ease.OutBack).SetId(id);

        buildItems();
    }

    public void countySelected(string newCountryName) {
        AdjustManager.buttonCountrySelection();
        User.country = newCountryName;
        // Raised after User.country changes, so listeners read the new value.
        onCountryChanged();
        JSONObject me = new JSONObject(JSONObject.Type.OBJECT);
        me.AddField("type", "updateCountry");
        me.AddField("country", User.country);
        NetworkManager.say(me);
        close();
    }

    void buildItems() {
        // Stays 0 when the user's country is not in the list, leaving the list at the top.
        int countryIndex = 0;
        for (int i = 0; i < GameSettings.pack["countries"].Count; i++) {
            GameObject item = Instantiate(Resources.Load("Prefabs/CountryListItemPrefab", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
            item.transform.SetParent(Content.transform, false);
            item.GetComponent<CountryListItemController>().build(this, GameSettings.pack["countries"][i].str, i);
            if (GameSettings.pack["countries"][i].str == User.country) {
                countryIndex = i;
            }
        }
        Content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 140 * GameSettings.pack["countries"].Count);
        // Rows are 140 high; if the user's country is at index 5, the content shifts up 700 so
        // that row shows first.
        Content.GetComponent<RectTransform>().localPosition = new Vector3(0, 140 * countryIndex, 0);
    }

    void enable() {
        cover.SetActive(false);
    }

    void disable() {
        cover.SetActive(true);
    }

    public void close() {
        disable();
        // The popup and its rows are destroyed only when this exit move finishes.
        wrapper.transform.DOMove(p4.transform.position, 0.5f).SetEase(Ease.InCubic).SetId(id).OnComplete(destroyMe);
        wrapper.transform.DORotate(new Vector3(10, 10, 10), 0.5f).SetEase(Ease.OutQuart).SetId(id);

        closeButton.transform.DOScale(0f, 0.5f).SetEase(Ease.OutQuart).SetId(id);

        background.GetComponent<Image>().DOFade(0f, 0.5f).SetId(id);
    }

    void destroyCountries() {
        for (int i = 0; i < Content.transform.childCount; i++) {
            Destroy(Content.transform.GetChild(i).gameObject);
        }
    }

    void destroyMe() {
        destroyCountries();
        Destroy(gameObject);
    }

    void OnDestroy() {
        DOTween.Kill(id);
    }

}
