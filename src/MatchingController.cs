/*
 * Runs the matchmaking screen in three modes chosen by User flags: challenging a friend
 * (hasDirectMatch), answering a friend's challenge (hasDirectMatchAccepted), or random matching.
 * whenBeforeActivated fills in the user, level and opponent labels and schedules the matching
 * message after a delay. whenActivated subscribes onServer, which either plays the opponent-found
 * sequence ending in onShiftToGame, or reports a declined or abandoned direct match and switches
 * the dashboard section. Tweens and delayed calls share the id "tweenmatching" so leaving can
 * cancel them together. The deactivation hooks must run in order: abort messages are chosen from
 * the match flags before whenDeactivated clears them.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class MatchingController : MonoBehaviour
{
	public GameObject p0;
	public GameObject p1;
	public GameObject p2;

	public GameObject username;
	public GameObject usercoins;
	public GameObject userExperience;

	public GameObject opponentname;
	public GameObject opponentcoins;
	public GameObject opponentLevel;
	public GameObject opponentFlag;

	public GameObject levelname;
	public GameObject levelcoins;
	public GameObject leveltime;

	public GameObject opponentInfo;

	public GameObject qmark;

	public GameObject backbutton;

	public delegate void onShiftToGameEvent();
	/// <summary>
	/// openCover invokes this without a null check, so a handler must be attached by the time the
	/// sequence ends.
	/// </summary>
	public static event onShiftToGameEvent onShiftToGame;

	public GameObject counter;

	public GameObject Title;

	public GameObject UserAvatar;
	public GameObject OpponentAvatar;

	public DashboardMainController dmc;

	void Awake() {
		// Subscribed here and removed in OnDestroy, so the coin label follows every credited
		// reward for this object's whole lifetime.
		OverlayCoinEarnedController.onCoinEarned += onCoinEarned;
	}

	private void onCoinEarned() {
		usercoins.GetComponent<TextMeshProUGUI> ().text = GameUtils.formatUserCoin (User.coins);
	}

	private void onExperienceEarned() {
		userExperience.GetComponent<TextMeshProUGUI> ().text = User.experience.ToString();
	}

	void sendMessageDirectMatch() {
		// Set before sending so that leaving afterwards triggers an abort message.
		isMessageSent = true;
		JSONObject data = new JSONObject (JSONObject.Type.OBJECT);
		data.AddField ("type", "directmatch");
		data.AddField ("level", DashboardMainController.selectedLevel);
		data.AddField ("opponentfbid", Game.opponent.facebook_id);
		NetworkManager.say (data);
	}

	void sendMessageRandomMatch() {
		isMessageSent = true;
		JSONObject data = new JSONObject (JSONObject.Type.OBJECT);
		data.AddField ("type", "match");
		data.AddField ("level", DashboardMainController.selectedLevel);
		NetworkManager.say (data);
	}

	/// <summary>
	/// Reads the opponent id and request id from Game.dmrequestData, which must still be set when
	/// the 0.5 s delayed call fires. This send leaves isMessageSent false.
	/// </summary>
	void sendMessageRequestAccepted() {
		JSONObject data = new JSONObject (JSONObject.Type.OBJECT);
		data.AddField ("type", "dmRequestAccepted");
		data.AddField ("opponentfbid", Game.dmrequestData ["opponent"] ["facebook_id"].str);
		data.AddField ("dmrequestid", Game.dmrequestData ["dmrequestid"].str);
		NetworkManager.say (data);
	}

	/// <summary>
	/// Attached only between whenActivated and whenBeforeDeactivated, and unknown types are
	/// ignored.
	/// </summary>
	public void onServer(string type) {
		if (type == "createTheGame") {
			opponentFound ();
		} else if (type == "dmRequestDeclinedOpponentGaming") {
			DashboardMainController.oac.openMessage (Localization.get ("dmDeclinedOpponentGamingTitle"), Localization.get ("dmDeclinedOpponentGamingContent").Replace ("__name__", Game.opponent.first_name), false);
			dmc.shiftToNewSection ("Friends");
		} else if (type == "dmRequestDeclined") {
			DashboardMainController.oac.openMessage (Localization.get ("dmDeclinedTitle"), Localization.get ("dmDeclinedContent").Replace ("__name__", Game.opponent.first_name), false);
			dmc.shiftToNewSection ("Friends");
		} else if (type == "dmRequestOwnerGaveUp") {
			// Clearing dmrequestData after showing the message means a repeated give-up message is
			// ignored.
			if (Game.dmrequestData != null) {
				DashboardMainController.oac.openMessage (Localization.get ("requestOwnerGaveUpTitle"), Localization.get ("requestOwnerGaveUpContent").Replace ("__name__", Game.dmrequestData ["opponent"] ["first_name"].str), false);
				Game.dmrequestData = null;
				dmc.shiftToNewSection ("Dashboard");
			}
		}
	}

	/// <summary>
	/// Timeline after a match is found: sounds at 0 and 1 s, opponent level pops in at 0.6 s and
	/// flag at 1.0 s, the info panel tilts and drops to p0's height from 1.5 s, name at 1.8 s,
	/// coins at 2.0 s, counter at 2.3 s and the switch to the game at 6.8 s.
	/// </summary>
	private void opponentFound() {
		OpponentAvatar.transform.Find ("CircleMask").GetComponent<FaceManager> ().init(Game.opponent.facebook_id);

		SoundManagerHook.sm.play ("opponent_found_pre", 1f);
		DOVirtual.DelayedCall (1.0f, () => {
			SoundManagerHook.sm.play ("opponent_found", 1f);
		});

		opponentLevel.transform.Find("label").gameObject.GetComponent<TextMeshProUGUI>().text = Game.opponent.experience.ToString();
		transform.Find ("Overlay").gameObject.SetActive (true);
		backbutton.transform.DOMoveX (p1.transform.position.x, 0.3f).SetEase (Ease.InBack).SetId ("tweenmatching");
		Title.GetComponent<TextMeshProUGUI>().text = Localization.get("get_ready");
		Title.transform.DOPunchScale (new Vector3(1.1f, 1.1f, 1.1f), 0.3f, 3, 1.0f);

		opponentLevel.SetActive(true);
		opponentFlag.SetActive (true);
		opponentFlag.GetComponent<FlagManager> ().init ();
			
		// Starting from zero scale lets the DOScale tweens below grow these elements in.
		opponentLevel.transform.localScale = new Vector3 (0.0f, 0.0f, 0.0f);
		opponentFlag.transform.localScale = new Vector3 (0.0f, 0.0f, 0.0f);
		opponentLevel.transform.DOScale (new Vector3 (1.0f, 1.0f, 1.0f), 0.8f).SetEase (Ease.OutElastic, 1.2f, 1.2f).SetId("tweenmatching").SetDelay (0.6f);
		opponentFlag.transform.DOScale (new Vector3 (1.0f, 1.0f, 1.0f), 0.8f).SetEase (Ease.OutElastic, 1.2f, 1.2f).SetId("tweenmatching").SetDelay (1.0f);
		qmark.GetComponent<QMarkManager> ().hide ();

		opponentInfo.transform.DORotate (new Vector3(0.0f, 0.0f, 20.0f), 0.4f).SetEase (Ease.InQuart).SetId("tweenmatching").SetDelay (1.5f);
		opponentInfo.transform.DOMoveY (p0.transform.position.y, 0.7f).SetEase (Ease.InQuart).SetId("tweenmatching").SetDelay (1.5f);

		opponentname.SetActive(true);
		opponentcoins.SetActive(true);

		opponentname.GetComponent<TextMeshProUGUI> ().text = Game.opponent.first_name + " " + Game.opponent.last_name;
		opponentcoins.GetComponent<TextMeshProUGUI> ().text = GameUtils.formatUserCoin(Game.opponent.coins);

		opponentname.transform.localScale = new Vector3 (0.0f, 0.0f, 0.0f);
		opponentcoins.transform.localScale = new Vector3 (0.0f, 0.0f, 0.0f);
		opponentname.transform.DOScale (new Vector3(1.0f, 1.0f, 1.0f), 0.5f).SetEase (Ease.OutBack).SetId("tweenmatching").SetDelay (1.8f);
		opponentcoins.transform.DOScale (new Vector3(1.0f, 1.0f, 1.0f), 0.5f).SetEase (Ease.OutBack).SetId("tweenmatching").SetDelay (2.0f);

		DOVirtual.DelayedCall (2.3f, startCounter).SetId ("tweenmatching");

		DOVirtual.DelayedCall (6.8f, openCover).SetId("tweenmatching");
	}

	private void startCounter() {
		counter.GetComponent<CounterManager> ().init ();
	}

	private void openCover() {
		onShiftToGame ();
	}

	/// <summary>
	/// The selected level key is used both as the localization key and as the lookup into
	/// GameSettings.pack, whose numeric coins and time values are cast to int.
	/// </summary>
	public void whenBeforeActivated()
	{	
		username.GetComponent<TextMeshProUGUI>().text = User.first_name + " " + User.last_name;
		usercoins.GetComponent<TextMeshProUGUI>().text = GameUtils.formatUserCoin(User.coins);

		string level = Localization.get(DashboardMainController.selectedLevel);
		int coins = (int)GameSettings.pack ["levels"] [DashboardMainController.selectedLevel] ["coins"].f;
		int time = (int)GameSettings.pack ["levels"] [DashboardMainController.selectedLevel] ["time"].f;
		levelname.GetComponent<TextMeshProUGUI>().text = level;
		levelcoins.GetComponent<TextMeshProUGUI>().text = GameUtils.formatLevelCoin(coins);
		leveltime.GetComponent<TextMeshProUGUI>().text = "<sprite=1>" + time.ToString()+ " " + Localization.get("seconds");

		UserAvatar.transform.Find ("CircleMask").GetComponent<FaceManager> ().init(User.facebook_id);

		// Reset on each visit so an abort follows only a request sent during this visit.
		isMessageSent = false;

		// The challenged friend is already known, so their details show at once and the request
		// goes out after 2 s.
		if (User.hasDirectMatch) {
			SA.Analytics.Google.Manager.Client.SendScreenHit("MatchingDirectRequestScene");
			Title.GetComponent<TextMeshProUGUI> ().text = Localization.get ("waiting_friend").Replace("__name__", Game.opponent.first_name);
			qmark.GetComponent<QMarkManager> ().show (true);
			opponentLevel.SetActive(true);
			opponentFlag.SetActive (true);
			opponentname.SetActive(true);
			opponentcoins.SetActive(true);
			opponentInfo.SetActive (false);
			opponentname.GetComponent<TextMeshProUGUI> ().text = Game.opponent.first_name + " " + Game.opponent.last_name;
			opponentcoins.GetComponent<TextMeshProUGUI> ().text = GameUtils.formatUserCoin(Game.opponent.coins);
			opponentLevel.transform.Find("label").gameObject.GetComponent<TextMeshProUGUI>().text = Game.opponent.experience.ToString();
			opponentFlag.GetComponent<FlagManager> ().init ();
			DOVirtual.DelayedCall (2.0f, sendMessageDirectMatch).SetId ("tweenmatching");
		} else if (User.hasDirectMatchAccepted) {
			SA.Analytics.Google.Manager.Client.SendScreenHit("MatchingDirectRespondScene");
			backbutton.SetActive (false);
			Title.GetComponent<TextMeshProUGUI> ().text = Localization.get ("waiting_friend").Replace("__name__", Game.opponent.first_name);
			qmark.GetComponent<QMarkManager> ().show (true);
			opponentLevel.SetActive(true);
			opponentFlag.SetActive (true);
			opponentname.SetActive(true);
			opponentcoins.SetActive(true);
			opponentInfo.SetActive (false);
			opponentname.GetComponent<TextMeshProUGUI> ().text = Game.opponent.first_name + " " + Game.opponent.last_name;
			opponentcoins.GetComponent<TextMeshProUGUI> ().text = GameUtils.formatUserCoin(Game.opponent.coins);
			opponentLevel.transform.Find("label").gameObject.GetComponent<TextMeshProUGUI>().text = Game.opponent.experience.ToString();
			opponentFlag.GetComponent<FlagManager> ().init ();
			DOVirtual.DelayedCall (.5f, sendMessageRequestAccepted).SetId ("tweenmatching");
		} else {
			SA.Analytics.Google.Manager.Client.SendScreenHit("MatchingRandomScene");
			Title.GetComponent<TextMeshProUGUI> ().text = Localization.get ("trying_to_find");
			opponentLevel.SetActive(false);
			opponentname.SetActive(false);
			opponentcoins.SetActive(false);
			opponentFlag.SetActive (false);
			opponentInfo.SetActive (true);
			qmark.GetComponent<QMarkManager> ().show (true);
			DOVirtual.DelayedCall (2.0f, sendMessageRandomMatch).SetId ("tweenmatching");
		}
	}

	public void whenActivated()
	{
		NetworkManager.onServer += onServer;
	}

	/// <summary>
	/// True from a match or direct-match send until the abort check on leaving.
	/// </summary>
	private bool isMessageSent = false;

	public void whenBeforeDeactivated()
	{	
		// Killing first cancels any send that has not fired yet; isMessageSent then stays false
		// and no abort is sent.
		DOTween.Kill ("tweenmatching");
		NetworkManager.onServer -= onServer;
		// A challenger who leaves after the request went out sends abortDirectMatching, a random
		// matcher abortMatching; an accepting player sends neither.
		if (isMessageSent) {
			if (User.hasDirectMatch) {
				JSONObject sendData = new JSONObject (JSONObject.Type.OBJECT);
				sendData.AddField ("type", "abortDirectMatching");
				NetworkManager.say (sendData);
			}
			if (User.hasDirectMatch || User.hasDirectMatchAccepted) {
				// do not send any message
			} else {
				JSONObject sendData = new JSONObject (JSONObject.Type.OBJECT);
				sendData.AddField ("type", "abortMatching");
				NetworkManager.say (sendData);
			}
			isMessageSent = false;
		}
	}

	/// <summary>
	/// The match flags and request data are cleared only here, after whenBeforeDeactivated has used
	/// them to choose the abort message.
	/// </summary>
	public void whenDeactivated() {
		qmark.GetComponent<QMarkManager> ().InstantHide ();
		User.hasDirectMatch = false;
		User.hasDirectMatchAccepted = false;
		Game.dmrequestData = null;
	}

	void OnDestroy() {
		OverlayCoinEarnedController.onCoinEarned -= onCoinEarned;
		NetworkManager.onServer -= onServer;
		DOTween.Kill ("tweenmatching");
	}
}
