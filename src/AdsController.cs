/*
 * Shows an interstitial ad when the scene starts, then loads the router scene once the ad-closed
 * event fires.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.SceneManagement;
using SA.Analytics.Google;

public class AdsController : MonoBehaviour {

    public GameObject TransitionCover;

    void Start() {
        Manager.Client.SendScreenHit("AdsScene");

        // Subscribed before the show call so a close event is not missed.
        IronManager.onAdsClosed += onAdsClosed;
        IronSource.Agent.showInterstitial();

        AdjustManager.sceneAdsIntertitials();

    }

    void onAdsClosed() {
        SceneManager.LoadScene("RouterScene");
    }

    void onServerError(string type) {

    }

    void OnDestroy() {
        IronManager.onAdsClosed -= onAdsClosed;
    }

}
