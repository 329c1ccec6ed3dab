/*
 * Shows a small reward icon for a card (Init) or a rune (InitRunes). Each looks up the id, sets
 * the star count, loads the icon texture asynchronously and hides the chip marker. SetChip shows
 * the marker, so it has to be called after Init to stay visible.
 */
using LitJson;
using System;
using UnityEngine;

public class SmallCardAward : MonoBehaviour
{
	public UITexture m_uitexCardTex;
	public StarNumManager m_StarNumManager;
	public UITexture m_texChip;
	private string m_strID;
	public void Init(string id)
	{
		CardInfo info = Singleton<CardDataBase>.Instance.GetCardForID(id);
		// With an unknown id the widget is left as it was, and the chip marker is not hidden.
		if (info == null)
		{
			return;
		}
		m_StarNumManager.setStarNum(info.Star);
		m_StarNumManager.gameObject.SetActive(true);
		ResourceSystem.Load(
		   Common.GetCardHeadPath(info.CardId),
			delegate(UnityEngine.Object texture)
			{
				// The texture arrives later, so the target texture is checked again in case it is
				// gone by then.
				if (texture != null && m_uitexCardTex != null)
				{
					m_uitexCardTex.mainTexture = texture as Texture;
					m_uitexCardTex.gameObject.SetActive(true);
				}
				if (texture == null)
				{
					DebugLog.LogWarning("lost res---: " + Common.GetCardHeadPath(info.CardId));
				}
			});

		m_texChip.gameObject.SetActive(false);
	}
	public void SetChip()
	{
		m_texChip.gameObject.SetActive(true);
	}
	public void InitRunes(string id)
	{
		RuneInfo info = Singleton<RuneDataBase>.Instance.GetRuneForID(id);
		if (info == null)
		{
			return;
		}
		m_StarNumManager.setStarNum(info.Star);
		m_StarNumManager.gameObject.SetActive(true);
		ResourceSystem.Load(
		   Common.GetRuneIconPath(info.RuneId),
			delegate(UnityEngine.Object texture)
			{
				if (texture != null && m_uitexCardTex != null)
				{
					m_uitexCardTex.mainTexture = texture as Texture;
					m_uitexCardTex.gameObject.SetActive(true);
				}
			});

		m_texChip.gameObject.SetActive(false);
	}
}
