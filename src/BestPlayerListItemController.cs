/*
 * Fills one leaderboard row from a Friend and shows the friend's 32px avatar once FBManager
 * delivers it.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

public class BestPlayerListItemController : MonoBehaviour {

	public Image ItemBackground;
	public Image face;
	public TextMeshProUGUI experienceText;
	public TextMeshProUGUI coinsText;
	public TextMeshProUGUI friendNameText;
	public TextMeshProUGUI counterText;

	public Color colorStep1;
	public Color colorStep2;

	public string fbid;

	private string id;

	public void build (Friend friend, int counter) {
		
		id = fbid + GameUtils.getRandomString (2, 4);

		// The handler is attached before the request because a cached avatar is raised
		// synchronously inside getLowResAvatar.
		FBManager.onLowResAvatarArrived += onLowResAvatarArrived;

		experienceText.text = friend.experience.ToString ();
		coinsText.text = GameUtils.formatUserCoin (friend.coins);
		friendNameText.text = friend.first_name + " " + friend.last_name;
		fbid = friend.facebook_id;
		counterText.text = (counter + 1).ToString ();
		FBManager.getLowResAvatar (Storage.getdata ("authkey"), fbid);

		// Rows alternate colours, and counter 0 gets colorStep1.
		if (counter % 2 == 0) {
			ItemBackground.color = colorStep1;
		} else {
			ItemBackground.color = colorStep2;
		}

	}

	private void onLowResAvatarArrived (string _fbid, Sprite sprite) {

		// The static event reaches every row, so each row keeps only the sprite for its own id.
		if (_fbid == fbid) {
			face.sprite = sprite;
			face.DOFade (1, 0.25f).SetId (id);
		}
	}

	private void OnDestroy () {

		// Detaching keeps the static event from calling a destroyed row.
		FBManager.onLowResAvatarArrived -= onLowResAvatarArrived;
		DOTween.Kill (id);

	}

}
