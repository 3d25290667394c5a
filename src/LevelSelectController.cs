/*
 * Runs a scrolling list of level items held by a ScrollPanelManager. On activation it marks each
 * level selectable or locked against the coins available and scrolls to the last affordable one.
 * When the scroll panel settles on an item, updatedIndex fades the arrow buttons at either end,
 * enables only that item and restacks the items so it draws on top. go steps one item left or
 * right. Awake caches spm, so it must run before any other method.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelSelectController : MonoBehaviour
{
	public GameObject Canvas;
	
	public GameObject buttonLeft;
	public GameObject buttonRight;

	public GameObject scrollPanel;
	private ScrollPanelManager spm;

	/// <summary>
	/// -1 means no level is affordable; it is reset at the start of every activation.
	/// </summary>
	private int maxAvailableLevelIndex = -1;

	void Awake() {
		spm = scrollPanel.GetComponent<ScrollPanelManager> ();
		// Zero-duration fades hide both arrows at once. They use the id "scrolltween", so the Kill
		// of "scrolltween-a" in updatedIndex does not touch them.
		buttonLeft.GetComponent<Image>().DOFade(0.0f, 0.0f).SetId("scrolltween");
		buttonRight.GetComponent<Image>().DOFade(0.0f, 0.0f).SetId("scrolltween");
	}

	void Start()
	{
		Canvas.SetActive(false);
	}

	void hideLeftBut() {
		buttonLeft.SetActive (false);
	}

	void showLeftBut() {
		buttonLeft.SetActive (true);
	}

	void hideRightBut() {
		buttonRight.SetActive (false);
	}

	void showRightBut() {
		buttonRight.SetActive (true);
	}

	public void updatedIndex() {
		// Cancelling earlier arrow fades stops quick index changes from stacking fades on the same
		// Image. A killed fade-out also skips its OnComplete, so that arrow stays active.
		DOTween.Kill ("scrolltween-a");
		if (spm.nearestContentItemIndex == 0) {
			// An arrow is deactivated only after its fade-out ends, and reactivated as its fade-in
			// starts.
			buttonLeft.GetComponent<Image>().DOFade(0.0f, 0.3f).SetId("scrolltween-a").SetEase(Ease.OutQuart).OnComplete(hideLeftBut);
		} else {
			buttonLeft.GetComponent<Image>().DOFade(1.0f, 0.3f).SetId("scrolltween-a").SetEase(Ease.OutQuart).OnStart(showLeftBut);
		}
		if (spm.nearestContentItemIndex == spm.contentItemsAmount - 1) {
			buttonRight.GetComponent<Image>().DOFade(0.0f, 0.3f).SetId("scrolltween-a").SetEase(Ease.OutQuart).OnComplete(hideRightBut);
		} else {
			buttonRight.GetComponent<Image>().DOFade(1.0f, 0.3f).SetId("scrolltween-a").SetEase(Ease.OutQuart).OnStart(showRightBut);
		}
		for (int i = 0; i < spm.contentItemsAmount; i++) {
			if (i == spm.nearestContentItemIndex) {
				spm.contentItems [i].GetComponent<LevelItemManager> ().enable ();
			} else {
				spm.contentItems [i].GetComponent<LevelItemManager> ().disable ();
			}
		}
		// Later siblings draw on top. With 5 items and nearest 2, the first loop gives the order
		// 0,1,2,4,3 and the second gives 4,3,0,1,2, so items nearer the centre cover those farther
		// out.
		for (int i = 0; i < spm.contentItemsAmount; i++) {
			if (spm.contentItemsAmount - i - 1 > spm.nearestContentItemIndex) {
				spm.contentItems [spm.contentItemsAmount - i - 1].transform.SetAsLastSibling ();
			}
		}
		for (int i = 0; i < spm.contentItemsAmount; i++) {
			if (i <= spm.nearestContentItemIndex) {
				spm.contentItems [i].transform.SetAsLastSibling();
			}
		}
	}

	public void show(int showIndex) {
		for (int i = 0; i < spm.contentItemsAmount; i++) {
			if (i == showIndex) {
				spm.contentItems [i].GetComponent<LevelItemManager> ().enable ();
			} else {
				spm.contentItems [i].GetComponent<LevelItemManager> ().disable ();
			}
		}
	}

	/// <summary>
	/// Any type other than "left" moves right, and a target past either end is ignored.
	/// </summary>
	public void go(string type) {
		if (type == "left") {
			int target = spm.nearestContentItemIndex - 1;
			if (target >= 0) {
				spm.shiftTo (target);
			}
		} else {
			int target = spm.nearestContentItemIndex + 1;
			if (target < spm.contentItemsAmount) {
				spm.shiftTo (target);
			}
		}
	}

	public void whenBeforeActivated() {
		SA.Analytics.Google.Manager.Client.SendScreenHit("LevelScene");
		Canvas.SetActive(true);
		spm.enable ();
		maxAvailableLevelIndex = -1;
		int min = 0;
		// In a direct match a level must be affordable for both players, so the smaller balance is
		// used.
		if (User.hasDirectMatch) {
			min = Mathf.Min (User.coins, Game.opponent.coins);
		} else {
			min = User.coins;
		}

		for (int i = 0; i < spm.contentItemsAmount; i++) {
			// Worked example: with 500 coins and costs 100, 250 and 1000, items 0 and 1 get
			// "select", item 2 is locked with "add", and the list scrolls to 1.
			if (min >= spm.contentItems [i].GetComponent<LevelItemManager> ().levelCoins) {
				spm.contentItems [i].GetComponent<LevelItemManager> ().changeButtonType ("select");
				maxAvailableLevelIndex = i;
			} else {
				spm.contentItems [i].GetComponent<LevelItemManager> ().showLock ();
				spm.contentItems [i].GetComponent<LevelItemManager> ().changeButtonType ("add");
			}
		}

		if (maxAvailableLevelIndex != -1) {
			spm.shiftTo (maxAvailableLevelIndex);
		} else {
			spm.shiftTo (0);
		}
	}

	public void whenActivated() {
	}

	public void whenBeforeDeactivated() {
	}

	public void whenDeactivated() {
		spm.disable ();
		Canvas.SetActive(false);
	}
}
