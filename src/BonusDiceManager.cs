/*
 * Plays the two-dice bonus roll: play() stores the target values and starts an endless spin, a
 * touch on either die calls drop(), and the drop turns each die to the face for its value. Every
 * tween and delayed call uses the id "dice", so dance() and drop() can each stop the whole
 * previous sequence with one Kill. Partway through the drop it spawns smoke and calls dropped() on
 * the stored OverlayDailyBonusController.
 */
using UnityEngine;
using DG.Tweening;
using HedgehogTeam.EasyTouch;


public class BonusDiceManager : MonoBehaviour {
    public GameObject SmokePrefab;

	public GameObject Dice0;
	public GameObject Dice1;

	public GameObject p1; // dest

	/// <summary>
	/// Target values from play(). drop() turns each die to the face for its value.
	/// </summary>
	private int d1Value;
	private int d2Value;

	private bool isDropped;
	/// <summary>
	/// Set by play() and cleared on the first tap on a die, so later taps are ignored.
	/// </summary>
	private bool isEnabled;

	private Vector3 pos;
	private OverlayDailyBonusController dbc;
	/// <summary>
	/// Volume for the next hit sound. drop() resets it to 1, and each hit scales it by 0.6.
	/// </summary>
	private float diceHitSoundVol = 1;
	
	void Awake() {
		this.hide();
		EasyTouch.On_TouchStart += onTouchStart;
	}

	public void onTouchStart(Gesture gesture) {
		if(isEnabled) {
			if(gesture.pickedObject == Dice0 || gesture.pickedObject == Dice1) {
				isEnabled = false;
				this.drop();
				SoundManagerHook.sm.play("dice_tapped", 1);
			}
		}
	}

	public void play(OverlayDailyBonusController dbc, int _d1Value, int _d2Value) {
		this.dbc = dbc;
		d1Value = _d1Value;
		d2Value = _d2Value;
		show();
		this.pos = p1.transform.localPosition;
		isEnabled = true;
		dance(false);
	}

	public void drop() {
		if(isDropped) return;
		diceHitSoundVol = 1;
		isDropped = true;
		DOTween.Kill("dice");
		Vector3 dice0Face = this.getFace(this.d1Value);
		Vector3 dice1Face = this.getFace(this.d2Value);	
		// This replaces the spin killed above and eases from the current angles to the face for
		// the stored value.
		DOTween.To(()=>Dice0.transform.localEulerAngles, x=>Dice0.transform.localEulerAngles = x, dice0Face, 1.5f).SetEase(Ease.OutCubic).SetId("dice");
		DOTween.To(()=>Dice1.transform.localEulerAngles, x=>Dice1.transform.localEulerAngles = x, dice1Face, 1.5f).SetEase(Ease.OutCubic).SetId("dice");

		// Dice land 0.5 on either side of pos.x at z 1.7. The second die's move and scale start
		// 0.1 s later.
		Dice0.transform.DOLocalMove(new Vector3(pos.x - 0.5f, pos.y, 1.7f), 1.5f).SetEase(Ease.OutBounce).SetId("dice");
        Dice1.transform.DOLocalMove(new Vector3(pos.x + 0.5f, pos.y, 1.7f), 1.5f).SetEase(Ease.OutBounce).SetId("dice").SetDelay(0.1f);

        Dice0.transform.DOScale(new Vector3(1,1,1), 1.5f).SetEase(Ease.OutBounce, 2, 2).SetId("dice");
        Dice1.transform.DOScale(new Vector3(1,1,1), 1.5f).SetEase(Ease.OutBounce, 2, 2).SetDelay(0.1f).SetId("dice");

       
        // true makes these calls ignore Time.timeScale. The hits at 0.7, 1.2 and 1.5 s play at
        // volumes 1, 0.6 and 0.36.
        DOVirtual.DelayedCall(0.6f, dropAnimationCompleted, true).SetId("dice");
        DOVirtual.DelayedCall(0.7f, this.hitSound, true).SetId("dice");
        DOVirtual.DelayedCall(1.2f, this.hitSound, true).SetId("dice");
        DOVirtual.DelayedCall(1.5f, this.hitSound, true).SetId("dice");
	}

	void hitSound() {
		SoundManagerHook.sm.play("dice_hit", diceHitSoundVol);
		diceHitSoundVol = diceHitSoundVol * 0.6f;
	}

	void dropAnimationCompleted() {
		// This runs 0.6 s in, before the bounce tweens end. Smoke is placed under p1 at local z
		// 1.9 with sorting order 2.
		GameObject smoke = Instantiate(SmokePrefab, Vector3.zero,Quaternion.identity) as GameObject;
        smoke.transform.SetParent(p1.transform);
        smoke.GetComponent<ParticleSystemRenderer>().sortingOrder = 2;
        smoke.transform.localPosition = new Vector3(0,0,1.9f);
        this.dbc.dropped();
	}

	private void dance(bool animatedDrop) {
		isDropped = false;
		DOTween.Kill("dice");
		// The int Range excludes its max, so each die first shows a random face from 1 to 6.
		this.setFaces(UnityEngine.Random.Range(1, 7), UnityEngine.Random.Range(1,7));
		Dice0.transform.localScale = new Vector3(2.4f,2.4f,2.4f);
		Dice1.transform.localScale = new Vector3(2.4f,2.4f,2.4f);
		Dice0.transform.localPosition = new Vector3(pos.x - 1.2f, pos.y, pos.z);
        Dice1.transform.localPosition = new Vector3(pos.x + 1.2f, pos.y, pos.z);
        Dice0.transform.DOScale(new Vector3(1.8f,1.8f,1.8f), 3).SetEase(Ease.OutElastic).SetId("dice");
        Dice1.transform.DOScale(new Vector3(1.8f,1.8f,1.8f), 3).SetEase(Ease.OutElastic).SetId("dice");
        // Incremental loops add 360 degrees per axis every 4 s, so the spin runs until
        // Kill("dice").
        DOTween.To(()=>Dice0.transform.localEulerAngles, x=>Dice0.transform.localEulerAngles = x, new Vector3(360,360,360), 4).SetEase(Ease.Linear).SetId("dice").SetLoops(-1,LoopType.Incremental);
		DOTween.To(()=>Dice1.transform.localEulerAngles, x=>Dice1.transform.localEulerAngles = x, new Vector3(360,360,360), 4).SetEase(Ease.Linear).SetId("dice").SetLoops(-1,LoopType.Incremental);
	
		if(animatedDrop) {
			this.drop();
		}
	}

	private void setFaces(int d1, int d2) {
		this.setFace(d1, Dice0);
		this.setFace(d2, Dice1);
	}

	private Vector3 getFace(int d) {
		if(d == 1) {
			return  new Vector3(0,90,0);
		} else if(d == 2) {
			return  new Vector3(0, 0, 270);
		} else if(d == 3) {
			return  new Vector3(0, -90, 90);
		} else if(d == 4) {
			return  new Vector3(90, 0, 0);
		} else if(d == 5) {
			return  new Vector3(0,180, 0);
		} 
		// Any value other than 1 to 5 falls through to the rotation for 6.
		return  new Vector3(90, 270, 0);
	}

	/// <summary>
	/// Uses the same angle table as getFace. Values outside 1 to 6 leave the rotation unchanged.
	/// </summary>
	private void setFace(int d, GameObject Dice) {
		if(d == 1) {
			Dice.transform.localEulerAngles = new Vector3(0,90,0);
		} else if(d == 2) {
			Dice.transform.localEulerAngles = new Vector3(0, 0, 270);
		} else if(d == 3) {
			Dice.transform.localEulerAngles = new Vector3(0, -90, 90);
		} else if(d == 4) {
			Dice.transform.localEulerAngles = new Vector3(90, 0, 0);
		} else if(d == 5) {
			Dice.transform.localEulerAngles = new Vector3(0,180, 0);
		} else if(d == 6) {
			Dice.transform.localEulerAngles = new Vector3(90, 270, 0);
		}
	}

	public void show() {
		Dice0.GetComponent<MeshRenderer>().enabled = true;
		Dice1.GetComponent<MeshRenderer>().enabled = true;
	}

	public void hide() {
		Dice0.GetComponent<MeshRenderer>().enabled = false;
		Dice1.GetComponent<MeshRenderer>().enabled = false;
	}

	void OnDestroy() {
		this.dbc = null;
		EasyTouch.On_TouchStart -= onTouchStart;
		DOTween.Kill("dice");
	}
}
