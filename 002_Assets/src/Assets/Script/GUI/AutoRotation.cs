using UnityEngine;

public class AutoRotation : MonoBehaviour {
	public float m_fASpeed = 180f;
	// Update is called once per frame
	void Update () {
		Vector3 v = transform.localEulerAngles;
		v.y += m_fASpeed * Time.deltaTime;
		if (v.y > 360f)
			v.y = v.y % 360f;
		transform.localEulerAngles = v;
	}

}
