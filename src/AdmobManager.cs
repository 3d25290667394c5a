using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Wraps a single interstitial; init() must run before an ad closes so onAdsClosed always has a
/// handler.
/// </summary>
public class AdmobManager : MonoBehaviour {

	public delegate void onAdsClosedEvent();
	public static event onAdsClosedEvent onAdsClosed;

	public static InterstitialAd interstitial;

	public static void init () {

		onAdsClosed += onAdsClosedSilence;

	}

	private static void onAdsClosedSilence () {}

	/// <summary>
	/// The old ad's close handler is detached and the ad destroyed before replacing it, so a stale
	/// ad cannot raise onAdsClosed or keep its resources.
	/// </summary>
	public static void reload () {

		if (interstitial != null) {
			interstitial.OnAdClosed -= HandleInterstitialClosed;
			interstitial.Destroy ();
		}

		string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";

		// Initialize an InterstitialAd.
		interstitial = new InterstitialAd(adUnitId);
		// Register for ad events.
		interstitial.OnAdClosed += HandleInterstitialClosed;
		// Load an interstitial ad.
		interstitial.LoadAd(createAdRequest());

	}

	private static AdRequest createAdRequest()
	{
		return new AdRequest.Builder()
			.AddExtra("color_bg", "94161f")
			.Build();
	}

	private static void HandleInterstitialClosed(object sender, System.EventArgs args)
	{
		onAdsClosed ();
	}

}
