/*
 * Shows a masked counter area only when Game.state is "created". After a 3 s delay, the mask
 * image's fill drains to 0 over 1.5 s, and then the object deactivates itself.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CounterAreaController : MonoBehaviour {
    private Image masker;

    void Awake () {
		if(Game.state == "created") {
           masker = this.transform.FindChild("Masker").gameObject.GetComponent<Image>();
            this.gameObject.SetActive(true);
			init();
		} else {
			this.gameObject.SetActive(false);	
		}
	}

	void init() {
		DOVirtual.DelayedCall(3.0f, remove, true).SetId("cac");
	}

	void remove() {
        DOTween.To(()=> masker.fillAmount, x=> masker.fillAmount = x, 0, 1.5f).SetEase(Ease.OutCubic).SetId("cac").OnComplete(done);
    }

	void done() {
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Stops the pending delayed call and fill tween so neither runs after destruction.
	/// </summary>
	void OnDestroy() {
		DOTween.Kill("cac");
	}

}
