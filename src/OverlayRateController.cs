/*
 * Animates a rating popup in from one anchor to another, and later out to a third before it
 * destroys itself. The cover blocks input while the popup moves in and out. Choosing to rate saves
 * a done flag and opens the Android store link from the settings pack.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class OverlayRateController : MonoBehaviour {

    public GameObject wrapper;
    public GameObject background;
    public GameObject cover;
    public GameObject closeButton;

    GameObject p4;

    public OverlayRateController() {
    }

    public void build(GameObject p0, GameObject p3, GameObject p4) {

        // Kept for close, which moves the popup to this anchor, so build must run first.
        this.p4 = p4;
        cover.SetActive(true);
        background.GetComponent<Image>().DOFade(0.6f, 0.5f);
        wrapper.transform.position = p3.transform.position;
        wrapper.transform.DOMove(p0.transform.position, 0.5f).SetEase(Ease.OutQuart).SetId("overlayRate").OnComplete(enable);
        // A zero-length tween sets the starting tilt at once, before it eases back to level.
        wrapper.transform.DORotate(new Vector3(10, 10, 10), 0);
        wrapper.transform.DORotate(new Vector3(0, 0, 0), 0.7f).SetEase(Ease.OutBack);

        closeButton.transform.DOScale(2f,0);
        closeButton.transform.DOScale(1f,0.7f).SetEase(Ease.OutBack);

    }

    void enable() {
        cover.SetActive(false);
    }

    void disable() {
        cover.SetActive(true);
    }

    public void rateButtonClicked() {
        close();
        // Saving rateDone as y makes the rate check stop offering the popup.
        Storage.setdata("rateDone", "y");
        Storage.save();

        Application.OpenURL(GameSettings.pack["storeLinks"]["android"].str);
    }

    public void close() {
        disable();
        wrapper.transform.DOMove(p4.transform.position, 0.5f).SetEase(Ease.InCubic).SetId("overlayRate").OnComplete(destroyMe);
        wrapper.transform.DORotate(new Vector3(10, 10, 10), 0.5f).SetEase(Ease.OutQuart);

        closeButton.transform.DOScale(0f, 0.5f).SetEase(Ease.OutQuart);

        background.GetComponent<Image>().DOFade(0f, 0.5f);

    }

    void destroyMe() {
        Destroy(gameObject);
    }

    void OnDestroy() {
        DOTween.Kill("overlayRate");
    }
}
