/*
 * Sets the attached TextMeshPro text to Localization.get(locKey) on Awake.
 */
using UnityEngine;
using TMPro;

public class InstantLocalization : MonoBehaviour
{
	public string locKey;
	
	void Awake(){
		this.gameObject.GetComponent<TextMeshProUGUI>().text = Localization.get(locKey);
	}
}
