using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Animates a guide card. Start reads FlyCard from the FlyDialog on the same object, picks an end x
/// for the position tween and enables all three tweens. OnFlyFinish reports the matching finish
/// event to the guide system. "001" and "002" have their own targets; any other value, null
/// included, uses the third.
/// </summary>
public class FlyControl : MonoBehaviour
{
	public TweenPosition m_twPosition;
	public TweenRotation m_twRotation;
	public TweenScale m_twScale;
	private void Start()
	{
		string flyCard = base.transform.GetComponent<FlyDialog>().FlyCard;
		if (flyCard == "001")
		{
			// Every branch starts at x -70; only the end differs: -74, 140 or -287.
			this.m_twPosition.from = new Vector3(-70f, 0f, 0f);
			this.m_twPosition.to = new Vector3(-74f, 0f, 0f);
			this.m_twPosition.enabled = true;
			this.m_twRotation.enabled = true;
			this.m_twScale.enabled = true;
		}
		else if (flyCard == "002")
		{
			this.m_twPosition.from = new Vector3(-70f, 0f, 0f);
			this.m_twPosition.to = new Vector3(140f, 0f, 0f);
			this.m_twPosition.enabled = true;
			this.m_twRotation.enabled = true;
			this.m_twScale.enabled = true;
		}
		else
		{
			this.m_twPosition.from = new Vector3(-70f, 0f, 0f);
			this.m_twPosition.to = new Vector3(-287f, 0f, 0f);
			this.m_twPosition.enabled = true;
			this.m_twRotation.enabled = true;
			this.m_twScale.enabled = true;
		}
	}
	private void OnFlyFinish()
	{
		string flyCard = base.transform.GetComponent<FlyDialog>().FlyCard;
		if (flyCard == "001")
		{
			Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.FlyCard001Finish);
		}
		else if (flyCard == "002")
		{
			Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.FlyCard002Finish);
		}
		else
		{
			Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.FlyCard003Finish);
		}
	}
}
