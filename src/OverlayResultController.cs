/*
 * Shows an animated result panel with win or lose text, a coin count and one star per unit of
 * expamount, then hands control back to the ResultController when it leaves. build must be called
 * first, because it stores the controller and the exit point p4 that close and the share flow both
 * use. The share button asks FBManager for permissions, and the answer arrives through static
 * events subscribed in Awake. If publishing is granted the panel closes at once; otherwise a
 * publish login starts, and its token callback closes the panel. Tagged tweens share the id
 * "overlayResult" so OnDestroy can kill them together.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class OverlayResultController : MonoBehaviour
{
	public GameObject wrapper ;
	public GameObject background ;
	public GameObject cover ;
	public GameObject closeButton ;
	public Button buttonShare ;
	public TMPro.TextMeshProUGUI title ;
	public TMPro.TextMeshProUGUI content ;
	public TMPro.TextMeshProUGUI coins ;

	public GameObject StarArea ;
	public GameObject StarPrefab ;

	private ResultController rc ;
	private GameObject p4 ;
	private int expamount ;
	private bool iswin ;
	private bool wantPhoto ;

	/// <summary>
	/// Index of the last star released; starting at -1 makes the first star index 0, which picks
	/// both its target child in StarArea and its delay.
	/// </summary>
	private int counter = -1 ;

	void Awake(){
		FBManager.onPublishAccessTokenArrived += onPublishAccessTokenArrived ;
		FBManager.onFBPermission += onFBPermission ;
	}
	public void build(ResultController rc, GameObject p0, GameObject p3, GameObject p4, int coinamount, int expamount, bool iswin){
		this.rc = rc ;
		this.expamount = expamount ;
		this.iswin = iswin ;
		this.p4 = p4 ;
		coins.text = GameUtils.formatUserCoin(coinamount) ;

		if(iswin){
			title.text = Localization.get("result_box_win_title") ;
			content.text = Localization.get("result_box_win") ;
		}else{
			title.text = Localization.get("result_box_lose_title") ;
			content.text = Localization.get("result_box_lose") ;
		}
		// The cover blocks input while the panel flies in, and enable removes it only when the
		// move to p0 completes.
		cover.SetActive(true) ;
		background.GetComponent<Image>().DOFade(0.6f,0.8f).SetId("overlayResult") ;

		wrapper.transform.position = p3.transform.position ;
		wrapper.transform.DOMove(p0.transform.position, 0.5f).SetEase(Ease.OutQuart).SetId("overlayResult").OnComplete(enable) ;
		// Zero-duration tweens snap the panel to a tilted start and the close button to double
		// size, and the following tweens ease each back.
		wrapper.transform.DORotate(new Vector3(10,10,10),0.0f) ;
		wrapper.transform.DORotate(new Vector3(0,0,0),0.7f).SetEase(Ease.OutBack).SetId("overlayResult") ;

		closeButton.transform.DOScale(2.0f,0.0f) ;
		closeButton.transform.DOScale(1.0f,0.7f).SetEase(Ease.OutBack).SetId("overlayResult") ;

		DOVirtual.DelayedCall(0.5f,()=>{doExperiences();}).SetId("overlayResult") ;
	}
	void doExperiences(){
		for(int a=0; a<expamount; a++){
			releaseStar() ;
		}
	}
	void releaseStar(){
		counter++ ;
		GameObject star = Instantiate(StarPrefab,Vector3.zero,Quaternion.identity) as GameObject ;
		star.transform.SetParent(StarArea.transform,false) ;

		star.GetComponent<Image>().DOFade(0.0f,0.0f) ;
		star.SetActive(false) ;
		star.transform.localScale = new Vector3(4,4,4) ;
		// Each star waits 0.25 s times its index, so with expamount 3 the delays are 0, 0.25 and
		// 0.5 s and the stars land one after another.
		star.transform.DOLocalMove(StarArea.transform.GetChild(counter).transform.localPosition,0.5f).SetDelay(0.25f*counter).SetEase(Ease.InQuint).SetId("overlayResult") ;
		star.GetComponent<Image>().DOFade(1.0f,0.5f).SetDelay(0.25f*counter).SetEase(Ease.InQuint).SetId("overlayResult") ;
		// The star stays inactive until this scale tween starts, when sparkStart shows it and
		// plays the sound; the particle burst plays on completion.
		star.transform.DOScale(new Vector3(1f,1f,1f),0.5f).SetDelay(0.25f*counter).SetEase(Ease.InQuint).OnStart(()=>{sparkStart(star);}).OnComplete(()=>{spark(star);}).SetId("overlayResult") ;
	}
	void sparkStart(GameObject star){
		star.SetActive(true) ;
		SoundManagerHook.sm.play("star",1f) ;
	}
	void spark(GameObject star){
		star.transform.Find("Par").gameObject.GetComponent<ParticleSystem>().Play() ;
	}
	void enable(){
		cover.SetActive(false) ;
	}
	void disable(){
		cover.SetActive(true) ;
	}

	public void share(){
		cover.SetActive(true) ;
		buttonShare.enabled = false ;
		buttonShare.interactable = false ;
		FBManager.getPermission(Storage.getdata("authkey")) ;
	}

	void onFBPermission(string result){
		if(result != "err"){
			JSONObject permObject = new JSONObject(result) ;
			
			bool havePublishPerm = false ;
			if (permObject.HasField("data")) {
				// Looks for an entry with permission publish_actions and status granted; any other
				// entries, or no data field, leave havePublishPerm false.
				for(int a=0; a<permObject["data"].Count; a++){
				    if(permObject["data"][a]["permission"].str == "publish_actions"){
				        if(permObject["data"][a]["status"].str == "granted"){
				            havePublishPerm = true ;
				            break ;
				        }
				    }
				}
			}
			if(havePublishPerm){
				wantPhoto = true ;
				buttonShare.gameObject.transform.DOMove(p4.transform.position,0.5f).SetEase(Ease.InCubic).SetId("overlayResult") ;
				buttonShare.gameObject.transform.DORotate(new Vector3(-10,-10,-10),0.5f).SetEase(Ease.OutQuart).SetId("overlayResult") ;
				
				DOVirtual.DelayedCall(0.25f,()=>{close();}).SetId("overlayResult") ;
			}else{
				buttonShare.enabled = true ;
				buttonShare.interactable = true ;

				// Raised while the publish login runs and cleared again in
				// onPublishAccessTokenArrived.
				NetworkManager.dontCheckAppPause = true ;
				FBManager.loginPublish() ;
			}
		}
	}
	void onPublishAccessTokenArrived(string at){
		NetworkManager.dontCheckAppPause = false ;
		// A cancelled login hides the cover so the panel can be used again; any other string is
		// taken as the new token and saved under authkey.
		if(at == "cancelled"){
			wantPhoto = false ;
			cover.SetActive(false) ;
		}else{
			wantPhoto = true ;
			Storage.setdata("authkey",at) ;
			Storage.setdata("isdebug","n") ;
			Storage.save() ;
			
			DOVirtual.DelayedCall(0.25f,()=>{close();}).SetId("overlayResult") ;
		}
	}

	public void close(){
		disable() ;
		wrapper.transform.DOMove(p4.transform.position,0.5f).SetEase(Ease.InCubic).SetId("overlayResult").OnComplete(destroyMe) ;
		wrapper.transform.DORotate(new Vector3(10,10,10),0.5f).SetEase(Ease.OutQuart).SetId("overlayResult") ;
		closeButton.transform.DOScale(0.0f,0.5f).SetEase(Ease.OutQuart).SetId("overlayResult") ;
		background.GetComponent<Image>().DOFade(0.0f,0.5f) ;
	}
	/// <summary>
	/// Runs when the exit move finishes: wantPhoto chooses screenshot sharing over carrying on,
	/// then the panel destroys itself.
	/// </summary>
	void destroyMe(){
		if(wantPhoto){
			rc.doScreenShotShare() ;
		}else{
			rc.carryOn() ;
		}
		Destroy(this.gameObject) ;
	}

	/// <summary>
	/// Unsubscribing stops the static events from calling a destroyed panel, and killing the tagged
	/// tweens without completing them drops pending delayed close calls.
	/// </summary>
	void OnDestroy(){
		FBManager.onPublishAccessTokenArrived -= onPublishAccessTokenArrived ;
		FBManager.onFBPermission -= onFBPermission ;

		DOTween.Kill("overlayResult",false) ;
	}
}
