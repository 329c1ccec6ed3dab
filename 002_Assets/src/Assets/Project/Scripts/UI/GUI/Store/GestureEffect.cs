/*
 * Plays a hand-gesture animation and then fades it out. StartShow stores a callback and steps the
 * hand sprite through gt1 to gt5, showing each frame for 0.2 s through a coroutine. After the last
 * frame it switches to a final sprite and starts the TweenAlpha fades on the hand and background.
 * Return resets both tweens and then calls the stored callback, waiting 0.2 s first unless
 * UIStore.m_gbeReceiveNetBugInfo is set.
 */
using UnityEngine;
using System.Collections;

public class GestureEffect : MonoBehaviour {
	public delegate void Respond();
	
	public UISprite m_usBackground;
	public UISprite m_usHand;

	private Respond m_pobjFucn;
	
	// Use this for initialization
	void Start ()
    {
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterGesture);
	}

	public void StartShow(Respond ret)
	{
		m_pobjFucn = ret;
		NextTick(new Callback(ChangeHand), 1);
	}

	void ChangeHand(int id)
	{
		++id;
		if( id <= 5 )
		{
			NextTick(new Callback(ChangeHand), id);
		}
		else
		{
			m_usHand.spriteName = "feng";
			m_usHand.MakePixelPerfect();

			m_usBackground.GetComponent<TweenAlpha>().from = 1;
			m_usBackground.GetComponent<TweenAlpha>().to = 0;
			m_usHand.GetComponent<TweenAlpha>().from = 1;
			m_usHand.GetComponent<TweenAlpha>().to = 0;
			m_usBackground.GetComponent<TweenAlpha>().enabled = true;
			m_usHand.GetComponent<TweenAlpha>().enabled = true;
		}
	}

	void Return()
	{
		m_usBackground.GetComponent<TweenAlpha>().Reset();
		m_usHand.GetComponent<TweenAlpha>().Reset();
		m_usBackground.GetComponent<TweenAlpha>().enabled = false;
		m_usHand.GetComponent<TweenAlpha>().enabled = false;
		StartCoroutine(DelayNetCall(m_pobjFucn));
	}

	void NextTick(Callback func, int id)
	{
		m_usHand.spriteName = "gt" + id.ToString();
		m_usHand.MakePixelPerfect();

		NextTick(func, id, 0.2f);
	}

	/// <summary>
	/// A null callback schedules nothing, which ends the chain.
	/// </summary>
	void NextTick(Callback func, int id, float delay)
	{
		if (func != null)
			StartCoroutine(DelayCall(func, id, delay));
	}

	IEnumerator DelayCall(Callback cb, int id, float delay)
	{
		// Zero delay still waits one frame instead of calling back immediately.
		if (delay == 0)
			yield return null;
		else
			yield return new WaitForSeconds(delay);
		
		cb(id);
	}


	IEnumerator DelayNetCall(Respond cb)
	{
		if (!UIStore.m_gbeReceiveNetBugInfo)
		{
			yield return new WaitForSeconds(0.2f);
		}
		cb();
	}
	
	// Update is called once per frame
	void Update ()
    {
	}
	
	delegate void Callback(int id);
}
