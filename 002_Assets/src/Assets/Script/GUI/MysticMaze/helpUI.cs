/*
 * When the language is "en", sets the first tagged label to font size 25 and line width 500 on
 * start.
 */
using UnityEngine;

public class helpUI : MonoBehaviour {
	public GameObject[] buttonTag = new GameObject[1];
	// Use this for initialization
	void Start () {
		if (GameClient.Instance.m_strLanguage == "en")
		{
			buttonTag[0].GetComponent<StringIDLabel>().FontSize = new Vector2(25, 25);
			buttonTag[0].GetComponent<StringIDLabel>().lineWidth = 500;
		}
	}
}
