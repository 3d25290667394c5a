/*
 * Online-friends section that lists friends who can be challenged directly. Activation resets the
 * direct-match flags, clears the rows, shows a spinning loader and asks FBManager for Facebook
 * friends, and that list goes to the server as getOnlineFriends. On friendsArrived the loader
 * stops, and either the no-friends notice pops in or one row is built for each friend, with each
 * row knowing its index. Picking a row copies that friend into a fresh Game.opponent and moves to
 * level selection.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using SA.Analytics.Google;

public class FriendsController : MonoBehaviour {

	public GameObject Canvas;
	public GameObject Content;
	public GameObject loop;
	public GameObject nofriends;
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
		if (type == "friendsArrived") {
			loop.GetComponent<Image> ().DOFade (0, 0.25f).SetId("fc");
			DOTween.Kill ("fcLooping");
			// The notice starts at scale 0 from whenBeforeActivated, so an empty list scales it to
			// 1 with an elastic bounce.
			if (Friends.list.Count == 0) {
				nofriends.transform.DOScale (new Vector3 (1, 1, 1), 0.5f).SetId ("fc")
					.SetEase (Ease.OutElastic);
			} else {
				buildFriendItems ();
			}
		}
	}

	public void inviteButtonClicked(){
		FBManager.inviteToMatch ();
	}

	//=============================== for sections =================================================
	public void whenBeforeActivated(){
		Manager.Client.SendScreenHit ("OnlineFriendsScene");
		Canvas.SetActive (true);
		// Both direct-match flags are cleared on each visit; playClicked sets hasDirectMatch back
		// to true.
		User.hasDirectMatch = false;
		User.hasDirectMatchAccepted = false;
		destroyFriends ();
		nofriends.transform.localScale = new Vector3 (0, 0, 0);
		for (int i = 0; i < Content.transform.childCount; i++) {
			Destroy (Content.transform.GetChild (i).gameObject);
		}
		loop.GetComponent<Image> ().DOFade (1, 0.25f).SetId ("fc");
		loop.transform.DOLocalRotate (new Vector3 (0, 0, -360), 0.5f, RotateMode.LocalAxisAdd)
			.SetEase (Ease.Linear)
			.SetLoops (-1, LoopType.Incremental)
			.SetId("fcLooping");
	}

	public void playClicked(int friendIndex){
		// friendIndex is the index given to the row in buildFriendItems, so it points into the
		// same Friends.list; the overlay stays up until whenDeactivated hides it.
		Overlay.SetActive (true);
		User.hasDirectMatch = true;
		// A new Opponent is created so that no field from an earlier match is kept; only the six
		// fields below are copied into it.
		Game.opponent = new Opponent (); //reset
		Game.opponent.facebook_id = Friends.list [friendIndex].facebook_id;
		Game.opponent.first_name = Friends.list [friendIndex].first_name;
		Game.opponent.last_name = Friends.list [friendIndex].last_name;
		Game.opponent.country = Friends.list [friendIndex].country;
		Game.opponent.coins = Friends.list [friendIndex].coins;
		Game.opponent.experience = Friends.list [friendIndex].experience;
		dmc.shiftToNewSection ("LevelSelect");
	}

	private void onFBFriendsFetched(){
		JSONObject msg = new JSONObject (JSONObject.Type.OBJECT);
		msg.AddField ("type", "getOnlineFriends");
		msg.AddField ("friends", new JSONObject(FBManager.friendList));
		NetworkManager.say (msg);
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
		DOTween.Kill ("fcLooping");
		Canvas.SetActive (false);
		Overlay.SetActive (false); 
	}
		

	//=============================functions ================================
	private void buildFriendItems(){ //current user , country,coin
		for (int i = 0; i < Friends.list.Count; i++) {
			GameObject p = Instantiate (Resources.Load ("Prefabs/FriendListItemPrefab", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
			p.transform.SetParent (Content.transform, false);
			p.GetComponent<FriendListItemController> ().build (this, Friends.list [i], i);
		}
		// Each row gets 150 units, so 3 friends give a content area 450 tall.
		Content.GetComponent<RectTransform> ().sizeDelta = new Vector2 (0.0f, 150 * Friends.list.Count);
	}

	private void destroyFriends(){ 
		for (int i = 0; i < Content.transform.childCount; i++) {
			Destroy (Content.transform.GetChild (i).gameObject);
		}
	}
		
	private void OnDestroy() {
		NetworkManager.onServer -= onServer;
		FBManager.onFBFriendsFetched -= onFBFriendsFetched;
		destroyFriends ();
		DOTween.Kill ("fcLooping");
		DOTween.Kill ("fc");
	}

}
