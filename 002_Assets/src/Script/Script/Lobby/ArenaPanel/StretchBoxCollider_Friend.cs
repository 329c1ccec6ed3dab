/*
 * Each frame, resizes the parent's BoxCollider to this object's scale, adding y to the height and
 * centring x at half the width; e.g. a scale of (200, 40) with y = 10 gives size (200, 50) and
 * centre x 100.
 */
using UnityEngine;

public class StretchBoxCollider_Friend : MonoBehaviour {

	public float 		y;
	
	void Update()
	{
		BoxCollider BoxCol = gameObject.transform.parent.GetComponent<BoxCollider>();
		BoxCol.size = new Vector3(gameObject.transform.localScale.x, (gameObject.transform.localScale.y + y) ,BoxCol.size.z);
		BoxCol.center = new Vector3(gameObject.transform.localScale.x / 2,BoxCol.center.y,BoxCol.center.z);
	}
}
