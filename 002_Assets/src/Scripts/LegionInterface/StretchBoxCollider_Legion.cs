/*
 * Each frame, resizes the parent's BoxCollider to this object's local scale with 30 added to the
 * height and centres it at half the width, so a scale of (200, 40) gives a size of (200, 70) and a
 * centre x of 100.
 */
using UnityEngine;

public class StretchBoxCollider_Legion : MonoBehaviour {

	// Update is called once per frame
	void Update () {
        UIStretch str = gameObject.GetComponent<UIStretch>();
        BoxCollider box = gameObject.transform.parent.GetComponent<BoxCollider>();
        box.size = new Vector3(gameObject.transform.localScale.x, gameObject.transform.localScale.y + 30, box.size.z);
        box.center = new Vector3(gameObject.transform.localScale.x/2, box.center.y, box.center.z);
	}
}
