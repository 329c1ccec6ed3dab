using UnityEngine;

public class BoxColliderAutoSize : MonoBehaviour {

	public  UIWidget Target;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	//--
	private void ReSize()
	{
	}
}
