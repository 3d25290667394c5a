/*
 * Drives the board scene by coordinating the dice, checkers, user area, helper and overlay
 * components on the same GameObject. Awake logs analytics, builds those components and subscribes
 * to server and gameplay events. Start then does one of three things: schedules the result screen
 * for an ended game, restores a recovered game, or plays the screenshot reveal transition. Server
 * messages, dice rolls and checker moves become calls on the components and game messages sent
 * through NetworkManager.say. When the game ends, a screenshot is stored in
 * DashboardMainController.screenshot and the result scene loads; a disconnect fades out to the
 * router scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.SceneManagement;
using SA.Analytics.Google;

public class BoardController : MonoBehaviour {

	public Camera cam;

	public GameObject TransitionCover;
	public GameObject TransitionLayer;

	private DiceManager dm;
	private CheckersManager cm;
	private UserAreaController uac;
	private HelperManager hm;
	private OverlayBoardController obc;

	private bool isEnabled;

	private void Awake() {

		Manager.Client.SendScreenHit ("BoardScene");
		if (Storage.getdata ("darkBoardThemeState") == "y") {
			Manager.Client.SendEventHit ("playing", "darkBoard", "y", -1);
		} else {
			Manager.Client.SendEventHit ("playing", "darkBoard", "n", -1);
		}
		if (Storage.getdata ("soundEffectsState") == "y") {
			Manager.Client.SendEventHit ("playing", "soundEffects", "y", -1);
		} 
		else {
			Manager.Client.SendEventHit ("playing", "soundEffects", "n", -1);
		}


		AdmobManager.reload ();
		NetworkManager.onDisconnect += onDisconnect;

		hm = GetComponent<HelperManager> ();
		uac = GetComponent<UserAreaController> ();
		dm = GetComponent<DiceManager> ();
		cm = GetComponent<CheckersManager> ();
		obc = GetComponent<OverlayBoardController> ();

		obc.build (this);
		cm.build (this, hm);
		uac.build ();

		enable ();

	}

	private void onDisconnect(){
		sleep ();
	}

	private void Start() {

		Storage.setdata ("showAds", "y");

		// An ended game skips the transition: its listeners are removed and the result screenshot
		// is taken after 3 seconds.
		if (Game.state == "gameEnded") {
			disable ();
			DOVirtual.DelayedCall (3f, getReadyForShift);
			return;
		}

		if (Game.isRecovered) { //app recovered from background
			TransitionCover.GetComponent<CoverController> ().hide ();
			doUserRecovery ();
			return;
		}

		doTransitionAnimation ();
		SoundManagerHook.sm.play ("game_started");

	}

	private void doTransitionAnimation() {

		TransitionLayer.SetActive (true);

		GameObject forground = TransitionLayer.transform.Find("Forground").gameObject;
		GameObject mask = TransitionLayer.transform.Find ("Mask").gameObject;

		SpriteRenderer foregroundSpriteRenderer = forground.GetComponent<SpriteRenderer> ();
		// The screenshot left by the previous scene becomes a full-screen sprite, and the mask
		// then grows over it from scale 0 to 40 in 1.5 s.
		foregroundSpriteRenderer.sprite = Sprite.Create (DashboardMainController.screenshot, new Rect (0f, 0f, Screen.width, Screen.height), new Vector2 (0.5f, 0.5f));
	
		forground.transform.localScale = new Vector3 (1, 1, 1);
		// Sprite.Create uses 100 pixels per unit by default, so on a 1920x1080 screen the sprite
		// is 19.2 units wide. With orthographicSize 5, the view is 10 / 1080 * 1920 ≈ 17.78 units
		// wide, so the scale is ≈ 0.926 and the image exactly fills the camera width.
		float spriteWidth = foregroundSpriteRenderer.sprite.bounds.size.x;
		double orthoHeight = cam.orthographicSize * 2.0f;
		double viewWidth = orthoHeight / Screen.height * Screen.width;
		float scale = (float)(viewWidth / spriteWidth);
		forground.transform.localScale = new Vector3 (scale, scale, scale);

		forground.transform.localPosition = new Vector3 (0, 0, 0);
		mask.transform.localScale = new Vector3 (0, 0, 0);

		mask.transform.DOScale (new Vector3 (40f, 40f, 40f), 1.5f)
			.SetEase (Ease.OutQuart)
			.OnComplete (transitionAnimationDone)
			.SetId("pyt");

	}

	private void transitionAnimationDone() {
		// The texture is destroyed as soon as the reveal ends, and the static reference is cleared
		// so no later scene reads a destroyed texture.
		DestroyImmediate (DashboardMainController.screenshot, true);
		DashboardMainController.screenshot = null;
		Destroy (TransitionLayer);
	}

	private void doUserRecovery() {

		Game.isRecovered = false;

		if (Game.state == "created") { //nothing to recover
			return;
		}

		uac.updateTableChip ();
		play ();

		// A doubling request still pending at recovery reopens the matching panel: the round user
		// waits for an answer, while the other player is asked to respond with the saved type.
		// Setting it back to "none" keeps it from reopening on the next recovery.
		if (Game.doubleRequestType != "none") {
			if (Game.isRoundUser ()) {
				uac.pause ();
				obc.openAwaiting ();
			} else {
				Game.dtype = Game.doubleRequestType;
				uac.pause ();
				obc.openRaiseResponse ();
			}
			Game.doubleRequestType = "none";
		}

	}

	public void sleep() { //shift to router scene by fading out

		TransitionCover.GetComponent<CoverController> ().show ();
		DOVirtual.DelayedCall (0.25f, shiftToRouterScene);
			
	}

	private void shiftToRouterScene() {
		UnityEngine.SceneManagement.SceneManager.LoadScene("RouterScene");
	}

	private void enable(){
		// The flag makes enable and disable idempotent, so handlers are never subscribed twice and
		// a repeated disable does nothing.
		if (isEnabled) {
			return;
		}
		isEnabled = true;
		NetworkManager.onServer += onServer;
		DiceManager.onDiceRolled += onDiceRolled;
		Game.onCheckerMove += onCheckerMove;
		UserAreaController.onWantToExit += onWantToExit;
	}

	private void disable(){
		if (!isEnabled) {
			return;
		}
		isEnabled = false;
		NetworkManager.onServer -= onServer;
		DiceManager.onDiceRolled -= onDiceRolled;
		Game.onCheckerMove -= onCheckerMove;
		UserAreaController.onWantToExit -= onWantToExit;
	}

	private void onWantToExit(){
		Manager.Client.SendEventHit ("playing", "game", "wantToExit", -1);
		obc.openExit ();
	}

	public void openDoubleArea(){
		Manager.Client.SendEventHit ("playing", "game", "doubleRequest", -1);
		obc.openRaise ();
	}

	public void checkDouble(){
		// The double button appears only on the user's own turn, before the dice are played, and
		// while allAmount is non-zero; the doublingResponse path sets allAmount to 0, which keeps
		// the button hidden afterwards.
		if (Game.isRoundUser () && Game.allAmount != 0 && !Game.dicePlayed) {
			cm.showDoubleButton ();
		}
	}
		
	public void onDiceRolled(){ 
		//send event
		if (Game.isRoundUser ()) {
			JSONObject msg = new JSONObject (JSONObject.Type.OBJECT);
			msg.AddField ("type", "game");
			msg.AddField ("msg", "dicePlayed");
			NetworkManager.say (msg);

			DOVirtual.DelayedCall (1.5f, playYourTurn).SetId("pyt");;
		}
		cm.hideDoubleButton ();

	}

	private void playYourTurn(){
		cm.play ();
	}

	public void onMovesDone(){

		JSONObject movePacks = new JSONObject ();

		// Each saved pack becomes its own nested list of move objects, so two packs of one move
		// each give [[{dice,checkerid,from,to}],[{...}]].
		foreach (List<Move> pack in Game.savedMovePacks) {
			JSONObject pk = new JSONObject ();
			foreach (Move m in pack) {
				JSONObject ms = new JSONObject ();
				ms.AddField ("dice", m.dice);
				ms.AddField ("checkerid", m.checkerid);
				ms.AddField ("from", m.from);
				ms.AddField ("to", m.to);
				pk.Add (ms);
			}
			movePacks.Add (pk);
		}
				
		JSONObject msg = new JSONObject (JSONObject.Type.OBJECT);
		msg.AddField ("type", "game");
		msg.AddField ("msg", "movesDone");
		msg.AddField ("cm", Game.cm);
		msg.AddField ("moves", movePacks);
		NetworkManager.say (msg);

	}

	private void onCheckerMove(){
		JSONObject msg = new JSONObject (JSONObject.Type.OBJECT);
		msg.AddField ("type", "game");
		msg.AddField ("msg", "checkerPlayed");
		msg.AddField ("cm", Game.cm);
		NetworkManager.say (msg);
	}

	private void play(){
		if (Game.isRoundUser ()) {
			SoundManagerHook.sm.play ("my_round");
		}
		dm.play ();
		uac.play ();
		checkDouble ();
	}

	public void userAreaPause(){
		uac.pause ();
	}

	public void openAwaiting(){
		obc.openAwaiting ();
	}

	public void getReadyForExit(){
		DOVirtual.DelayedCall (0.5f, sendExit).SetId("pyt");;
	}

	private void sendExit(){
		JSONObject msg = new JSONObject (JSONObject.Type.OBJECT);
		msg.AddField ("type", "game");
		msg.AddField ("msg", "userExit");
		NetworkManager.say (msg);
	}

	private void onServer(string type){ //listener for network messages
		if (type == "play") {
			play ();
		}
		if (type == "doubling") {
			uac.pause ();
			obc.openRaiseResponse ();
			Manager.Client.SendEventHit ("playing", "game", "doubleRespond", -1);
		}
		if (type == "doublingResponse") { //response arrived 
			if (Game.isRoundUser ()) { //if it my time then close existing waiting panel
				cm.hideDoubleButton ();
				obc.closeAwaiting ();
				Game.allAmount = 0; //reset allAmount
				dm.play ();
			}
			uac.updateTableChip (); //update table chip
			uac.resume ();
		}
		if (type == "opponentDicePlayed") {
			dm.drop ();
		}
		if (type == "opponentCheckerPlayed") {
			cm.repositionCheckers (false);
		}
		// Input and server handling are switched off before the 1 s wait, and the "pyt" id lets
		// OnDestroy cancel that delayed call.
		if (type == "gameEnded") {
			disable ();
			dm.die ();
			DOVirtual.DelayedCall (1f, getReadyForShift).SetId ("pyt");
		}
	}

	private void getReadyForShift(){ //if server sends winnerInfo msg until 1 sec, then ready to shift scene
		StartCoroutine (takeScreenShotAndShift ());
	}

	IEnumerator takeScreenShotAndShift(){
		//take a screenshot 
		yield return new WaitForEndOfFrame ();

		// The read waits for the end of the frame so that ReadPixels copies the fully rendered
		// screen; the texture stays in the static field for the next scene's transition.
		int width = Screen.width;
		int height = Screen.height;
		DashboardMainController.screenshot = new Texture2D (width, height, TextureFormat.RGB24, false);
		DashboardMainController.screenshot.ReadPixels (new Rect (0, 0, width, height), 0, 0);
		DashboardMainController.screenshot.Apply ();
		if(GameUtils.isIpad ()){
			UnityEngine.SceneManagement.SceneManager.LoadScene("ResultScene_ipad");
		}else{
			UnityEngine.SceneManagement.SceneManager.LoadScene("ResultScene");
		}
	}

	private void OnDestroy() {
		disable ();
		// Passing false kills every pending "pyt" tween or delayed call without running its
		// completion, so no callback fires into a destroyed scene.
		DOTween.Kill ("pyt", false);
		NetworkManager.onDisconnect -= onDisconnect;
	}

}
