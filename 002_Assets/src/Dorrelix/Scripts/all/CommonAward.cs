/*
 * Displays one reward slot. Types 1 to 3 show a coin, diamond or chip sprite sized pixel-perfect,
 * while types 4, 5 and 7 create a small card prefab child set up with v as a card or rune ID, and
 * type 7 also marks it as a chip. ShowFlag shows the highlight frame, and SetAnimation also starts
 * its scale tween.
 */
using UnityEngine;

public class CommonAward : MonoBehaviour
{
    public GameObject			m_objFlag;					//黄色框框
    public UISprite				m_objGoods;                 //物品icon
    public GameObject			m_objSmallCardAwardPrefab;

    private Vector3 m_Vec3FlagScale;

    //type:
    //1->Silver 2->Gold 3->CardChip 4->Card 
    public void Init(string type,string v)
    {
        // Returns early only when both are null; a null type alone matches no branch and shows
        // nothing.
        if (type == null && v == null)
        {
            return; 
        }
        if(type=="1")
        {
            m_objGoods.spriteName="icon_coin_2";
            m_objGoods.MakePixelPerfect();
            m_objGoods.gameObject.SetActive(true);
        }
        else if (type=="2")
        {
            m_objGoods.spriteName="icon_dimond_2";
            m_objGoods.MakePixelPerfect();
            m_objGoods.gameObject.SetActive(true);
        }
        else if(type=="3")
        {
            m_objGoods.spriteName="icon_piece_1";
            m_objGoods.MakePixelPerfect();
            m_objGoods.gameObject.SetActive(true);
        }
        else if (type=="4")
        {
            GameObject tmp = Instantiate(m_objSmallCardAwardPrefab) as GameObject;
            tmp.transform.parent = gameObject.transform;
            tmp.transform.localScale = Vector3.one;
            // The child sits at unit scale, centred, with z -1.
            tmp.transform.localPosition = new Vector3(0,0,-1);
            tmp.GetComponent<SmallCardAward>().Init(v);
        }
        else if (type == "5")
        {
            GameObject tmp = Instantiate(m_objSmallCardAwardPrefab) as GameObject;
            tmp.transform.parent = gameObject.transform;
            tmp.transform.localScale = Vector3.one;
            tmp.transform.localPosition = new Vector3(0, 0, -1);
            tmp.GetComponent<SmallCardAward>().InitRunes(v);
        }
        else if (type == "7")
        {
            GameObject tmp = Instantiate(m_objSmallCardAwardPrefab) as GameObject;
            tmp.transform.parent = gameObject.transform;
            tmp.transform.localScale = Vector3.one;
            tmp.transform.localPosition = new Vector3(0, 0, -1);
            tmp.GetComponent<SmallCardAward>().Init(v);
            tmp.GetComponent<SmallCardAward>().SetChip();
        }
    }

    public void ShowFlag()
    {
        m_objFlag.SetActive(true);
    }
    public void SetAnimation()
    {
        m_objFlag.SetActive(true);
        // Requires a TweenScale component on the flag object.
        m_objFlag.GetComponent<TweenScale>().enabled = true;
    }
}
