/*
 * Fills the match header with both players' names, coins and the table stake, and drives their
 * avatar turn timers. build must run before play, pause or resume, since it fetches the
 * AvatarManager components those use.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class UserAreaController : MonoBehaviour
{
	public GameObject opponent;
	public GameObject user;
	public TextMeshProUGUI nameOpponent;
	public TextMeshProUGUI nameUser;
	public TextMeshProUGUI chipsOpponent;
	public TextMeshProUGUI chipsUser;
	public TextMeshProUGUI chipsTable;
	public Button buttonExit;

	public delegate void onWantToExitEvent();
	public static event onWantToExitEvent onWantToExit;

	AvatarManager opponentAvatarManager;
	AvatarManager userAvatarManager;

	void onWantToExitSilence()
	{

	}

	public void build()
	{
		// Gives the event a no-op subscriber so Invoke in buttonExitClicked does not throw when
		// nobody else has subscribed; OnDestroy removes it.
		onWantToExit += new onWantToExitEvent(onWantToExitSilence);

		opponentAvatarManager = opponent.GetComponent<AvatarManager>();
		userAvatarManager = user.GetComponent<AvatarManager>();

		opponentAvatarManager.build();
		userAvatarManager.build();

		nameOpponent.text = Game.opponent.first_name;
		chipsOpponent.text = GameUtils.formatUserCoin(Game.opponent.coins);

		nameUser.text = User.first_name;
		chipsUser.text = GameUtils.formatUserCoin(User.coins);

		chipsTable.text = GameUtils.formatLevelCoin(Game.level.coins);
	}

	void Start()
	{
		// Finds a child named CircleMask under each avatar and passes its FaceManager that
		// player's facebook_id.
		opponent.transform.Find("CircleMask").GetComponent<FaceManager>().init(Game.opponent.facebook_id);
		user.transform.Find("CircleMask").GetComponent<FaceManager>().init(User.facebook_id);
	}

	public void updateTableChip()
	{
		// Commits the pending stake from Game.newLevelCoins before redrawing the label.
		Game.level.coins = Game.newLevelCoins;

		chipsTable.text = GameUtils.formatLevelCoin(Game.level.coins);
		chipsTable.transform.DOPunchScale(new Vector3(0.5f,0.5f,0.5f), 0.5f, 6).SetId("pyt");
		SoundManagerHook.sm.play("cash",1f);
	}

	public void buttonExitClicked()
	{
		// Listeners decide what exiting means; this only raises the event.
		onWantToExit.Invoke();
	}

	public void play()
	{
		// Only the round user's avatar runs a timer, started from the level's turn time and
		// Game.wastedRoundTime; the other avatar is deactivated.
		if (Game.isRoundUser()) {
			opponentAvatarManager.deactivate(false);
			userAvatarManager.activate(Game.level.time,Game.wastedRoundTime);
		} else {
			userAvatarManager.deactivate(false);
			opponentAvatarManager.activate(Game.level.time,Game.wastedRoundTime);
		}
	}

	public void pause()
	{
		opponentAvatarManager.pause();
		userAvatarManager.pause();
	}

	public void resume()
	{
		opponentAvatarManager.resume();
		userAvatarManager.resume();
	}

	void OnDestroy()
	{
		// Removes the no-op exit subscriber added in build.
		onWantToExit -= onWantToExitSilence;
	}
}
