/*
 * Fills one fragment result slot. If the id names a known card, Init activates the slot, clones
 * the card element prefab under it at local z -1, and sets the clone up through UICardFragElement.
 * It then writes the localized fragment name followed by the count. An unknown id leaves the slot
 * untouched.
 */
using UnityEngine;
/// <summary>
/// 卡牌碎片结果脚本
/// </summary>
public class FragResultCard : MonoBehaviour {

    public GameObject m_objCardElement;
    public UILabel m_CardFragTxt;

    /// <summary>
    /// 初始化函数
    /// </summary>
    /// <param name="id">碎片ID</param>
    /// <param name="num">碎片数量</param>
    public void Init(string id,string num)
    {
        CardInfo card = CardDataBase.Instance.GetCardForID(id);
        if (card == null)
        {
            return;
        }
        gameObject.SetActive(true);

        //创建符卡
        GameObject cardElementObj = Instantiate(m_objCardElement) as GameObject;
        cardElementObj.transform.parent = transform;
        cardElementObj.transform.localPosition = new Vector3(0f, 0f, -1f);
        cardElementObj.transform.localScale = new Vector3(1f, 1f, 1f);
        cardElementObj.name = "CardElement_" + id;
        UICardFragElement element = cardElementObj.GetComponent<UICardFragElement>();
        element.setCard(id, 0, true);

        //碎片数量
        string[] s = {card.CardName};
        // The card name fills the placeholder in the cardFragment UI string. The result is wrapped
        // in NGUI color markup, placed before an X, and followed by the count.
        string fillStr = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("cardFragment"), s);
		m_CardFragTxt.text = "[eaba31]" + fillStr + "[-]X" + num.ToString();
    }
}
