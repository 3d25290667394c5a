/*
 * Shows two dice meshes, hidden at Awake, and on play places them 0.8 units either side of p1,
 * shrinks them elastically from scale 2.4 to 1.4 and spins them without end. Every tween carries
 * the id "dice", so a new dance or OnDestroy kills all of them at once.
 */
using UnityEngine;
using DG.Tweening;

public class LoginDiceManager : MonoBehaviour
{
	public GameObject Dice0, Dice1;
	public GameObject p1;
	/// <summary>
	/// Read from p1 in play just before dance, which offsets both dice from this point.
	/// </summary>
	private Vector3 pos;
	
	void Awake(){
		this.hide();
	}
	
	public void play(){
		this.show();
		this.pos = p1.transform.localPosition;
		dance(false);
	}
	
	private void dance(bool animatedDrop){
		// Kills any running dice tweens so repeated plays don't stack endless spins.
		DOTween.Kill("dice");
		// Integer Random.Range excludes its upper bound, so each face is 1 to 6.
		setFaces(Random.Range(1,7), Random.Range(1,7));
		Dice0.transform.localScale = new Vector3(2.4f,2.4f,2.4f);
		Dice1.transform.localScale = new Vector3(2.4f,2.4f,2.4f);
		Dice0.transform.localPosition = new Vector3(pos.x-0.8f,pos.y,pos.z);
		Dice1.transform.localPosition = new Vector3(pos.x+0.8f,pos.y,pos.z);
		
		Dice0.transform.DOScale(new Vector3(1.4f,1.4f,1.4f),3f)
		.SetEase(Ease.OutElastic).SetId("dice");
		Dice1.transform.DOScale(new Vector3(1.4f,1.4f,1.4f),3f)
		.SetEase(Ease.OutElastic).SetId("dice");
		
		// Incremental looping keeps adding the same rotation every 4-second cycle, so the spin
		// runs until the tween is killed.
		DOTween.To(()=> Dice0.transform.localEulerAngles, x=> Dice0.transform.localEulerAngles = x, new Vector3(360f,360f,360f), 4f).SetEase(Ease.Linear).SetId("dice").SetLoops(-1,LoopType.Incremental);
		DOTween.To(()=> Dice1.transform.localEulerAngles, x=> Dice1.transform.localEulerAngles = x, new Vector3(360f,360f,360f), 4f).SetEase(Ease.Linear).SetId("dice").SetLoops(-1,LoopType.Incremental);
	}
	
	private void setFaces(int d1, int d2){
		setFace(d1,Dice0);
		setFace(d2,Dice1);
	}
	
	
	/// <summary>
	/// Returns the same Euler angles setFace applies, with any value other than 1 to 5 giving face
	/// 6's angles.
	/// </summary>
	private Vector3 getFace(int d){
		Vector3 toret;
		if(d == 1){
			toret = new Vector3(0,90,0);
		} else if(d == 2){
			toret = new Vector3(0,0,270);
		} else if(d == 3){
			toret = new Vector3(0,-90,90);
		} else if(d == 4){
			toret = new Vector3(90,0,0f);
		} else if(d == 5){
			toret = new Vector3(0,180,0f);
		} else {
			toret = new Vector3(90,270,0f);
		}
		
		return toret;
	}
	
	/// <summary>
	/// Values outside 1 to 6 leave the die's rotation unchanged.
	/// </summary>
	private void setFace(int d, GameObject Dice){
		if(d == 1){
			Dice.transform.localEulerAngles = new Vector3(0,90,0);
		} else if(d == 2){
			Dice.transform.localEulerAngles = new Vector3(0,0,270);
		} else if(d == 3){
			Dice.transform.localEulerAngles = new Vector3(0,-90,90);
		} else if(d == 4){
			Dice.transform.localEulerAngles = new Vector3(90,0,0);
		} else if(d == 5){
			Dice.transform.localEulerAngles = new Vector3(0,180,0);
		} else if(d == 6){
			Dice.transform.localEulerAngles = new Vector3(90,270,0);
		}
	}
	
	public void show(){
		Dice0.GetComponent<MeshRenderer>().enabled = true;
		Dice1.GetComponent<MeshRenderer>().enabled = true;
	}
	
	public void hide(){
		Dice0.GetComponent<MeshRenderer>().enabled = false;
		Dice1.GetComponent<MeshRenderer>().enabled = false;
	}
	
	/// <summary>
	/// Kills the endlessly looping dice tweens together with this component.
	/// </summary>
	void OnDestroy(){
		DOTween.Kill("dice");
	}
}
