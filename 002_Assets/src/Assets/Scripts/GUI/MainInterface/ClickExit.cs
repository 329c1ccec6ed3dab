/*
 * Runs an intro sequence. Start fades the sound out and fades in a background, then a subtitle 2.5
 * s later; one second after that, Update is enabled and waits for a click or touch. The click
 * tears down the background and subtitle. WaitExecution2 then plays an effect, shows the SetNickUI
 * layer, removes the battle layer and restores the sound. The background is shared through
 * ClickBattle.m_Background.
 */
using UnityEngine;
using System.Collections;
using System;

public class ClickExit : MonoBehaviour
{
    public GameObject m_Subtitle;
	// Use this for initialization
    void Start()
    {
        BlankingSound.CloseSound(this.gameObject);
        // Update stays off until WaitExecution enables it, so clicks before the subtitle appears
        // are ignored.
        base.enabled = false;
        ResourceSystem.Load("GUI/CommonWindows/Background_2", delegate(UnityEngine.Object prefab)
        {
            GameObject gameObject = UnityEngine.Object.Instantiate(prefab) as GameObject;
            gameObject.transform.parent = UISystem.Instance.uiCamera.transform;
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = new Vector3(0f, 0f, -800f);
            gameObject.transform.localEulerAngles = Vector3.zero;
            ClickBattle.m_Background = gameObject;
            TweenAlpha tweenAlpha = TweenAlpha.Begin(gameObject, 1f, 1f);
            tweenAlpha.from = 0f;
            // Started only after the background has loaded, so the 2.5 s delay counts from that
            // point.
            base.StartCoroutine(this.WaitExecution(2.5f));
        });
    }
	
	// Update is called once per frame
	void Update () {
        if (Input.GetMouseButtonDown(0) || Input.touchCount > 0)
        {
            base.enabled = false;
            MainInterface.s_IsCompletionFlash = true;
            // Run on GameClient because this component is destroyed one second later, and that
            // would stop a coroutine started on it.
            GameClient.Instance.StartCoroutine(this.WaitExecution2(0.5f));
            UnityEngine.Object.Destroy(ClickBattle.m_Background);
            UnityEngine.Object.Destroy(this.m_Subtitle.GetComponent<Subtitle>().m_uiLabel);
            UnityEngine.Object.Destroy(this.m_Subtitle, 3f);
            this.m_Subtitle.GetComponent<Subtitle>().m_uiLabelClick.SetActive(false);
            UnityEngine.Object.Destroy(this, 1f);
        }
	}
    private IEnumerator WaitExecution(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        ResourceSystem.Load("GUI/CommonWindows/Subtitle", delegate(UnityEngine.Object prefab)
        {
            this.m_Subtitle = (UnityEngine.Object.Instantiate(prefab) as GameObject);
            this.m_Subtitle.transform.parent = UISystem.Instance.uiCamera.transform;
            this.m_Subtitle.transform.localScale = Vector3.one;
            this.m_Subtitle.transform.localPosition = new Vector3(0f, 0f, -800f);
            this.m_Subtitle.transform.localEulerAngles = Vector3.zero;
            TweenAlpha tweenAlpha = TweenAlpha.Begin(this.m_Subtitle, 1f, 1f);
            tweenAlpha.from = 0f;
            this.m_Subtitle.GetComponent<Subtitle>().m_text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("ClickBttaleTitle2");
        });
        // The one-second wait relies on the subtitle load having assigned m_Subtitle by then.
        yield return new WaitForSeconds(1f);
        base.enabled = true;
        this.m_Subtitle.GetComponent<Subtitle>().m_uiLabelClick.SetActive(true);
        yield break;
    }
    private IEnumerator WaitExecution2(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        Effect.Create("Buff/shikongliefeng", delegate(Effect effect)
        {
            effect.transform.parent = UISystem.Instance.uiCamera.transform;
            effect.transform.localPosition = new Vector3(0f, 0f, -1500f);
        });
        UISystem.Instance.ShowLayer(UISystem.Instance.m_dictLayers["SetNickUI"]);
        yield return new WaitForSeconds(1f);
        // Cleared only after the effect and the layer switch, just before the battle layer is
        // destroyed.
        UserData.Instance.InBattle = false;
        if (UISystem.Instance.m_dictLayers.ContainsKey("BattleGround"))
        {
            UISystem.Instance.DestroyLayer(UISystem.Instance.m_dictLayers["BattleGround"]);
        }
        BlankingSound.OpenSound(GameClient.Instance.gameObject);
        AudioSystem.PlayMainSound();
        yield break;
    }
}
