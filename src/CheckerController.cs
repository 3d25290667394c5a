/*
 * Places one board checker from its column and seat. reposition maps the column to a net column,
 * then picks a target from one of three layouts: collected columns 26 and 27, crack columns 24 and
 * 25, or normal columns. It then snaps the checker there or tweens it. While a tween runs,
 * moveAtMiddle switches the animator state for collected targets, and moveDone restores the seat's
 * z depth.
 */
using UnityEngine;

using DG.Tweening;

public class CheckerController : MonoBehaviour {

	public int type;
	public int id;
	public int colid;
	public int seatid;
	public CheckersManager cm;
    public bool playable;
    public bool isMoving;

	private Animator ac;

	private Tweener dot;

	private void Awake () {
		ac = this.gameObject.GetComponent<Animator> ();
	}

    private void Start()
    {
        
    }

    public void setPlayable (bool _playable) {
        this.playable = _playable;
    }

    public void reposition(bool instant ,int colid, int seatid)
	{

		this.colid = colid;
		this.seatid = seatid;

		Vector3 lastpt;
		int netcolid = Engine.getNetColId(colid);

		// Columns 26 and 27 use the collected layout, 24 and 25 use the crack layout, and every
		// other column uses the normal layout.
		if (netcolid == 26 || netcolid == 27) {
			lastpt = getCollectedLastPosition (netcolid);
		} else if (netcolid == 25 || netcolid == 24) {
			lastpt = getCrackLastPosition (netcolid);
		} else {
			lastpt = getNormalLastPosition (netcolid);
		}

		// Leaving a collected column resets the animator state and the vertical flip that
		// moveAtMiddle set.
		if (netcolid != 26 && netcolid != 27 && ac.GetInteger ("state") == 1) {
			ac.SetInteger ("state", 0);
			this.GetComponent<SpriteRenderer> ().flipY = false;
		}

		if (this.transform.localPosition != lastpt) {
		
			if (instant) {
				this.transform.localPosition = lastpt;
			} else {

                SoundManagerHook.sm.play("checker_move", 1);
				// Each animated move lowers the shared CheckersManager.checkerZ, so a newer move
				// gets a lower z than earlier ones for the length of the tween.
				CheckersManager.checkerZ -= 0.00001f;
				this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, CheckersManager.checkerZ);
				isMoving = true;

				// A move still running is stopped first, so its OnComplete does not end this one.
				this.transform.DOKill ();
				dot = this.transform.DOLocalMove (new Vector3 (lastpt.x, lastpt.y, CheckersManager.checkerZ), 0.7f, false)
					.SetEase (Ease.OutQuart).SetId ("checkerReposition")
					.OnComplete (() => {
						moveDone (lastpt.z);
					})
					.OnUpdate (() => {
						moveAtMiddle (netcolid);
					});

			}
		}

	}

	private void moveAtMiddle (int netcolid) {

		// The collected pose starts only after 30% of the tween has elapsed, and only once per
		// move. Column 27 is also flipped vertically.
		if (dot.ElapsedPercentage () >= 0.3f) {
			if (netcolid == 26 || netcolid == 27) {
				if (ac.GetInteger ("state") != 1) {
					ac.SetInteger ("state", 1);
					if (netcolid == 27) {
						this.GetComponent<SpriteRenderer> ().flipY = true;
					}
				}
			}
		}

	}

	private void moveDone (float z) {

		this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, z);
		isMoving = false;

	}

	private Vector3 getCollectedLastPosition (int netcolid) {

		// Seats stack 0.25 apart, upward on column 26 and downward on 27. Example: seat 3 on 26
		// gives y +0.75 and z −0.03.
		Vector3 lastpt = CheckersManager.PointList [netcolid];
		lastpt.z = seatid * -0.01f;

		if (netcolid == 26) {
			lastpt.y += seatid * 0.25f;
		} else if (netcolid == 27) {
			lastpt.y -= seatid * 0.25f;
		}

		return lastpt;
	}

	private Vector3 getCrackLastPosition (int netcolid) {

		// Seats alternate around the point: even seats go down and left, odd seats go up and
		// right. Example: seat 2 gives y −0.1, x −0.05, and seat 3 gives y +0.15, x +0.05.
		Vector3 lastpt = CheckersManager.PointList [netcolid];
		lastpt.z = seatid * -0.01f;

		if (seatid % 2 == 0) {
			lastpt.y -= seatid * 0.05f;
			lastpt.x -= 0.05f;
		} else {
			lastpt.y += seatid * 0.05f;
			lastpt.x += 0.05f;
		}

		return lastpt;
	}

	private Vector3 getNormalLastPosition (int netcolid) {

		Vector3 lastpt = CheckersManager.PointList [netcolid];
		lastpt.z = seatid * -0.01f;

		float tpl = 0;

		// When a column fits fewer than CleanCheckerAmountPerColumn, checkers are squeezed by tpl
		// so the clean count fits ColHeight; tpl is clamped to zero.
		if (CheckersManager.MaxCheckerAmountPerColumn < CheckersManager.CleanCheckerAmountPerColumn) {
			tpl = CheckersManager.CheckerWidth - (CheckersManager.ColHeight / CheckersManager.CleanCheckerAmountPerColumn);
		}

		if (tpl < 0) {
			tpl = 0;
		}

		// i counts the seats beyond the clean count. With CleanCheckerAmountPerColumn 5, seat 6
		// gives i = 2, and seats 0–4 give 0.
		int i = (seatid - (CheckersManager.CleanCheckerAmountPerColumn - 1));
		if (i < 0) {
			i = 0;
		}

		float z = 0.0f;
		// Within the clean count and with no squeeze, each seat steps by CheckerWidth minus 0.1
		// instead of a full width.
		if (i == 0 && 0.0f == tpl) {
			z = 0.1f;
		}

		// Columns 0–11 stack downward and columns 12–23 stack upward. Each extra seat beyond the
		// clean count moves back by CheckerWidth plus zipoffset, so those seats overlap lower
		// seats.
		if (netcolid >= 0 && netcolid <= 11) {
			lastpt.y = lastpt.y - seatid * (CheckersManager.CheckerWidth - (tpl)) + i * (CheckersManager.CheckerWidth + CheckersManager.zipoffset) + seatid * (z);
		} else if (netcolid >= 12 && netcolid <= 23) {
			lastpt.y += seatid * (CheckersManager.CheckerWidth - (tpl)) - i * (CheckersManager.CheckerWidth + CheckersManager.zipoffset) - seatid * (z);
		}

		return lastpt;

	}

	private void OnDestroy () {

		DOTween.Kill ("checkerReposition");

	}

}
