/*
 * One tile in the avatar grid. Init sets it up as the default head or as a race placeholder, and
 * Active turns a placeholder into an owned card head. A click passes the tile's ID to the
 * Menu_SetInterface on the object given to Init.
 */
using System.Linq;
using UnityEngine;

public class HeaderPrefab : MonoBehaviour
{
    GameObject m_objMenuSetInterface;
    // 卡牌描述 头像文件名
    string m_strID = string.Empty;

    public UITexture m_uitexCardTex;
    public UISprite m_uiHeaderSprite;

    /// <summary>
    /// 用于初始化默认头像
    /// </summary>
    public void Init(GameObject obj, CardInfo cardInfo)
    {
		m_objMenuSetInterface = obj;
        // A null card makes the default tile: ID 0 and a head loaded for the player's sex.
        if (cardInfo == null)
        {
            m_strID = "0";
            ResourceSystem.Load(Common.GetCardHeadPath("0", UserData.Instance.Info.Sex.ToString()), (asset) =>
            {
                m_uitexCardTex.mainTexture = asset as Texture;
            });
			m_uitexCardTex.gameObject.SetActive(true);
            return;
        }

		if (cardInfo.Race == "1")
		{
			m_uiHeaderSprite.spriteName = "icon_wangguo.jpg";
		}
		else if (cardInfo.Race == "2")
		{
			m_uiHeaderSprite.spriteName = "icon_senlin.jpg";
		}
		else if (cardInfo.Race == "3")
		{
			m_uiHeaderSprite.spriteName = "icon_manhuan.jpg";
		}
		else if (cardInfo.Race == "4")
		{
			m_uiHeaderSprite.spriteName = "icon_diyu.jpg";
		}

		// A race outside 1 to 4 leaves the sprite name unchanged but still shows the sprite.
		// m_strID stays empty, so clicks are ignored until Active runs.
		m_uiHeaderSprite.gameObject.SetActive(true);
    }

    public void Active(CardInfo info)
    {
        m_strID = info.CardId;
        ResourceSystem.Load(Common.GetCardHeadPath(info.CardId), (asset) =>
        {
            m_uitexCardTex.mainTexture = asset as Texture;
        });
        m_uitexCardTex.gameObject.SetActive(true);
		m_uiHeaderSprite.gameObject.SetActive(false);
    }

    void OnClickHeader()
    {
        if (m_strID == string.Empty)
        {
            return;
        }
		Menu_SetInterface setInterface = m_objMenuSetInterface.GetComponent<Menu_SetInterface>();
		setInterface.Select(m_strID);
    }
}
