/*
 * A first-battle prompt. Start fades the sound out on the parent and, after 4 s, fades in a
 * subtitle; one second later Update is enabled and the click prompt shows. A mouse click starts
 * stage "1" in a new battle layer and fades the sound back in once that layer exists. The click
 * also removes the subtitle, the prompt, the shared background and this component.
 */
using LitJson;
using System;
using System.Collections;
using UnityEngine;

public class ClickBattle : MonoBehaviour
{
    public GameObject m_Subtitle;
    /// <summary>
    /// The background is shared with ClickExit, which assigns it, and is destroyed here on click.
    /// </summary>
    public static GameObject m_Background;
    private void Start()
    {
        BlankingSound.CloseSound(base.gameObject.transform.parent.gameObject);
        // Keeps Update from reacting until WaitExecution enables it.
        base.enabled = false;
        base.StartCoroutine(this.WaitExecution(4f));
    }
    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            string m_strStageID = "1";
            UISystem.Instance.CreateLayer("Battle/BattleGround", delegate(GameObject layer)
            {
                BattleGround component = layer.GetComponent<BattleGround>();
                component.StartStageBattle2(m_strStageID, new BattleGround.BattleCallback(OnBattleResult));
                BlankingSound.OpenSound(base.gameObject.transform.parent.gameObject);
            });
            base.enabled = false;
            TweenAlpha tweenAlpha = TweenAlpha.Begin(this.m_Subtitle, 1f, 0f);
            // The subtitle is destroyed after one second, matching the one-second fade to alpha 0
            // begun above.
            UnityEngine.Object.Destroy(this.m_Subtitle, 1f);
            UnityEngine.Object.Destroy(this, 1f);
            this.m_Subtitle.GetComponent<Subtitle>().m_uiLabelClick.SetActive(false);
            UnityEngine.Object.Destroy(ClickBattle.m_Background);
        }
    }
    private void OnBattleResult(bool bWin, JsonData result)
    {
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
            this.m_Subtitle.GetComponent<Subtitle>().m_text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("ClickBttaleTitle1");
        });
        // The one-second wait relies on the subtitle load having assigned m_Subtitle by then.
        yield return new WaitForSeconds(1f);
        base.enabled = true;
        this.m_Subtitle.GetComponent<Subtitle>().m_uiLabelClick.SetActive(true);
        yield break;
    }
}
