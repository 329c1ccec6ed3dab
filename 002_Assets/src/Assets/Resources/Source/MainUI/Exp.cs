/*
 * Sets this object's UISprite fill to the player's progress through the current level.
 */
using UnityEngine;

public class ControlExp : MonoBehaviour {

    UISprite m_pobjSprite = null;

    // Use this for initialization
    void Start()
    {
        SetFill();
    }

    public void SetFill()
    {
        if (UserData.Instance.Info == null)
        {
            return;
        }

        if (m_pobjSprite == null)
        {
            m_pobjSprite = gameObject.GetComponent<UISprite>();
        }

        // 百分比 = （当前积分-当前等级基础积分）/（下等级取整积分-当前等级基础积分）
        float percent = (float)(UserData.Instance.Info.Exp-UserData.Instance.Info.PrevExp) / (UserData.Instance.Info.NextExp-UserData.Instance.Info.PrevExp);

        // With Exp 150, PrevExp 100 and NextExp 200, the fill is 50 / 100 = 0.5.
        m_pobjSprite.fillAmount = percent;

    }

}
