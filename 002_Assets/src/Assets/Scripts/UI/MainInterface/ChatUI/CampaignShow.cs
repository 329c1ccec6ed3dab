/*
 * Rotates a banner through a list of sprite names by sliding two UISprite slots with their
 * TweenPosition components. Once two or more names are held, Update starts a slide every
 * m_fInterval real-time seconds. OnFinish runs after both tweens end, reparents the slots and
 * swaps the current and next references, so the same two objects keep trading roles.
 */
using System.Collections.Generic;
using UnityEngine;

public class CampaignShow : MonoBehaviour
{
	// Are we currently sliding?
	private bool sliding = false;
	
	public float m_fInterval = 2f;

	public Transform m_pobjBorth;
	public UISprite m_pobjCurrent;
	public UISprite m_pobjNext;

	private TweenPosition m_pobjCurrentTweener;
	private TweenPosition m_pobjNextTweener;
	
	private float timer;
	private List<string> m_listSprites = new List<string>();
	
	private bool bEnable = false;
	
	/// <summary>
	/// Counts the tweens still running in a slide. It is set to 2 and decremented by OnFinish, so
	/// the swap happens only after both have finished.
	/// </summary>
	private int n32Finish;

	// Use this for initialization
	void Start ()
	{
		timer = Time.realtimeSinceStartup;
		m_pobjCurrentTweener = m_pobjCurrent.GetComponent<TweenPosition>();
		m_pobjNextTweener = m_pobjNext.GetComponent<TweenPosition>();
	}
	
	public void AddSprite(string sprName)
	{
		if(m_listSprites.Contains(sprName))
			return;
		m_listSprites.Add(sprName);
		// The first name added is shown right away, and rotation turns on only once a second
		// distinct name exists.
		if(m_listSprites.Count == 1)
		{
			m_pobjCurrent.spriteName = sprName;
		}
		if(m_listSprites.Count > 1)
			bEnable = true;
	}

	public bool Remove(string sprName)
	{
		m_listSprites.Remove(sprName);
		if(m_listSprites.Count == 0)
			return true;
		return false;
	}

	// Update is called once per frame
	void Update ()
	{
		// Uses realtimeSinceStartup, so the interval ignores Time.timeScale.
		if(sliding || !bEnable || Time.realtimeSinceStartup - timer < m_fInterval)
			return;
		
		timer = Time.realtimeSinceStartup;
		if(m_listSprites.Count == 0)
		{
			bEnable = false;
			m_pobjCurrentTweener.Reset();
			m_pobjNextTweener.Reset();
			return;
		}
		var n32Next = 0;
		if(m_listSprites.Count == 1)
		{
			bEnable = false;
			n32Next = 0;
		}
		else
		{
			// Advances from the shown sprite's index and wraps. With three names and index 2
			// shown, next is 0, and a shown name no longer in the list also restarts at 0.
			n32Next = m_listSprites.IndexOf(m_pobjCurrent.spriteName);
			if(n32Next == -1 || n32Next + 1 >= m_listSprites.Count)
			n32Next = 0;
			else 
				++n32Next;
		}

		n32Finish = 2;
		m_pobjNext.spriteName = m_listSprites[n32Next];
		m_pobjCurrentTweener.Reset();
		m_pobjCurrentTweener.Play(true);
		m_pobjCurrentTweener.onFinished	= OnFinish;	
		m_pobjNextTweener.Reset();
		m_pobjNextTweener.Play(true);
		m_pobjNextTweener.onFinished	= OnFinish;
		sliding = true;
	}

	void OnFinish(UITweener tweener)
	{
		--n32Finish;
		if(n32Finish > 0)
			return;
		m_pobjCurrent.transform.parent = m_pobjBorth;
		m_pobjCurrent.transform.localPosition = Vector3.zero;

		m_pobjNext.transform.parent = transform;
		m_pobjNext.transform.localPosition = Vector3.zero;
		var pobj = m_pobjCurrent;
		m_pobjCurrent = m_pobjNext;
		m_pobjNext = pobj;
		var pobjT = m_pobjCurrentTweener;
		m_pobjCurrentTweener = m_pobjNextTweener;
		m_pobjNextTweener = pobjT;
		sliding = false;
	}

}
