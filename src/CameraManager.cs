/*
 * Sets the attached camera's orthographic size in Awake from the device and the screen aspect
 * ratio.
 */
using UnityEngine;


public class CameraManager : MonoBehaviour {
    
	void Awake() {
		if(GameUtils.isIpad()) {
			this.transform.gameObject.GetComponent<Camera>().orthographicSize = 6.4f;
		} else {
           
			this.transform.gameObject.GetComponent<Camera>().orthographicSize = 5f;
		}
        var actualRatio = Screen.width * 1f / Screen.height * 1f;
        // This is an exact float comparison: a 1280x750 screen gives 5.2, and any other ratio
        // gives 5.
        if(actualRatio == (1280f / 750f)) {
            this.transform.gameObject.GetComponent<Camera>().orthographicSize = 5.2f;
        } else {
            this.transform.gameObject.GetComponent<Camera>().orthographicSize = 5f;
        }
    }
}
