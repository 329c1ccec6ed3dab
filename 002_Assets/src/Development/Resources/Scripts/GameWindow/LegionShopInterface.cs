/*
 * Shows the legion shop: a grid of purchasable cards and two countdowns, one for the player's
 * purchase cooldown and one until the shop stock refreshes. Init requests the shop.
 * OnAckLegionShop rebuilds the grid from the CardIds list, pads it with empty cards to a multiple
 * of four, and fills the honour and shop level labels. It then starts a once-per-second timer.
 * RefreshAllTime counts both timers down and requests the shop again when the refresh timer runs
 * out, which rebuilds everything. ShopCard children report purchases through BuyCardSucess, and
 * the cooldown can be cleared for cash after a confirm box and a ClearBuyTime request.
 */
using UnityEngine;
using LitJson;

public class LegionShopInterface : MonoBehaviour
{

    GameObject m_objTabControl;

    public UILabel m_objHonour;

    public UILabel m_objCountDown;

    public UILabel m_objShopLevel;

    public UILabel m_objRefreshTime;

    public StringIDLabel m_objLabelShopLevel;

    public GameObject m_objGrids;

    public GameObject m_objShopCardPrefab;

    public GameObject m_objEmptyShopCardPrefab;

    /// <summary>
    /// Cards from the last shop reply, kept so the next reply can destroy them before building the
    /// new set.
    /// </summary>
    GameObject[] m_objShopCards;

    GameObject[] m_objEmptyCards;

    /// <summary>
    /// Seconds left on the purchase cooldown; zero or less shows 00:00:00.
    /// </summary>
    int m_n32BuyTime;

    /// <summary>
    /// Seconds until the shop stock refreshes; reaching zero triggers a reload.
    /// </summary>
    int m_n32RefreshTime;

    /// <summary>
    /// Start indexes all five entries when the language is English.
    /// </summary>
    public GameObject[] buttonTag = new GameObject[5];

    void Start ()
    {

        UISprite[] pasButton = gameObject.transform.GetComponentsInChildren<UISprite> ();
        foreach (UISprite each in pasButton) {
            if (each.atlas.name != "ui_text")
                continue;
            each.MakePixelPerfect ();
        }

        // English text needs wider layouts, so labels and buttons move to fixed offsets and three
        // labels are enlarged to 35.
        if (GameClient.Instance.m_strLanguage == "en") {
            buttonTag [0].GetComponent<StringIDLabel> ().FontSize = new Vector2 (35, 35);
            buttonTag [0].transform.localPosition = new Vector3 (-394.9f, -120.2f, -0.5f);
            buttonTag [1].GetComponent<StringIDLabel> ().FontSize = new Vector2 (35, 35);
            buttonTag [1].transform.localPosition = new Vector3 (36.8f, -120.2f, -0.5f);
            buttonTag [2].transform.localPosition = new Vector3 (390.86f, -127.73f, -0.5f);
            buttonTag [3].GetComponent<StringIDLabel> ().FontSize = new Vector2 (35, 35);
            buttonTag [3].transform.localPosition = new Vector3 (-407.2f, 129.3f, -0.5f);
            buttonTag [4].transform.localPosition = new Vector3 (229.8f, 130f, -2);

            m_objHonour.transform.localPosition = new Vector3 (-298.9f, -122.1f, -2);
            m_objCountDown.transform.localPosition = new Vector3 (249.9f, -122.4f, -2);
            m_objShopLevel.transform.localPosition = new Vector3 (-224.5f, 128.5f, -2);
            m_objRefreshTime.transform.localPosition = new Vector3 (244.2f, 128.3f, -2);
        }
    }

    public void Init (GameObject control)
    {
        m_objTabControl = control;
        // The shop level label and its value stay hidden until a reply reports a nonzero level.
        m_objLabelShopLevel.gameObject.SetActive (false);
        m_objShopLevel.gameObject.SetActive (false);

        HttpClient.Instance.Request ("legion.php?do=Shop", null, OnAckLegionShop);
        UISystem.Instance.ShowLoading (m_objTabControl);
    }

    void OnAckLegionShop (Response res)
    {
        // The loading indicator is cleared for both outcomes; a failed load closes the whole shop.
        UISystem.Instance.OnLoadOK (m_objTabControl);
        if (res.NetError || !res.Success) {
            Destroy(this.gameObject);
            return;
        }

        UIGrid uiGrid = m_objGrids.GetComponent<UIGrid> ();
        // Old cards are destroyed and also detached, because Destroy takes effect only at the end
        // of the frame and Reposition would otherwise still lay them out.
        if (m_objShopCards != null) {
            for (int i=0; i<m_objShopCards.Length; i++) {
                Destroy (m_objShopCards [i]);
            }
            m_objGrids.transform.DetachChildren ();
            m_objShopCards = null;
        }

        if (m_objEmptyCards != null) {
            for (int i=0; i<m_objEmptyCards.Length; i++) {
                Destroy (m_objEmptyCards [i]);
            }
            m_objGrids.transform.DetachChildren ();
            m_objEmptyCards = null;
        }

        m_objShopCards = new GameObject[res.Data ["CardIds"].Count];

        for (int i=0; i<m_objShopCards.Length; i++) {
            m_objShopCards [i] = Instantiate (m_objShopCardPrefab) as GameObject;
            // Zero-padded names such as 000007 keep alphabetical order equal to server order.
            m_objShopCards [i].name = i.ToString ("000000");
            m_objShopCards [i].transform.parent = m_objGrids.transform;
            m_objShopCards [i].transform.localPosition = new Vector3 (0f, 0f, -1f);
            m_objShopCards [i].transform.localScale = Vector3.one;

            ShopCard shopCard = m_objShopCards [i].GetComponent<ShopCard> ();

            shopCard.Init (res.Data ["CardIds"] [i].ToString (), m_objTabControl, this.gameObject);
        }

        // Empty cards pad the last row to four, e.g. 10 cards give 10 % 4 = 2, so 2 empty cards; a
        // multiple of four adds none.
        if (res.Data["CardIds"].Count % 4 > 0) {
            m_objEmptyCards = new GameObject[4 - (res.Data["CardIds"].Count % 4)];

            for (int i=0; i<m_objEmptyCards.Length; i++) {
                m_objEmptyCards [i] = Instantiate (m_objEmptyShopCardPrefab) as GameObject;
                m_objEmptyCards [i].name = "empty" + i.ToString ();
                m_objEmptyCards [i].transform.parent = m_objGrids.transform;
                m_objEmptyCards [i].transform.localPosition = new Vector3 (0f, 0f, -1f);
                m_objEmptyCards [i].transform.localScale = Vector3.one;
            }
        }

        // Honour is shown only when the cached legion data has entries under MyInfo.
        if (UserData.Instance.Legions.m_pobjData ["MyInfo"].Count != 0) {
            m_objHonour.text = UserData.Instance.Legions.m_pobjData ["MyInfo"] ["Honor"].ToString ();
        }

        if (UserData.Instance.Legions.m_pobjData ["MyLegion"].Count != 0) {
            LegionTechnologyInterface script;
            script = gameObject.transform.parent.GetComponent<LegionTechnologyInterface> ();

            // A shop level of 0 keeps the level labels hidden.
            if (res.Data ["ShopLevel"].ToString () != "0") {
                m_objLabelShopLevel.gameObject.SetActive (true);
                m_objShopLevel.gameObject.SetActive (true);
                m_objShopLevel.text = res.Data ["ShopLevel"].ToString ();
            }
        }

        m_n32BuyTime = int.Parse (res.Data ["BuyTime"].ToString ());
        m_n32RefreshTime = int.Parse (res.Data ["RefreshTime"].ToString ());

        if (m_n32BuyTime <= 0) {
            // Written directly because ShowTime(0) drops the hour part and would give 00:00.
            m_objCountDown.text = "00:00:00";
        } else {
            m_objCountDown.text = ShowTime (m_n32BuyTime);
        }

        m_objRefreshTime.text = ShowTime (m_n32RefreshTime);

        uiGrid.Reposition ();

        // Ticks once per second, first one second from now.
        InvokeRepeating ("RefreshAllTime", 1, 1);
    }

    void RefreshAllTime ()
    {
        // When the refresh timer has run out, the shop is requested again and the timer stops, so
        // the reply's new InvokeRepeating is the only one running.
        if (m_n32RefreshTime <= 0) {
            HttpClient.Instance.Request ("legion.php?do=Shop", null, OnAckLegionShop);
            UISystem.Instance.ShowLoading (m_objTabControl);

            CancelInvoke ();

            return;
        }

        if (m_n32BuyTime > 0) {
            m_n32BuyTime -= 1;
            m_objCountDown.text = ShowTime (m_n32BuyTime);
        }

        if (m_n32RefreshTime > 0) {
            m_n32RefreshTime -= 1;
            m_objRefreshTime.text = ShowTime (m_n32RefreshTime);
        }
    }

    /// <summary>
    /// Formats seconds as HH:MM:SS but drops the hour part when it is zero: 3725 gives 01:02:05,
    /// 125 gives 02:05, 36000 gives 10:00:00.
    /// </summary>
    string ShowTime (int t)
    {
        // Starts as null; concatenating null with a string yields just that string, so the
        // hour-less case still builds correctly.
        string timeS = null;
        string hour = (t / 3600).ToString ();
        string min = ((t % 3600) / 60).ToString ();
        string sec = (t % 3600 % 60).ToString ();

        if (hour.Length >= 2) {
            timeS = hour + ":";
        } else if (hour != "0" && hour.Length == 1) {
            timeS = "0" + hour + ":";
        }

        if (min.Length == 2) {
            timeS = timeS + min + ":";
        } else {
            timeS = timeS + "0" + min + ":";
        }

        if (sec.Length == 2) {
            timeS = timeS + sec;
        } else {
            timeS = timeS + "0" + sec;
        }

        return timeS;
    }

    /// <summary>
    /// Called by a ShopCard after a purchase with the new cooldown in seconds and the player's new
    /// honour total.
    /// </summary>
    public void BuyCardSucess (int t, int honour)
    {

        m_n32BuyTime = t;
        m_objCountDown.text = ShowTime (m_n32BuyTime);

        if (UserData.Instance.Legions.m_pobjData ["MyInfo"].Count != 0) {
            // The cached honour is overwritten with the reported total, not decremented.
            UserData.Instance.Legions.m_pobjData ["MyInfo"] ["Honor"] = int.Parse (honour.ToString ());
            m_objHonour.text = UserData.Instance.Legions.m_pobjData ["MyInfo"] ["Honor"].ToString ();
        }
    }

    void OnClickCountDown ()
    {
        if (m_n32BuyTime <= 0)
            return;

        // The cost rounds the cooldown up to whole minutes, then up to whole blocks of
        // shop_clear_user_cd_time minutes, times shop_clear_user_cd_cash per block. E.g. 610 s
        // gives 11 minutes; with 5-minute blocks at 2 cash that is 3 blocks, 6 cash.
        int ret = m_n32BuyTime / 60 + (m_n32BuyTime % 60 == 0 ? 0 : 1);
        ret = (ret / Singleton<LegionSetting>.Instance.shop_clear_user_cd_time () + (ret % Singleton<LegionSetting>.Instance.shop_clear_user_cd_time () == 0 ? 0 : 1)) * Singleton<LegionSetting>.Instance.shop_clear_user_cd_cash ();
        // The cost is passed as the text argument for the LegionShopPayTip message.
        string[] s = new string[1];
        s [0] = ret.ToString ();

        UISystem.Instance.CreateMessageBox ("CommonWindows/Agree_Cancel_Buy_MsgBox", delegate(GameObject layer) {
            Agree_Cancel_Buy_MsgBox script = layer.GetComponent<Agree_Cancel_Buy_MsgBox> ();
            script.Init ("LegionShopPayTip", s);
            script.SetCallback (CountDown);
        });
    }

    void CountDown (int ret)
    {
        // Only a result of 1 sends the clear request; 0 and any other value do nothing.
        if (ret == 0)
            return;
        else if (ret == 1) {
            HttpClient.Instance.Request ("legion.php?do=ClearBuyTime", null, OnAckCountDown);
            UISystem.Instance.ShowLoading (m_objTabControl);
        } else {
            return;
        }
    }

    void OnAckCountDown (Response res)
    {
        UISystem.Instance.OnLoadOK (m_objTabControl);
        if (res.NetError || !res.Success) {
            return;
        }
        // Cash is reduced by the reply's Cash value, and the cooldown is zeroed locally.
        UserData.Instance.Info.Cash = UserData.Instance.Info.Cash - int.Parse (res.Data ["Cash"].ToString ());
        m_n32BuyTime = 0;
        m_objCountDown.text = "00:00:00";
    }

    void OnClickBack ()
    {
        Destroy (this.gameObject);
    }
}
