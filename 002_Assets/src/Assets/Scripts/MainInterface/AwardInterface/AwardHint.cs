/*
 * Makes a treasure-box hint clickable. A click swaps the sprite to its open state, stops the
 * wobble tween and shifts the box right. After a short delay it opens the award list layer.
 */
using UnityEngine;

//提示开宝箱
public class AwardHint : MonoBehaviour {
	
	void OnClick()
	{
		//打开宝箱动画
		OpenAwardBox();
		// Invoke finds LoadAwardUI by its name, so renaming that method silently stops the layer
		// from opening. The 0.2 s delay lets the opened-box sprite show before the new layer
		// appears.
		Invoke("LoadAwardUI",0.2f);
	}
	
	private void LoadAwardUI()
	{
		UISystem.Instance.CreateLayer("MainInterface/Award/AwardInterface");
	}
	
	//打开宝箱，置状态
	private void OpenAwardBox()
	{
		transform.localPosition = new Vector3(20f,0f,0f) ;
		gameObject.GetComponent<TweenRotation>().enabled = false;
		transform.localRotation = new Quaternion();
		gameObject.GetComponent<UISprite>().spriteName = "treasure_open";
	}
	
	//关宝箱，置状态
	private void CloseAwardBox()
	{
		transform.localPosition = new Vector3(0f,0f,0f) ;
		gameObject.GetComponent<TweenRotation>().Reset();

		gameObject.GetComponent<TweenRotation>().enabled = true;
		gameObject.GetComponent<UISprite>().spriteName = "treasure_close";
	}
}
