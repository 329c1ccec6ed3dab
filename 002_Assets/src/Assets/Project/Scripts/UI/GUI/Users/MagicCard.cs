/*
 * Card icon that records its index and, when the card is not owned, swaps its texture to a loaded
 * grayed shader; otherwise it restores the shader captured in Awake. A click reports the index
 * upward.
 */
using UnityEngine;

public class MagicCard : MonoBehaviour
{
	UITexture m_Tex;
	int m_n32Index;

	protected Shader m_pobjShaderOrigin;
	void Awake()
	{
		m_Tex = transform.GetComponentInChildren<UITexture>();
		m_pobjShaderOrigin = m_Tex.shader;
	}

	public void SetMagicCard(int id, bool bHave)
	{
		m_n32Index = id;
		// 索引0-8表示卡片的种类 如果没有这张卡 灰去显示
		if (!bHave)
		{
			ResourceSystem.Load("Shaders/Unlit - ColorGrayed", delegate(Object asset) { m_Tex.shader = asset as Shader; });
		}
		else
		{
			m_Tex.shader = m_pobjShaderOrigin;
		}
	}

	void OnClick()
	{
		SendMessageUpwards("OnSetTipText", m_n32Index);
	}
}
