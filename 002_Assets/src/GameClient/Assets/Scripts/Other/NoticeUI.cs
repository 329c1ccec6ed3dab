/*
 * Shows a short notice bar. Create waits until the player is out of battle, then asks UISystem for
 * a notice layer and fills its label from a string ID and parameters. After sliding in, the bar
 * stays for m_fLifeTime seconds, toggles its tween back and destroys itself when that finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NoticeUI : MonoBehaviour
{
    public StringIDLabel            m_pobjNoticeLabel = null;
    public TweenPosition            m_pobjTopBar = null;
    public float                    m_fLifeTime = 1f;

    public void Init(string stringID, string[] paramList)
    {
        m_pobjNoticeLabel.stringID = stringID;
		m_pobjNoticeLabel.Format(paramList);
    }

	public static void Create(string stringID, string[] paramList)
	{
        // The coroutine runs on GameClient because a static method has no object of its own to
        // start one.
        GameClient.Instance.StartCoroutine(TryCreate(stringID, paramList));
	}

    private static IEnumerator TryCreate(string stringID, string[] paramList)
    {
        // Checks again every 0.05 seconds for as long as the player is in battle.
        while (UserData.Instance.InBattle)
        {
            yield return new WaitForSeconds(0.05f);
        }

        UISystem.Instance.CreateNotice(
            delegate(GameObject layer)
            {
                NoticeUI ui = layer.GetComponent<NoticeUI>();
                ui.Init(stringID, paramList);
            }
        );
	}
	
	void OnSlideIn()
	{
		Invoke("SlideOut",m_fLifeTime);
	}
	
	void SlideOut()
	{
		m_pobjTopBar.Toggle();
		m_pobjTopBar.callWhenFinished = "SelfDestroy";
	}
	
	void SelfDestroy()
	{
        UISystem.Instance.DestroyNotice(this.gameObject);
	}
}
