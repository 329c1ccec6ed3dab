/*
 * A guide step that shows text. Init applies the dialogue's string id and then its literal content
 * to the label, skipping null values. A click reports 1 to the callback set through SetCallback.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class GuideContent : StepDialog
{
	public StringIDLabel m_strlabelContent;
	public override void Init(Dialogue param, string name)
	{
		base.Init(param, null);
		if (this.m_strlabelContent == null)
		{
			return;
		}
		if (this.m_strId != null)
		{
			this.m_strlabelContent.stringID = this.m_strId;
		}
		if (this.m_strContent != null)
		{
			this.m_strlabelContent.text = this.m_strContent;
		}
	}
	private void OnClick()
	{
		if (this.m_pfunCallback != null)
		{
			this.m_pfunCallback(1);
		}
	}
}
