/*
 * Fills one card slot in the legion shop grid and handles buying it. Init looks the card up by ID
 * and fills the name, stats, quality, race, honour price and artwork. The exchange button asks for
 * confirmation and then posts a Buy request, and a successful reply passes the new cooldown and
 * honour to the LegionShopInterface given as LegionShop. Clicking the card opens the card details
 * view.
 */
using System;
using UnityEngine;
using LitJson;

public class ShopCard : MonoBehaviour
{
    public UILabel m_objCardHonour;

    public UILabel m_labName;

    public UILabel m_labelAttack;

    public UILabel m_labelHP;

    public UILabel m_labelLv;

    public UISprite m_usRace;

    public CardQualityManager m_cardQualityManager;

    public UITexture m_uitexCardTex;

    /// <summary>
    /// Card ID string as sent by the server; stored before the lookup, so it is set even for an
    /// unknown card.
    /// </summary>
    string m_n32ID;

    GameObject m_objTabControl;

    GameObject m_objLegionShop;

    public GameObject[] buttonTag = new GameObject[1];

    public void Init(string id, GameObject control, GameObject LegionShop) {
        m_objTabControl = control;
        m_objLegionShop = LegionShop;

        CardInfo cardinfo = Singleton<CardDataBase>.Instance.GetCardForID (id);
        m_n32ID = id;

        // An unknown ID leaves every label and the texture as they are in the prefab.
        if (cardinfo == null) {
            return;
        }

        m_labName.text = cardinfo.CardName;
        m_labName.color = cardinfo.StarColor;
        // Only the first entries of the attack and HP arrays are shown.
        m_labelAttack.text = cardinfo.AttackArray [0].ToString ();
        m_labelHP.text = cardinfo.HpArray [0].ToString ();
        m_cardQualityManager.setCardQuality (cardinfo.Star, CardQualityManager.IconSize.Middle);
        m_objCardHonour.text = cardinfo.Glory.ToString ();
        m_usRace.spriteName = CardDataBase.GetCardRace (cardinfo.Race, false);

        // The texture is assigned inside the load callback, whenever ResourceSystem invokes it.
        ResourceSystem.Load (Common.GetCardImgPath (cardinfo.CardId), delegate(UnityEngine.Object asset) {
            m_uitexCardTex.mainTexture = asset as Texture;
               
        });

        m_objCardHonour.text = cardinfo.Glory.ToString ();

        if (GameClient.Instance.m_strLanguage == "en") {
            buttonTag[0].GetComponent<StringIDLabel>().FontSize = new Vector2(25, 25);
        }
    }

    void OnClickExChange ()
    {
        UISystem.Instance.CreateMessageBox ("CommonWindows/Agree_Cancel_Buy_MsgBox", delegate(GameObject layer) {
            Agree_Cancel_Buy_MsgBox script = layer.GetComponent<Agree_Cancel_Buy_MsgBox> ();
            script.Init ("buyCardLegionShopTip");
            script.SetCallback (OnExchange);
        });
    }

    void OnExchange (int ret)
    {
        if (ret == 0)
            return;
        else if (ret == 1) {
            WWWForm form = new WWWForm ();
            form.AddField ("CardId", m_n32ID);
            HttpClient.Instance.Request ("legion.php?do=Buy", form, OnAckExchange);
            UISystem.Instance.ShowLoading (m_objTabControl);
        } else {
            return;
        }
    }

    void OnAckExchange (Response res)
    {
        UISystem.Instance.OnLoadOK (m_objTabControl);
        // On failure the cooldown and honour shown by the shop stay unchanged.
        if (res.NetError || !res.Success) {
            return;
        }

        LegionShopInterface legionShopInterface = m_objLegionShop.GetComponent<LegionShopInterface> ();
        // BuyTime and Honor from the reply must parse as integers.
        legionShopInterface.BuyCardSucess (int.Parse (res.Data ["BuyTime"].ToString ()), int.Parse (res.Data ["Honor"].ToString ()));
    }


    void OnCallback (string id, int btnid)
    {
    }

    void OnClickCard ()
    {
        IxleniaCardDetails.CreateBaseCardID (m_n32ID, null, null, OnCallback,false);
    }
}
