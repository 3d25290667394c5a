/*
 * Free-coins section offering a daily bonus, a rewarded video and an app invite. The rewarded
 * video is shown only when Unity Ads reports it ready. The network connection is dropped before
 * the video plays, and dmc.sleep is called afterwards. Wallet.videoReward is set only for a
 * finished view.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.Advertisements;
using SA.Analytics.Google;

public class FreeController : MonoBehaviour {

	public DashboardMainController dmc;
	public GameObject Canvas;

	private void Awake() {

	}

	private void Start () {
		Canvas.SetActive (false);
		if (Advertisement.isSupported) {
			Advertisement.Initialize ("YOUR_UNITY_ADS_GAME_ID", false);
		}
	}

	#region Ad callbacks

	private void ShowRewardBasedVideo()
	{

		if (Advertisement.IsReady ("rewardedVideo")) {  
			// The flag is raised before disconnecting and lowered again in HandleShowResult, so it
			// stays set only while the video is up.
			NetworkManager.dontCheckAppPause = true;
			NetworkManager.Disconnect ();
			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show ("rewardedVideo", options);
		} else {
			DashboardMainController.oac.openMessage (Localization.get ("noReadyVideoTitle"), Localization.get ("noReadyVideoContent"), false);
		}
	}

	private void HandleShowResult(ShowResult result)
	{
		// Skipped or failed views give no reward; DashboardController.Start later turns the flag
		// into a videoBonus message.
		if (result == ShowResult.Finished) {
			Wallet.videoReward = true;
		}
		NetworkManager.dontCheckAppPause = false;
		dmc.sleep();
	}

	#endregion

	public void buttonDailyBonusClicked(){
		if (TBonusManager.isReady) {
			Manager.Client.SendEventHit ("bonus", "clicked", "Daily", -1);
			DashboardMainController.oac.openDailyBonus ();
		} else {
			DashboardMainController.oac.openMessage (Localization.get ("warning"), Localization.get ("bonus_wait"), false);
		}

	}

	public void buttonVideoBonusClicked(){
		Manager.Client.SendEventHit ("bonus", "clicked", "Video", -1);
		ShowRewardBasedVideo ();
	}

	public void buttonInviteBonusClicked(){
		Manager.Client.SendEventHit ("bonus", "clicked", "Invite", -1);
		FBManager.inviteToApp ();
	}

	public void whenBeforeActivated(){
		Manager.Client.SendScreenHit ("FreeCoinsScene");
		Canvas.SetActive (true);
	}

	public void whenActivated(){

	}

	public void whenBeforeDeactivated(){

	}

	public void whenDeactivated(){
		Canvas.SetActive (false);
	}

	private void OnDestroy() {
	}

}
