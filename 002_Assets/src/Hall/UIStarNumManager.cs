/*
 * Shows a star count on this object's UISprite, clamped to 1–5, using the sprite name CardDataBase
 * gives for that count.
 */
using UnityEngine;

public class StarNumManager : MonoBehaviour
{
    private UISprite m_pobjStarSprite;
    public void setStarNum(int num)
    {
        num = Mathf.Clamp(num, 1, 5);
        if (m_pobjStarSprite == null)
        {
            // The sprite is looked up once and then cached.
            m_pobjStarSprite = GetComponent<UISprite>();
        }
        if (m_pobjStarSprite != null)
        {
            m_pobjStarSprite.gameObject.SetActive(true);
            m_pobjStarSprite.spriteName = CardDataBase.GetCardStar(num);
        }
        else
        {
            Debug.LogError("StarNumManager: no UISprite, need modify prefab");
        }
    }
}
