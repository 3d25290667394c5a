/*
 * Dashboard section that shows the user's name, coins and avatar, and handles results carried over
 * from other flows. On Start it acts on Wallet state: a finished rewarded video is reported as
 * videoBonus, a failed purchase is logged and shown as a message, and a pending receipt is sent
 * for validation. Each value is cleared once handled, so it acts only once. The coin label is
 * refreshed whenever the coin-earned overlay fires its event.
 */
using System.Security;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using TMPro;
using SA.Analytics.Google;

public class DashboardController : MonoBehaviour {

	public GameObject username;
	public GameObject userCoin;
	public GameObject Canvas;
	public GameObject Avatar;
	public GameObject Overlay;
	public GameObject defaultShareButton;

	private void Awake() {
		OverlayCoinEarnedController.onCoinEarned += onCoinEarned;
	}

	private void Start() {


		// Wallet.videoReward is set by FreeController when a rewarded video is watched to the end.
		if (Wallet.videoReward) {
			Wallet.videoReward = false;
			JSONObject msg = new JSONObject (JSONObject.Type.OBJECT);
			msg.AddField ("type", "videoBonus");
			NetworkManager.say (msg);
		}
		if (Wallet.receiptFailed != null) {
			Manager.Client.SendExceptionHit ("coinReceiptFailed_" + User.facebook_id+"_"+Wallet.receiptFailed);
			DashboardMainController.oac.openMessage (Localization.get ("transactionErrorTitle"), Localization.get ("transactionErrorContent").Replace ("__reason__", Wallet.receiptFailed), false);
			Wallet.receiptFailed = null;
		}
		if (Wallet.receipt != null) {
			JSONObject msg = new JSONObject (JSONObject.Type.OBJECT);
			msg.AddField ("type", "validate");
			msg.AddField ("platform", Products.getPlatform ());
			msg.AddField ("receipt", new JSONObject (Wallet.receipt, -2, false, false));
			NetworkManager.say (msg);
			// Clearing the receipt after sending keeps the next Start from sending a second
			// validate for it.
			Wallet.receipt = null;
		}

		// The wallet fields are cleared above, so "showAds" and a loaded ad decide. It is set to
		// "n" so an interstitial is shown at most once per finished game; the board scene sets the
		// flag back to "y".
		if (!Wallet.videoReward && Wallet.receiptFailed == null && Wallet.receipt == null && Storage.getdata("showAds") == "y" && AdmobManager.interstitial.IsLoaded ()) {
			Storage.setdata ("showAds", "n");
			AdmobManager.interstitial.Show ();
		}

	}

	public void facebookLinkClicked(){
		Manager.Client.SendEventHit ("FacebookPage", "clicked", "Visit", -1);
		Application.OpenURL (GameSettings.pack["fblink"].str);
	}

	public void defaultShareClicked(){
		FBManager.shareDefault ();
	}

	public void whenBeforeActivated(){
		Manager.Client.SendScreenHit ("DashboardScene");
		SoundManagerHook.sm.remove ("resultcounter");
		Canvas.SetActive(true);
		// These labels are filled on every activation, so values changed while the section was
		// hidden appear when it opens.
		username.GetComponent<TextMeshProUGUI> ().text = User.first_name + " " + User.last_name;
		userCoin.GetComponent<TextMeshProUGUI> ().text = GameUtils.formatUserCoin (User.coins);
		Avatar.transform.Find("CircleMask").GetComponent<FaceManager>().init(User.facebook_id);
	}

	private void onCoinEarned(){
		userCoin.GetComponent<TextMeshProUGUI> ().text = GameUtils.formatUserCoin (User.coins);
	}

	public void whenActivated(){

	}

	public void whenBeforeDeactivated(){

	}

	public void whenDeactivated(){
		Canvas.SetActive(false);
	}

	private void OnDestroy() {
		OverlayCoinEarnedController.onCoinEarned -= onCoinEarned;
	}

}
