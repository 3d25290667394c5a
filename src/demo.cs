/*
 * Spawns two checker sprites under this object at startup and places the second just above the
 * first, spaced by the sprite's width.
 */
using UnityEngine;

public class demo : MonoBehaviour {

    public GameObject checkerPrefab;

	// Use this for initialization
	void Start () {

        GameObject A = Instantiate(checkerPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        A.transform.SetParent(this.transform, false);

        GameObject B = Instantiate(checkerPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        B.transform.SetParent(this.transform, false);

        // np - ширина чекера
        float np = A.GetComponent<SpriteRenderer>().bounds.size.x;
        print(np);

        // A was spawned with identity rotation, so both components are 0 and B lands at (0, np -
        // 0.1, 0) in parent space.
        B.transform.localPosition = new Vector3(A.transform.localRotation.x, A.transform.localRotation.y +np-0.1f, 0);
	}
	
}
