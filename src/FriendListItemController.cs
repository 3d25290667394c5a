/*
 * Fills one row of a friends list from a Friend record and forwards a play click to the owning
 * FriendsController with the row's index. The avatar arrives later through a static event shared
 * by all rows, is matched on facebook id and faded in under a per-row tween id. Rows alternate
 * background colours, and the play button is hidden when the friend's coins are below the first
 * level's entry or the friend isn't awaiting.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;


public class FriendListItemController : MonoBehaviour {

	public Image ItemBackground;
	public Image face;
	public TextMeshProUGUI experienceText;
	public TextMeshProUGUI coinsText;
	public TextMeshProUGUI friendNameText;
	public TextMeshProUGUI state;
	public Button buttonPlay;
	public Color colorStep1;
	public Color colorStep2;
	public string fbid;

	string id;
    FriendsController fc;
    int counter;

    public void build (FriendsController fc, Friend friend, int counter)
	{
        this.counter = counter;
        this.fc = fc;


		id = fbid + GameUtils.getRandomString (2, 4);

		FBManager.onLowResAvatarArrived += onLowResAvatarArrived;

        this.experienceText.text = friend.experience.ToString();
        this.coinsText.text = GameUtils.formatUserCoin(friend.coins);
        this.friendNameText.text = friend.first_name + " " + friend.last_name;
        this.fbid = friend.facebook_id;

        FBManager.getLowResAvatar (Storage.getdata ("authkey"), this.fbid);


        // Rows 0, 2, 4 get colorStep1; rows 1, 3, 5 get colorStep2.
        if (counter%2 == 0) {
            ItemBackground.color= colorStep1;
		} else {
            ItemBackground.color= colorStep2;
		}

        // The coin value of the first entry under the pack's levels is the minimum needed to play.
        if (friend.coins < GameSettings.pack["levels"][0]["coins"].f) {
			buttonPlay.gameObject.SetActive (false);
		}

        // Any state other than "awaiting" is shown as "playing"; only awaiting friends keep the
        // label hidden and the button available.
        if (friend.state != "awaiting") {
            state.text = "playing";
            buttonPlay.gameObject.SetActive(false);
        } else {
            state.gameObject.SetActive(false);
        }
	}

    /// <summary>
    /// Passes counter back, so the controller identifies the friend by its position in the list.
    /// </summary>
    public void playClicked()
    {
        fc.playClicked(counter);
    }

	void onLowResAvatarArrived (string _fbid, Sprite sprite)
	{
		if (_fbid == fbid) {
			face.sprite = sprite;

			face.DOFade (1.0f, 0.25f).SetId (id);
		}
	}

	void OnDestroy ()
	{
		FBManager.onLowResAvatarArrived -= onLowResAvatarArrived;

		DOTween.Kill (id);
	}
}
