/*
 * Static bridge to the Facebook SDK and the Graph API. Login, sharing, invites, permissions,
 * friends and avatar pictures are requested here, and every result goes out through a static
 * event. build must run first: it attaches a no-op handler to each event so raising one never
 * meets a null delegate, and it creates the avatar caches and friend list. It also initializes the
 * SDK, or raises onInitted at once if the SDK is already initialized. Avatar requests carry the id
 * in the request Tag, so the shared callbacks know which cache entry and event to fill.
 */
using Facebook.Unity;
using System;
using UnityEngine;
using System.Collections.Generic;
using BestHTTP;

public class FBManager : MonoBehaviour {

	public delegate void onInittedEvent();
	public static event onInittedEvent onInitted;

	public delegate void onAccessTokenArrivedEvent(string at);
	public static event onAccessTokenArrivedEvent onAccessTokenArrived;

	public delegate void onPublishAccessTokenArrivedEvent(string at);
	public static event onPublishAccessTokenArrivedEvent onPublishAccessTokenArrived;

	public delegate void onShareGamePhotoEvent(string result);
	public static event onShareGamePhotoEvent onShareGamePhoto;

	public delegate void onFBPermissionEvent(string result);
	public static event onFBPermissionEvent onFBPermission;

	public delegate void onFBFriendsFetchedEvent();
	public static event onFBFriendsFetchedEvent onFBFriendsFetched;

	public delegate void onAvatarArrivedEvent(string fbid, Sprite sprite);
	public static event onAvatarArrivedEvent onAvatarArrived;

	public delegate void onLowResAvatarArrivedEvent(string fbid, Sprite sprite);
	public static event onLowResAvatarArrivedEvent onLowResAvatarArrived;

	/// <summary>
	/// Each cache maps an id to a sprite. A cached id is answered synchronously, without a request.
	/// </summary>
	private static Dictionary <string, Sprite > avatarList = null;
	private static Dictionary <string, Sprite > lowResAvatarList;

	public static bool hasFriendsFetching = false;

	public static List <string> friendList;

	/// <summary>
	/// Each call adds another no-op handler and replaces both caches and the friend list.
	/// </summary>
	public static void build() {

		onLowResAvatarArrived += onLowResAvatarArrivedSilence;
		onAvatarArrived += onAvatarArrivedSilence;
		onInitted += onInittedSilence;
		onFBFriendsFetched += onFBFriendsFetchedEventSilence;
		onAccessTokenArrived += onAccessTokenArrivedEventSilence;
		onShareGamePhoto += onShareGamePhotoSilence;
		onFBPermission += onFBPermissionSilence;
		onPublishAccessTokenArrived += onPublishAccessTokenArrivedSilence;

		avatarList = new Dictionary<string, Sprite> ();
		lowResAvatarList = new Dictionary<string, Sprite> ();
		friendList = new List<string> ();

		if (!FB.IsInitialized) {
			FB.Init (init);
		} else {
			onInitted ();
		}

	}

	private static void onPublishAccessTokenArrivedSilence (string result) {

	}

	private static void onShareGamePhotoSilence (string result) {

	}

	private static void onFBPermissionSilence (string result) {

	}

	private static void onAccessTokenArrivedEventSilence (string at) {

	}

	private static void onAvatarArrivedSilence (string fbid, Sprite sprite) {}

	private static void onLowResAvatarArrivedSilence (string fbid, Sprite sprite) {}

	private static void onInittedSilence () { }

	private static void onFBFriendsFetchedEventSilence () { }

	/// <summary>
	/// Runs as the FB.Init callback.
	/// </summary>
	private static void init () {

		print ("FB is initted");
		FB.ActivateApp ();
		onInitted ();

	}

	public static void activate () {
		if (FB.IsInitialized) {
			FB.ActivateApp ();
		}
	}

	public static void getPermission (string authkey) {

		HTTPRequest req = new HTTPRequest (new Uri ("https://graph.facebook.com/v2.7/me/permissions?access_token=" + authkey), HTTPMethods.Get, false, false, OnServerPermissionsArrived);
		req.Send ();

	}

	/// <summary>
	/// Subscribers receive the raw response body, or "err" when no response arrived.
	/// </summary>
	private static void OnServerPermissionsArrived (HTTPRequest request, HTTPResponse response) {

		if (response != null) {
			onFBPermission (response.DataAsText);
		} else {
			onFBPermission ("err");
		}

	}

	/// <summary>
	/// Only one paged fetch runs at a time; the flag is cleared when the last page arrives or a page
	/// fails, so a later call can fetch again.
	/// </summary>
	public static void getFriends (string authkey) {

		if (!hasFriendsFetching) {
			hasFriendsFetching = true;
			friendList = new List<string> ();
			HTTPRequest req = new HTTPRequest (new Uri ("https://graph.facebook.com/v2.7/me/friends?access_token=" + authkey + "&limit=100"), HTTPMethods.Get, false, false, OnServerFriendsArrived);
			req.Send ();
		}

	}

	public static void getFriendsNext (string next) {

		// Follows a paging link back into the same callback, so pages are chained one request at a
		// time.
		HTTPRequest req = new HTTPRequest (new Uri (next), HTTPMethods.Get, false, false, OnServerFriendsArrived);
		req.Send ();

	}

	/// <summary>
	/// Every page appends its ids to friendList. A page that has a next link triggers the next
	/// request. The last page clears the flag and raises onFBFriendsFetched. A null response clears
	/// the flag without raising anything, and the ids gathered so far stay in the list.
	/// </summary>
	private static void OnServerFriendsArrived (HTTPRequest request, HTTPResponse response) {

		if (response != null) {

			JSONObject json = new JSONObject (response.DataAsText);

			if (json ["paging"].HasField("next")) {
				addFriend (json ["data"]);
				// Backslashes are stripped from the next link before it is used as a Uri.
				getFriendsNext (json ["paging"] ["next"].str.Replace ("\\", String.Empty));
			} else {
				addFriend (json ["data"]);
				hasFriendsFetching = false;
				onFBFriendsFetched ();
			}

		} else {
			hasFriendsFetching = false;
		}

	}

	private static void addFriend (JSONObject data) {
		for (int i = 0; i < data.Count; i++) {
			friendList.Add (data [i] ["id"].str);
		}
	}

	public static void getAvatar (string authkey, string fbid) {

		if (avatarList.ContainsKey(fbid)) {
			onAvatarArrived (fbid, avatarList [fbid]);
		} else {
			HTTPRequest req;
			// Ids whose first eight characters match this prefix are fetched as PNGs from the
			// game's avatarUrl setting. Other ids use the Graph picture at 128px.
			if (fbid.Substring (0, 8) == "19820102") {
				req = new HTTPRequest (new Uri (GameSettings.pack["avatarUrl"].str + "/" + fbid + ".png"), HTTPMethods.Get, false, false, OnServerAvatarArrived);
			} else {
				req = new HTTPRequest (new Uri ("https://graph.facebook.com/v2.7/" + fbid + "/picture?access_token=" + authkey + "&type=square&width=128&height=128"), HTTPMethods.Get, false, false, OnServerAvatarArrived);
			}
			req.Tag = fbid;
			req.Send ();
		}

	}

	private static void OnServerAvatarArrived (HTTPRequest request, HTTPResponse response) {

		// A missing response or an undecodable texture raises nothing. The sprite takes a fixed
		// 128×128 rect from the texture's origin.
		if (response != null && response.DataAsTexture2D != null) {
			string fbid = (string) request.Tag;
			// Two requests for the same id can both complete, so the first sprite wins and the
			// second texture is destroyed.
			if (!avatarList.ContainsKey (fbid)) {
				avatarList.Add(fbid, Sprite.Create(response.DataAsTexture2D, new Rect(0, 0, 128, 128), new Vector2(0, 0)));
			} else {
				Destroy (response.DataAsTexture2D);
			}
			onAvatarArrived (fbid, avatarList [fbid]);
		}

	}

	public static void getLowResAvatar (string authkey, string fbid) {

		if (lowResAvatarList.ContainsKey(fbid)) {
			onLowResAvatarArrived (fbid, lowResAvatarList [fbid]);
		} else {
			// Same flow as getAvatar, at 32px and always from Graph.
			HTTPRequest req = new HTTPRequest (new Uri ("https://graph.facebook.com/v2.7/" + fbid + "/picture?access_token=" + authkey + "&type=square&width=32&height=32"), HTTPMethods.Get, false, false, OnServerLowResAvatarArrived);
			req.Tag = fbid;
			req.Send ();
		}

	}

	private static void OnServerLowResAvatarArrived (HTTPRequest request, HTTPResponse response) {

		// Duplicate completions keep the first sprite and destroy the later texture, as with
		// full-size avatars.
		if (response != null && response.DataAsTexture2D != null) {
			string fbid = (string) request.Tag;
			if (!lowResAvatarList.ContainsKey (fbid)) {
				lowResAvatarList.Add(fbid, Sprite.Create(response.DataAsTexture2D, new Rect(0, 0, 32, 32), new Vector2(0, 0)));
			} else {
				Destroy (response.DataAsTexture2D);
			}
			onLowResAvatarArrived (fbid, lowResAvatarList [fbid]);
		}

	}

	/// <summary>
	/// Destroys the texture and sprite of every cached full-size avatar except the user's and the
	/// current opponent's. The keys are copied first because removing entries while enumerating the
	/// dictionary would throw. The low-res cache is left untouched.
	/// </summary>
	public static void purgeAvatars () {

		List <string> keys = new List<string>(avatarList.Keys);
		foreach (string fbid in keys) {
			if (fbid != User.facebook_id && (Game.opponent == null || fbid != Game.opponent.facebook_id)) {
				Destroy(avatarList [fbid].texture);
				Destroy(avatarList[fbid]);
				avatarList.Remove(fbid);
			}
		}

	}

	public static bool isLogged () {
		return FB.IsLoggedIn;
	}

	/// <summary>
	/// Posts the PNG under a random file name and tags the opponent at fixed coordinates 90,80.
	/// Game.opponent is dereferenced, so an opponent must be set.
	/// </summary>
	public static void shareGamePhoto (string authkey, Texture2D tex) {

		SA.Analytics.Google.Manager.Client.SendEventHit("social", "sharedPhoto", String.Empty, -1, false);

		string tag = "[{\"tag_uid\":\"_userid_\",\"x\":90,\"y\":80}]";

		tag = tag.Replace ("_userid_", Game.opponent.facebook_id);

		HTTPRequest req = new HTTPRequest (new Uri ("https://graph.facebook.com/v2.7/me/photos?access_token=" + authkey), HTTPMethods.Post, false, false, shareGamePhotoResult);
		req.AddBinaryData("image", tex.EncodeToPNG(), GameUtils.getRandomString (10, 20) + ".png");
		req.AddField ("tags", tag);
		req.Send ();

	}

	public static void shareGamePhotoResult (HTTPRequest request, HTTPResponse response) {

		// A body containing the marker text is reported as "error", and any other body as
		// "success". A null response raises nothing.
		if (response != null) {
			if (response.DataAsText.Contains ("#200")) {
				onShareGamePhoto ("error");
			} else {
				onShareGamePhoto ("success");
			}
		}

	}

	public static void shareDefault () {

		SA.Analytics.Google.Manager.Client.SendEventHit("social", "sharedDefault", String.Empty, -1, false);
		FB.Mobile.ShareDialogMode = ShareDialogMode.WEB;
		FB.FeedShare (
			"", 
			new Uri("http://share.example/nextbackgammon/canvas/"), 
			Localization.get("defaultShareTitle"),
			Localization.get("defaultShareLink"),
			Localization.get("defaultShareContent"), 
			new Uri("http://share.example/nextbackgammon/pages/assets/images/share2.png"), 
			"", 
			shareExperienceResult);
	}

	/// <summary>
	/// The localized content has its __experience__ placeholder replaced by the given value.
	/// </summary>
	public static void shareExperience (string experience) {

		SA.Analytics.Google.Manager.Client.SendEventHit("social", "sharedExperience", String.Empty, -1, false);
		FB.Mobile.ShareDialogMode = ShareDialogMode.WEB;
		FB.FeedShare (
			"", 
			new Uri("http://share.example/nextbackgammon/canvas/"), 
			Localization.get("experienceShareTitle"),
			Localization.get("experienceShareLink"),
			Localization.get("experienceShareContent").Replace("__experience__", experience), 
			new Uri("http://share.example/nextbackgammon/pages/assets/images/share.png"), 
			"", 
			shareExperienceResult);
	}

	private static void shareExperienceResult (IShareResult result) {

	}

	public static void inviteToMatch () {

		SA.Analytics.Google.Manager.Client.SendEventHit("social", "matchInvite", String.Empty, -1, false);
		FB.AppRequest (
			Localization.get("inviteToMatch"), 
			null,
			null,
			null,
			null,
			null, 
			Localization.get("inviteToMatchFriendSelectTitle"),
			inviteCallBack);
	}

	private static void inviteCallBack (IAppRequestResult result) {

		if (!result.Cancelled) {

		}

	}

	public static void inviteToApp () {

		SA.Analytics.Google.Manager.Client.SendEventHit("social", "appInvite", String.Empty, -1, false);
		List<object> filters = new List<object>();
		// The filter restricts the friend selector to people who do not use the app.
		filters.Add("app_non_users");
		FB.AppRequest(
			Localization.get("inviteToApp"), 
			null, 
			filters,
			null,
			null,
			null, 
			Localization.get("inviteToAppFriendSelectTitle"),
			appInviteCallBack);

	}

	private static void appInviteCallBack (IAppRequestResult result) {

		// Recipient ids are joined with commas and the trailing comma is trimmed. For example,
		// recipients 1 and 2 give "1,2". The result is sent as an invitedFriends message.
		if (!result.Cancelled) {

			JSONObject json = new JSONObject (result.RawResult);
			if (json.HasField ("to")) {
				string to = String.Empty;
				print (json.GetField ("to").Count);
				for (int i = 0; i < json.GetField ("to").Count; i++) {
					to += json["to"][i].str + ",";
				}
				to = to.Remove (to.Length - 1);
				JSONObject data = new JSONObject (JSONObject.Type.OBJECT);
				data.AddField ("type", "invitedFriends");
				data.AddField ("to", to);
				NetworkManager.say (data);
			}

		}

	}

	public static void loginPublish () {

		FB.LogInWithPublishPermissions (new List<string>() {"publish_actions"}, loginPublishCallBack);

	}

	/// <summary>
	/// Subscribers get the current token string, or "cancelled" on either a cancel or an error.
	/// </summary>
	private static void loginPublishCallBack (ILoginResult result) {

		if (result.Error == null) {
			if (result.Cancelled) {
				onPublishAccessTokenArrived ("cancelled");
			} else {
				onPublishAccessTokenArrived (AccessToken.CurrentAccessToken.TokenString);
			}
		} else {
			onPublishAccessTokenArrived ("cancelled");
		}

	}

	public static void login () {

		// Logging out first forces a fresh read-permission login. loginCallBack then sends the
		// token or "cancelled" the same way as the publish login.
		FB.LogOut ();
		FB.LogInWithReadPermissions (new List<string> () { "public_profile", "user_friends", "user_hometown", "user_location" }, loginCallBack);
	}

	private static void loginCallBack (ILoginResult result) {

		if (result.Error == null) {
			if (result.Cancelled) {
				print ("Facebook login cancelled");
				onAccessTokenArrived ("cancelled");
			} else {
				print ("Facebook login done");
				onAccessTokenArrived (AccessToken.CurrentAccessToken.TokenString);
			}
		} else {
			print (result.Error);
			onAccessTokenArrived ("cancelled");
		}

	}

}
