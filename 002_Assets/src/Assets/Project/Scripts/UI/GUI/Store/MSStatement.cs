/*
 * Click target that runs its optional callback, set through setCallback, and then destroys its own
 * GameObject.
 */
using UnityEngine;

public class MSStatement : MonoBehaviour
{
	private Callback m_pFunc;
	// Use this for initialization
	void Start ()
	{
	}
	
	public void setCallback(Callback cb)
	{
		m_pFunc = cb;
	}
	
	void OnClick()
	{
		// 回调
		if (m_pFunc != null)
		{
			m_pFunc();
		}
		
		GameObject.Destroy(gameObject);
	}
}
