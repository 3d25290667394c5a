/*
 * Builds a horizontal carousel of level items from the level pack and snaps it to the item closest
 * to the marker p0. Each frame while the ScrollRect is enabled, resizeItem scales items by their
 * distance from p0, records the largest as nearestContentItemIndex and notifies
 * LevelSelectController. Once a drag ends and the scroll slows below 500 units per second, snap
 * tweens content so that item sits at the origin. Scrolling stays disabled until enable is called.
 */
using UnityEngine;
using UnityEngine.UI ;
using UnityEngine.EventSystems ;
using System.Collections.Generic;
using DG.Tweening ;

public class ScrollPanelManager :  MonoBehaviour, IEventSystemHandler, IEndDragHandler, IBeginDragHandler {
	public GameObject LevelItemPrefab ;
	public LevelSelectController lsc ;
	public int contentItemsAmount = 0 ;
	private GameObject p0 ;
	public GameObject content ;

	public int nearestContentItemIndex=-1 ;
	public List<GameObject> contentItems ;

	private bool isDragging = false ;
	private bool isFound = false ;
	private ScrollRect sr ;

	void Awake () {
		p0 = transform.FindChild("p0").gameObject ;
		content = transform.FindChild("Content").gameObject ;

		for(int a=0; a<GameSettings.pack["levels"].Count; a++){
			GameObject levelitem = Instantiate(LevelItemPrefab,Vector3.zero,Quaternion.identity) as GameObject ;
			levelitem.transform.SetParent(content.transform,false) ;
			// Items sit 315 units apart, so item 2 starts at x 630 and shiftTo(2) moves content to
			// x -630.
			levelitem.transform.localPosition = new Vector3(315*a,0,0) ;
			levelitem.GetComponent<LevelItemManager>().build(GameSettings.pack["levels"].keys[a],Localization.get("l"+(a+1).ToString()),(int)GameSettings.pack["levels"][a]["coins"].f,(int)GameSettings.pack["levels"][a]["time"].f) ;
		}
		contentItems = new List<GameObject>() ;
		for(int a=0; a<content.transform.childCount; a++){
			contentItems.Add(content.transform.GetChild(a).gameObject) ;
		}
		contentItemsAmount = contentItems.Count ;

		sr = transform.GetComponent<ScrollRect>() ;
		disable() ;
	}
	void Start () {
	}
	public void enable(){
		sr.enabled = true ;
	}
	public void disable(){
		sr.enabled = false ;
	}
	public void shiftTo(int itemIndex){
		Vector2 contentPos = (Vector2)contentItems[itemIndex].transform.localPosition ;
		content.transform.DOLocalMove(new Vector2(-contentPos.x,content.transform.localPosition.y),0.7f).SetEase(Ease.OutQuart).SetId("scrolltween") ;

		nearestContentItemIndex = itemIndex ;
		isFound = true ;
		lsc.updatedIndex() ;
	}


	public void OnBeginDrag(PointerEventData data)
	{
		isDragging = true ;
		// Clearing isFound lets Update snap again after this drag, and killing the tween stops a
		// running snap so content follows the drag.
		isFound = false ;

		DOTween.Kill("scrolltween",false) ;
	}
	public void OnEndDrag(PointerEventData data)
	{
		isDragging = false ;
	}

	void Update(){
		if(!sr.enabled){
			return ;
		}
		if(!isDragging){
			if(!isFound){
				if(Mathf.Abs(sr.velocity.x) < 500){
					checkNearestContentItem() ;
				}
			}
		}
		resizeItem() ;
	}
	void resizeItem(){
		float maxScale = 0 ;
		for(int a=0; a<contentItemsAmount; a++){
			float diff = Mathf.Abs(contentItems[a].transform.position.x - p0.transform.position.x) ;
			// Scale drops by 0.06 per unit of world distance from p0 and is floored at 0.7: a
			// distance of 2 gives 0.88, and 5 or more gives 0.7.
			float newScale = 1f-(0.06f*diff) ;
			if(newScale < 0.7f){
				newScale = 0.7f ;
			}
			contentItems[a].transform.localScale = new Vector3(newScale,newScale,1f) ;
			if(newScale > maxScale){
				maxScale = newScale ;
			}
		}

		int largestScaleIndex = -1;
		for(int a=0; a<contentItemsAmount; a++){
			float valueAtIndex = contentItems[a].transform.localScale.x;
			// Uses exact equality with maxScale; on a tie the later index wins, and the item that
			// is content's last child is never picked.
			if(valueAtIndex == maxScale && contentItems[a].transform.GetSiblingIndex()!=content.transform.childCount-1){
				largestScaleIndex = a ;
			}
		}
		if(largestScaleIndex != -1){
			nearestContentItemIndex = largestScaleIndex ;
			lsc.updatedIndex() ;
		}
	}

	void checkNearestContentItem(){
		float nearestDiff = 1000000000f ;
		for(int a=0; a<contentItemsAmount; a++){
			float diff = Mathf.Abs(contentItems[a].transform.position.x - p0.transform.position.x) ;
			if(diff <= nearestDiff) {
				nearestDiff = diff ;
			}
		}
		// Snapping uses the index that resizeItem last chose.
		if(nearestContentItemIndex != -1){
			snap() ;
		}
	}
	void snap(){
		sr.StopMovement() ;
		shiftTo(nearestContentItemIndex) ;
	}
	void OnDestroy(){
		DOTween.Kill("scrolltween",false) ;
	}
}
