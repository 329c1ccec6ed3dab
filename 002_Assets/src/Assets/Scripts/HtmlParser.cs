/*
 * Scans a string that starts with '<' for a balanced run of the tags a, u and font and returns the
 * index just past the tag that closes the outermost one. Text outside recognized tags collects in
 * m_strContent, which GetString returns. Because the tag stack and the content are static,
 * GetString reflects only the latest CheckTag call.
 */
using System;
using System.Collections.Generic;

//Html字符串解析工具(处理接收进来的HTML格式字符串到NGUI中,使用趋向正确的格式排版)
public class HTMLParser
{
	static string m_strContent;
	static Stack<string> m_pstkTags = new Stack<string>();
	static string[] m_strHtmlTags = {"a", "u", "font"};

	public static int CheckTag(string text)
	{
		// Returns 0 here without resetting, so GetString still holds the previous call's result.
		if (!text.StartsWith("<"))
			return 0;
		//重置
		m_pstkTags.Clear();
		m_strContent = string.Empty;

		int tagStartIndex = -1;
		int end = 0;
		int quote = 0;
		for (int i = 0; i < text.Length; i++)
		{
			// '<' and '>' inside single or double quotes are ignored, so an attribute value cannot
			// open or close a tag.
			if (text[i] == '"' | text[i] == '\'')
			{
				if (quote == 0)
					quote = text[i];
				else if (quote == text[i])
					quote = 0;
			}
			if (text[i] == '<' && quote == 0)
			{
				if (tagStartIndex < 0)
					tagStartIndex = i;
			}
			else if (text[i] == '>' && tagStartIndex >= 0 && quote == 0)
			{
				// For "<u>hi</u>rest", u is pushed, "hi" is collected and the pop happens at index
				// 8. The method returns 9 with content "hi". Unrecognized tags are copied into the
				// content as text.
				if (AddTag(text.Substring(tagStartIndex, i - tagStartIndex + 1)))
				{
					end = i + 1;
					tagStartIndex = -1;
					if (m_pstkTags.Count == 0)
						break;
				}
				else
				{
					m_strContent += text.Substring(tagStartIndex, i - tagStartIndex + 1);
				}
			}
			else if (tagStartIndex < 0)
				m_strContent += text[i];
		}

		if (m_pstkTags.Count == 0)
		{
			return end;
		}
		
		// If tags stay open, it still returns the end of the last tag it matched.
		DebugLog.LogWarning("Parse Html Tag Error, Not Completed Html");
		return end;
	}

	static bool AddTag(string tag)
	{
		bool bIsOpenTag = true;
		int p = 1;
		string strTag = string.Empty;

		if (tag.Length > 1 && tag[1] == '/') //'</' 关闭标签
		{
			bIsOpenTag = false;
			p = 2;
		}

		// The name runs from after '<' or '</' to the first whitespace or the final character, so
		// "<font color=red>" gives "font".
		for (; p < tag.Length - 1; ++p)
		{
			if (char.IsWhiteSpace(tag[p]))
			{
				if (string.IsNullOrEmpty(strTag))
					continue;
				break;
			}
			strTag += tag[p];
		}

		if (bIsOpenTag)
		{
			if (!HTMLParser.IsHtmlTag(strTag))
				return false;
			m_pstkTags.Push(strTag);
		}
		else
		{
			if (m_pstkTags.Count == 0 || m_pstkTags.Peek() != strTag)
				return false;
			m_pstkTags.Pop();
		}
		return true;
	}

	public static string GetString()
	{
		return m_strContent;
	}

	//是否是正确的Html格式
	public static bool IsHtmlTag(string tagName)
	{
		for (int i = 0; i < m_strHtmlTags.Length; i++)
		{
			if (m_strHtmlTags[i] == tagName)
				return true;
		}

		return false;
	}
}
