/*
 * Shows the fragments received from a composition. Awake hides every result slot and moves the
 * English button label. Init then reads the server JSON's data array and fills at most as many
 * slots as exist. It shows the perfect block only when a perfect flag is present and true. The
 * back button returns through UISystem.
 */
using UnityEngine;
using System;
using LitJson;

public class FragResult : MonoBehaviour 
{
    public UISprite m_perfectNum;
    public Transform m_note;
    public Transform m_perfectnote;

    public FragResultCard[] m_FragResultCards;

    public GameObject[] buttonTag = new GameObject[1];

    void Awake()
    {
        for (int i = 0; i < m_FragResultCards.Length; i++)
        {
            m_FragResultCards[i].gameObject.SetActive(false);
        }

        if (GameClient.Instance.m_strLanguage == "en")
        {
            buttonTag[0].GetComponent<StringIDLabel>().transform.localPosition = new Vector3(-70.79f, 0f, -1f);
        }
	}
	
    /// <summary>
    /// 初始化UI
    /// </summary>
    public void Init(JsonData resultData)
    {
        if (resultData == null)
        {
            return;
        }
        DebugLog.Log(resultData.ToJson());
        // count is the smaller of the slot count and the number of returned entries.
        int count = m_FragResultCards.Length > resultData["data"].Count ? resultData["data"].Count : m_FragResultCards.Length;
        // A single result goes into slot index 2 rather than 0, so this needs at least three
        // slots. FragResultCard.Init activates the slot itself.
        if (count == 1)
        {
            m_FragResultCards[2].Init(resultData["data"][0]["ChipId"].ToString(), resultData["data"][0]["ChipNum"].ToString());
        }
        else if (count == 2)
        {
            // Two results go into slots 0 and 1, which are moved to x = -140 and x = 140 while
            // keeping their y and z.
            m_FragResultCards[0].gameObject.SetActive(true);
            m_FragResultCards[1].gameObject.SetActive(true);
            m_FragResultCards[0].gameObject.transform.localPosition = new Vector3(-140, m_FragResultCards[0].gameObject.transform.localPosition.y, m_FragResultCards[0].gameObject.transform.localPosition.z);
            m_FragResultCards[1].gameObject.transform.localPosition = new Vector3(140, m_FragResultCards[1].gameObject.transform.localPosition.y, m_FragResultCards[1].gameObject.transform.localPosition.z);
            for (int i = 0; i < count; ++i)
            {
                m_FragResultCards[i].Init(resultData["data"][i]["ChipId"].ToString(), resultData["data"][i]["ChipNum"].ToString());
            }
        }
        else
        {
            for (int i = 0; i < count; ++i)
            {
                m_FragResultCards[i].Init(resultData["data"][i]["ChipId"].ToString(), resultData["data"][i]["ChipNum"].ToString());
            }
        }

        // A missing perfect key and a false value both hide the perfect block's parent. Only a
        // true value also swaps the regular note for the perfect note.
        if (resultData.Contains ("perfect")) 
		{
            if ((bool)resultData["perfect"])
            {
                m_perfectNum.transform.parent.gameObject.SetActive(true);
                m_perfectnote.gameObject.SetActive(true);
                m_note.gameObject.SetActive(false);
                m_perfectNum.spriteName = "4";
            }
            else
            {
                m_perfectNum.transform.parent.gameObject.SetActive(false);
            }
        }
        else
        {
            m_perfectNum.transform.parent.gameObject.SetActive(false);
        }
    }

    void OnBackButton()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
