/*
 * Shows a list of top players drawn from the user's Facebook friends. Opening the section clears
 * old rows and starts a spinning loader. Once the section is active, it subscribes to the
 * friends-fetched event and asks FBManager for friends, and that list is sent to the server as
 * getBestPlayers. The server signals bestPlayersArrived through NetworkManager.onServer, which
 * fades and stops the loader and builds one prefab row for each entry in Friends.list.
 * Deactivation unsubscribes, clears the rows and kills the loader tween.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using System;
using SA.Analytics.Google;

public class BestController : MonoBehaviour {

	public GameObject Canvas;
	public GameObject Content;
	public GameObject loop;
	public GameObject Overlay;

	public DashboardMainController dmc;

	public GameObject inviteButton;

	private void Awake() {
		NetworkManager.onServer += onServer;
	}

	private void Start () {
		Canvas.SetActive (false);
	}

	private void onServer(string type){
		if (type == "bestPlayersArrived") {
			// The fade uses the id "bp" and the endless rotation uses "bpLooping", so each can be
			// killed separately; OnDestroy kills both.
			loop.GetComponent<Image> ().DOFade (0, 0.25f)
				.SetId ("bp");
			DOTween.Kill ("bpLooping");
			buildFriendItems ();
		}
	}

	private void onFBFriendsFetched(){
		JSONObject msg = new JSONObject (JSONObject.Type.OBJECT);
		msg.AddField ("type", "getBestPlayers");
		msg.AddField ("friends", new JSONObject(FBManager.friendList));
		NetworkManager.say (msg);
	}

	public void inviteButtonClicked(){
		FBManager.inviteToMatch ();
	}

	//=============================== for sections =================================================
	public void whenBeforeActivated(){
		Manager.Client.SendScreenHit ("BestPlayersScene");
		Canvas.SetActive (true);
		destroyFriends ();
		// Destroy is deferred to the end of the frame, so the children stay in place and indexing
		// by i up to childCount still visits each one.
		for (int i = 0; i < Content.transform.childCount; i++) {
			Destroy (Content.transform.GetChild (i).gameObject);
		}
		loop.GetComponent<Image> ().DOFade (1, 0.25f)
			.SetId ("bp");
		loop.transform.DOLocalRotate (new Vector3 (0, 0, -360), 0.5f, RotateMode.LocalAxisAdd)
			.SetEase (Ease.Linear)
			.SetLoops (-1, LoopType.Incremental)
			.SetId("bpLooping");
	}

	public void whenActivated(){
		FBManager.onFBFriendsFetched += onFBFriendsFetched;
		FBManager.getFriends (Storage.getdata("authkey")); //called for sure
	}

	public void whenBeforeDeactivated(){
		FBManager.onFBFriendsFetched -= onFBFriendsFetched;
	}

	public void whenDeactivated(){
		destroyFriends ();
		DOTween.Kill ("bpLooping");
		Canvas.SetActive (false);
		Overlay.SetActive (false); 
	}


	//=============================functions ================================
	private void buildFriendItems(){ //current user , country,coin
		for (int i = 0; i < Friends.list.Count; i++) {
			GameObject p = Instantiate (Resources.Load ("Prefabs/BestPlayerListItemPrefab", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
			p.transform.SetParent (Content.transform, false);
			p.GetComponent<BestPlayerListItemController> ().build (Friends.list [i], i);
		}
		// Each row is given 150 units of height, so 4 entries make the scrollable content 600
		// tall.
		Content.GetComponent<RectTransform> ().sizeDelta = new Vector2 (0.0f, 150 * Friends.list.Count);
	}

	private void destroyFriends(){ 
		for (int i = 0; i < Content.transform.childCount; i++) {
			Destroy (Content.transform.GetChild (i).gameObject);
		}
	}

	private void OnDestroy() {
		FBManager.onFBFriendsFetched -= onFBFriendsFetched;
		NetworkManager.onServer -= onServer;
		destroyFriends ();
		DOTween.Kill ("bpLooping");
		DOTween.Kill ("bp");
	}

}
