/*
 * Start sets the label to m_text. WaitExecution instead appends m_text one character at a time,
 * rescheduling itself every 0.1 s until index i passes the end.
 */
using UnityEngine;
using System.Collections;

public class Subtitle : MonoBehaviour {
    public string m_text;

    public UILabel m_uiLabel;
    public GameObject m_uiLabelClick;
    private int i = 0;
    // Use this for initialization
    void Start()
    {
        m_uiLabel.text = m_text;
    }
    private IEnumerator WaitExecution(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (i < m_text.Length)
        {
            m_uiLabel.text = m_uiLabel.text + m_text[i];
            i = i + 1;
            base.StartCoroutine(this.WaitExecution(0.1f));  
        }
    }
}
