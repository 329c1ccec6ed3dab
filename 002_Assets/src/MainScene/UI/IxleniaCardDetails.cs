/*
 * Shows a detail dialog for one card, rune or card fragment, or steps through a run of cards and
 * then fragments one per click. The static Create methods open the shared prefab through UISystem;
 * once the layer exists, they call SetBtnSprite and then one Show method on its component. For a
 * run, the unread tail of an underscore-separated id list is kept in m_strIDs and m_strFrags:
 * OnClick fades the black plane in, OnBlackAlphaFinish1 shows the next entry and fades back out,
 * and the entry that sets m_bLastCard closes the dialog on the next click. Each close path
 * destroys the box and reports a button number to m_onClickCallBack and a ButtonState to the
 * inherited m_pfunCallback.
 */
using UnityEngine;

public class IxleniaCardDetails : MessageBox
{
    public TipCardMsg m_TipCardMsg;
    public TipRuneMsg m_TipRuneMsg;
    /// <summary>
    /// Id passed back as the first argument of m_onClickCallBack. ShowCardID leaves it unset when
    /// the user card or its definition is not found.
    /// </summary>
    public string m_strID;

    /// <summary>
    /// Remaining card ids of a run, still joined by '_'; the shown id has already been cut off the
    /// front.
    /// </summary>
    public string m_strIDs;
    /// <summary>
    /// Remaining fragment ids, joined by '_'. They are shown after the card ids run out.
    /// </summary>
    public string m_strFrags;

    /// <summary>
    /// True once ShowBaseCards has started a run; OnBlackAlphaFinish1 uses it to choose between
    /// advancing and closing.
    /// </summary>
    bool m_bIsShowCards = false;

    public UIButton m_BtnDown;
    public UIButton m_BtnUp;
    public UIButton m_BtnSkip;

    /// <summary>
    /// btnid values sent by this class: 0 up button, 1 down button, 2 close or cancel, 3 skip.
    /// </summary>
    public delegate void OnClickBtn(string id, int btnid);
    public OnClickBtn m_onClickCallBack;

    //turorial
    public GameObject[] buttonTag = new GameObject[1];

    /// <summary>
    /// Fade used between entries of a run; it is switched off by every single-item Show method.
    /// </summary>
    public TweenAlpha m_texBlackPlane;

    private const string m_cstrPrefabSelf = "CommonWindows/IxleniaCardDetails";

    public float m_fDuration = 2.0f;

    /// <summary>
    /// Remembers whether the skip button was requested, so each later ShowBaseCards step of the run
    /// passes it on again.
    /// </summary>
    bool m_bSkip;

    /// <summary>
    /// Static, so it is shared by every open instance. CreateBaseCards sets it to "base" and the
    /// tournament creators set it to "Tournament"; OnBlackAlphaFinish1 reads it to pick the
    /// ShowBaseCards overload for the next entry.
    /// </summary>
    protected static string m_strSource = "base";

    /// <summary>
    /// Level and exp strings saved by the tournament creators so each later step of the run can
    /// parse them again.
    /// </summary>
    private static string m_strlevel;
    private static string m_strexp;

    /// <summary>
    /// Raises the card-detail guide event as soon as the dialog object wakes. For English, the
    /// first tutorial button label gets a 30 by 30 font size.
    /// </summary>
    private void Awake()
    {
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterCardDetailUI);
        if (GameClient.Instance.m_strLanguage == "en")
        {
            buttonTag[0].GetComponent<StringIDLabel>().FontSize = new Vector2(30, 30);
        }
    }

    /// <summary>
    /// Opens the dialog for a card the user owns, found by its user id; ShowCardID does the lookup.
    /// </summary>
    public static void CreateCardID(string userID, string btnUp, string btnDown, OnClickBtn callback)
    {
        UISystem.Instance.CreateMessageBox(m_cstrPrefabSelf, delegate(GameObject layer)
        {
            IxleniaCardDetails tipdlg = layer.GetComponent<IxleniaCardDetails>();
            tipdlg.SetBtnSprite(btnUp, btnDown, callback);

            tipdlg.ShowCardID(userID);
        });
    }

    public static void CreateRuneID(string userID,string btnUp, string btnDown, OnClickBtn callback)
    {
        UISystem.Instance.CreateMessageBox(m_cstrPrefabSelf, delegate(GameObject layer)
        {
            IxleniaCardDetails tipdlg = layer.GetComponent<IxleniaCardDetails>();
            tipdlg.SetBtnSprite(btnUp, btnDown, callback);

            tipdlg.ShowRuneID(userID);
        });
    }

    /// <summary>
    /// Shorthand for level 0 and exp 0 with no act image.
    /// </summary>
    public static void CreateBaseCardID(string id, string btnUp = null, string btnDown = null, OnClickBtn callback = null, bool showExp = false)
    {
        CreateBaseCardID(id, 0, 0, btnUp, btnDown, callback, showExp);
    }

    public static void CreateBaseRuneID(string id, string btnUp = null, string btnDown = null, OnClickBtn callback = null, bool showExp = false)
    {
        CreateBaseRuneID(id, 0, 0, btnUp, btnDown, callback, showExp);
    }

    /// <summary>
    /// Forwards to the overload that takes a RightImage, passing NullImage.
    /// </summary>
    public static void CreateBaseCardID(string id, int level, int exp, string btnUp = null, string btnDown = null, OnClickBtn callback = null,bool showExp = false)
    {
        CreateBaseCardID(id, level, exp, btnUp, btnDown, showExp, RightImage.NullImage, callback);
    }

    /// <summary>
    /// Sets up the buttons before filling the card panel, so the callback is stored even if the
    /// Show step changes nothing else.
    /// </summary>
    public static void CreateBaseCardID(string id, int level, int exp, 
        string btnUp, string btnDown, bool showExp, RightImage showActImage,
        OnClickBtn callback)
    {
        UISystem.Instance.CreateMessageBox(m_cstrPrefabSelf, delegate(GameObject layer)
        {
            IxleniaCardDetails tipdlg = layer.GetComponent<IxleniaCardDetails>();
            tipdlg.SetBtnSprite(btnUp, btnDown, callback);
            tipdlg.ShowBaseCardID(id, level, exp, showExp, showActImage);
        });
    }

    /// <summary>
    /// Same as the next overload, with no act image.
    /// </summary>
    public static void CreateBaseCardID(string id, int level, int exp, string btnUp, string btnDown, bool showExp,
        bool evolution, int washTime, string skillNew, OnClickBtn callback)
    {
        CreateBaseCardID(id, level, exp, btnUp, btnDown, showExp, RightImage.NullImage,
            evolution, washTime, skillNew, callback);
    }

    public static void CreateBaseCardID(string id, int level, int exp, 
        string btnUp, string btnDown, bool showExp, RightImage showActImage,
        bool evolution, int washTime, string skillNew, 
        OnClickBtn callback)
    {
        UISystem.Instance.CreateMessageBox(m_cstrPrefabSelf, delegate(GameObject layer)
        {
            IxleniaCardDetails tipdlg = layer.GetComponent<IxleniaCardDetails>();
            tipdlg.SetBtnSprite(btnUp, btnDown, callback);
            tipdlg.ShowBaseCardID(id, level, exp, showExp, showActImage, evolution, washTime, skillNew);
        });
    }

    /// <summary>
    /// Fragment dialogs never show the up or down buttons, because both sprite names are null.
    /// </summary>
    public static void CreateBaseFragID(string id, OnClickBtn callback = null)
    {
        UISystem.Instance.CreateMessageBox(m_cstrPrefabSelf, delegate(GameObject layer)
        {
            IxleniaCardDetails tipdlg = layer.GetComponent<IxleniaCardDetails>();
            tipdlg.SetBtnSprite(null, null , callback);
            tipdlg.ShowBaseFragID(id);
        });
    }

    public static void CreateBaseRuneID(string id, int level, int exp, string btnUp = null, string btnDown = null, OnClickBtn callback = null,bool showExp = false)
    {
        UISystem.Instance.CreateMessageBox(m_cstrPrefabSelf, delegate(GameObject layer)
        {
            IxleniaCardDetails tipdlg = layer.GetComponent<IxleniaCardDetails>();
            tipdlg.SetBtnSprite(btnUp, btnDown, callback);
            tipdlg.ShowBaseRuneID(id, level, exp, showExp);
        });
    }

    /// <summary>
    /// Card run with no fragments and no skip button.
    /// </summary>
    public static void CreateBaseCards(string ids, OnClickBtn callback)
    {
        CreateBaseCards(ids, null, false, callback);
    }

    public static void CreateBaseCards(string ids, bool showSkip, OnClickBtn callback)
    {
        CreateBaseCards(ids, null, showSkip, callback);
    }

    /// <summary>
    /// Sets the static source to "base" before the box is created, so a later advance uses the
    /// frags overload even if a tournament run set it earlier.
    /// </summary>
    public static void CreateBaseCards(string ids, string frags, bool showSkip, OnClickBtn callback)
    {
        m_strSource = "base";
        UISystem.Instance.CreateMessageBox(m_cstrPrefabSelf, delegate(GameObject layer)
        {
            IxleniaCardDetails tipdlg = layer.GetComponent<IxleniaCardDetails>();
            tipdlg.SetBtnSprite(null, null, callback);

            tipdlg.ShowBaseCards(ids,frags,showSkip);
        });
    }

    /// <summary>
    /// Saves level and exp statically before opening, because OnBlackAlphaFinish1 rereads them for
    /// every later card.
    /// </summary>
    public static void CreateTournamentCards(string ids,string level,string exp, OnClickBtn callback)
    {
        m_strSource = "Tournament";
        m_strlevel = level;
        m_strexp = exp;
        UISystem.Instance.CreateMessageBox(m_cstrPrefabSelf, delegate(GameObject layer)
        {
            IxleniaCardDetails tipdlg = layer.GetComponent<IxleniaCardDetails>();
            tipdlg.SetBtnSprite(null, null, callback);

            tipdlg.ShowBaseCards(ids, level, exp);
        });
    }

    /// <summary>
    /// level and exp must be integer strings, since int.Parse throws on anything else, including an
    /// empty exp.
    /// </summary>
    public static void CreateTournamentCard(string cardid, string btnUp, string btnDown, string level, string exp, OnClickBtn callback, bool showExp)
    {
        m_strSource = "Tournament";
        m_strlevel = level;
        m_strexp = exp;
        UISystem.Instance.CreateMessageBox(m_cstrPrefabSelf, delegate(GameObject layer)
        {
            IxleniaCardDetails tipdlg = layer.GetComponent<IxleniaCardDetails>();
            tipdlg.SetBtnSprite(btnUp, btnDown, callback);
            tipdlg.ShowBaseCardID(cardid, int.Parse(level), int.Parse(exp), showExp, RightImage.NullImage);
        });
    }
    
    /// <summary>
    /// A null or empty sprite name hides that button. Otherwise the name is set on the first
    /// UISprite under it. The callback is replaced even when it is null.
    /// </summary>
    public void SetBtnSprite(string btnUp, string btnDown, OnClickBtn callback)
    {
        if (string.IsNullOrEmpty(btnUp))
        {
            m_BtnUp.gameObject.SetActive(false);
        }
        else
        {
            UISprite btnIconUp = m_BtnUp.GetComponentInChildren<UISprite>();
            btnIconUp.spriteName = btnUp;
        }

        if (string.IsNullOrEmpty(btnDown))
        {
            m_BtnDown.gameObject.SetActive(false);
        }
        else
        {
            UISprite btnIconDown = m_BtnDown.GetComponentInChildren<UISprite>();
            btnIconDown.spriteName = btnDown;
        }

        m_onClickCallBack = callback;
    }

    /// <summary>
    /// Looks the user card up in CardGroup first, then in Cards. The first non-null result wins.
    /// </summary>
    public void ShowCardID(string userID)
    {
        UserCardInfo info = null;
        if (UserData.Instance.CardGroup != null)
        {
            info = UserData.Instance.CardGroup.GetUserCardInfo(userID.ToString());

        }

        if (info == null)
        {
            if (UserData.Instance.Cards != null)
            {
                info = UserData.Instance.Cards.GetUserCardInfo(userID.ToString());
            }
        }

        // Not found in either collection: both panels are hidden and the dialog stays open, empty.
        if (info == null)
        {
            m_TipCardMsg.gameObject.SetActive(false);
            m_TipRuneMsg.gameObject.SetActive(false);
            return;
        }
        CardInfo cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(info.CardId);
        // No card definition in CardDataBase: the card is still shown, but with level 0 and exp 0,
        // and m_strID is not set.
        if (cardInfo == null)
        {
            m_TipCardMsg.setCardID(info.CardId, 0, 0, info.Evolution, info.WashTime, info.SkillNew, RightImage.NullImage);
            m_TipCardMsg.gameObject.SetActive(true);
            m_TipRuneMsg.gameObject.SetActive(false);
            m_texBlackPlane.gameObject.SetActive(false);
            m_BtnSkip.gameObject.SetActive(false);
            return;
        }

        m_strID = userID;
        int level = info.Level;
        int exp = info.Exp;

        m_TipCardMsg.setCardID(info.CardId, level, exp, info.Evolution, info.WashTime, info.SkillNew, RightImage.NullImage);
        m_TipCardMsg.gameObject.SetActive(true);
        m_TipRuneMsg.gameObject.SetActive(false);
        m_texBlackPlane.gameObject.SetActive(false);
        m_BtnSkip.gameObject.SetActive(false);
    }

    /// <summary>
    /// Same two-step lookup as ShowCardID, over CardGroup then Runes, but with no CardDataBase
    /// check.
    /// </summary>
    public void ShowRuneID(string userID)
    {
        UserRuneInfo info = null;
        if (UserData.Instance.CardGroup != null)
        {
            info = UserData.Instance.CardGroup.GetUserRuneInfo(userID);
        }

        if (info == null)
        {
            if (UserData.Instance.Runes != null)
            {
                info = UserData.Instance.Runes.GetUserRuneInfo(userID);
            }
        }

        if (info == null)
        {
            m_TipCardMsg.gameObject.SetActive(false);
            m_TipRuneMsg.gameObject.SetActive(false);
            return;
        }

        m_strID = userID;

        m_TipRuneMsg.setRuneID(info.RuneId, info.Level, info.Exp);
        m_TipCardMsg.gameObject.SetActive(false);
        m_TipRuneMsg.gameObject.SetActive(true);
        m_texBlackPlane.gameObject.SetActive(false);
        m_BtnSkip.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows a card by its card id with the given level and exp. m_bLastCard stays at its default
    /// true, so one click closes the dialog.
    /// </summary>
    public void ShowBaseCardID(string id, int level, int exp, bool showExp, RightImage showActImage)
    {
        m_strID = id;
        m_TipCardMsg.setCardID(m_strID, level, exp, showActImage);
        m_TipCardMsg.showExp(showExp);
        m_TipCardMsg.gameObject.SetActive(true);
        m_TipRuneMsg.gameObject.SetActive(false);
        m_texBlackPlane.gameObject.SetActive(false);
        m_BtnSkip.gameObject.SetActive(false);
        m_BtnSkip.gameObject.SetActive(false);
    }

    public void ShowBaseCardID(string id, int level, int exp, bool showExp, RightImage showActImage,
        bool evolution, int washTime, string skillNew)
    {
        m_strID = id;
        m_TipCardMsg.setCardID(m_strID, level, exp, evolution, washTime, skillNew, showActImage);
        m_TipCardMsg.showExp(showExp);
        m_TipCardMsg.gameObject.SetActive(true);
        m_TipRuneMsg.gameObject.SetActive(false);
        m_texBlackPlane.gameObject.SetActive(false);
        m_BtnSkip.gameObject.SetActive(false);
        m_BtnSkip.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fragments never show exp.
    /// </summary>
    public void ShowBaseFragID(string id)
    {
        m_strID = id;
        m_TipCardMsg.setFragCardID(m_strID);
        m_TipCardMsg.showExp(false);
        m_TipCardMsg.gameObject.SetActive(true);
        m_TipRuneMsg.gameObject.SetActive(false);
        m_texBlackPlane.gameObject.SetActive(false);
        m_BtnSkip.gameObject.SetActive(false);
        m_BtnSkip.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rune variant of ShowBaseCardID. It leaves the card panel hidden.
    /// </summary>
    public void ShowBaseRuneID(string id, int level, int exp,bool showExp)
    {
        m_strID = id;
        
        m_TipRuneMsg.setRuneID(m_strID, level, exp);

        m_TipRuneMsg.showExp(showExp);

        m_TipCardMsg.gameObject.SetActive(false);
        m_TipRuneMsg.gameObject.SetActive(true);
        m_texBlackPlane.gameObject.SetActive(false);
        m_BtnSkip.gameObject.SetActive(false);
    }


    public void ShowBaseCards(string ids)
    {
        ShowBaseCards(ids, null, false);
    }

    public void ShowBaseCards(string ids, bool showSkip)
    {
        ShowBaseCards(ids, null, showSkip);
    }

    /// <summary>
    /// Passed through to TipCardMsg.setCardID; ActCard asks for the extra image on the right.
    /// </summary>
    public enum RightImage
    {
        NullImage = 0,
        ActCard = 1,
    }

    /// <summary>
    /// Splits at the first '_' only when it is past position 0, so a leading '_' counts as a single
    /// id. Example with ids "101_102" and frags "f1_f2": the clicks show 101, then 102 (m_strIDs is
    /// set to ""), then fragment f1, then fragment f2, which sets m_bLastCard; the next click
    /// closes the dialog.
    /// </summary>
    public void ShowBaseCards(string ids, string frags, bool showSkip)
    {
        m_bSkip = showSkip;
        if (showSkip)
        {
            m_BtnSkip.gameObject.SetActive(true);
        }

        // Only the first separator matters; the rest of the string is kept whole for the next
        // step.
        int index = ids.IndexOf('_');

        if (index > 0)
        {
            m_bIsShowCards = true;
            m_bLastCard = false;
            string cid = ids.Substring(0, index);
            m_strIDs = ids.Substring(index + 1);

            m_strFrags = frags;

            m_TipCardMsg.setCardID(cid, 0, 0, RightImage.NullImage);
            m_TipCardMsg.gameObject.SetActive(true);
            m_TipRuneMsg.gameObject.SetActive(false);
        }
        else
        {
            // Single card left. With no fragments it is the last entry. With fragments, m_strIDs
            // becomes "" so that the next call falls through to the fragment branch.
            if (string.IsNullOrEmpty(frags) || ids != "")
            {
                m_bLastCard = string.IsNullOrEmpty(frags);
                m_bIsShowCards = true;
                m_strIDs = m_bLastCard ? ids : "";
                m_strFrags = frags;
                m_TipCardMsg.setCardID(ids, 0, 0, RightImage.NullImage);
                m_TipCardMsg.gameObject.SetActive(true);
                m_TipRuneMsg.gameObject.SetActive(false);
            }
            else
            {
                // Fragment branch, reached only when ids is "" and frags is non-empty. It splits
                // frags the same way as ids.
                int index2 = frags.IndexOf('_');

                if (index2 > 0)
                {
                    m_bIsShowCards = true;
                    m_bLastCard = false;
                    string cid = frags.Substring(0, index2);
                    m_strFrags = frags.Substring(index2 + 1);
                    m_TipCardMsg.setFragCardID(cid);
                    m_TipCardMsg.gameObject.SetActive(true);
                    m_TipRuneMsg.gameObject.SetActive(false);
                }
                else
                {
                    m_bLastCard = true;
                    m_strFrags = frags;
                    m_TipCardMsg.setFragCardID(m_strFrags);
                    m_TipCardMsg.gameObject.SetActive(true);
                    m_TipRuneMsg.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Tournament step: same splitting as the base overload, but without fragments or skip
    /// handling. Every card uses the shared level and exp.
    /// </summary>
    public void ShowBaseCards(string ids,string level,string exp)
    {
        int index = ids.IndexOf('_');

        if (index > 0)
        {
            m_bIsShowCards = true;
            m_bLastCard = false;
            string cid = ids.Substring(0, index);
            m_strIDs = ids.Substring(index + 1);
            // An empty exp is replaced by the card's ExpArray entry at index level. For example,
            // level "3" reads ExpArray[3].
            if (string.IsNullOrEmpty(exp))
            {
                CardInfo info = Singleton<CardDataBase>.Instance.GetCardForID(cid);
                exp = info.ExpArray[int.Parse(level)].ToString();
            }
            m_TipCardMsg.setCardID(cid, int.Parse(level), int.Parse(exp), RightImage.NullImage);
            m_TipCardMsg.gameObject.SetActive(true);
            m_TipRuneMsg.gameObject.SetActive(false);
        }
        else
        {
            m_bLastCard = true;
            m_strIDs = ids;
            if (string.IsNullOrEmpty(exp))
            {
                CardInfo info = Singleton<CardDataBase>.Instance.GetCardForID(m_strIDs);
                exp = info.ExpArray[int.Parse(level)].ToString();
            }
            m_TipCardMsg.setCardID(m_strIDs, int.Parse(level), int.Parse(exp), RightImage.NullImage);
            m_TipCardMsg.gameObject.SetActive(true);
            m_TipRuneMsg.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Defaults to true, so every single-item dialog closes on its first click.
    /// </summary>
    bool m_bLastCard = true;

    /// <summary>
    /// Raises the guide event again on each click. When more entries remain, it fades in instead of
    /// closing, and the next entry is shown only once the fade ends.
    /// </summary>
    void OnClick()
    {
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterCardDetailUI);
        if (m_bLastCard)
        {
            UISystem.Instance.DestroyMessageBox(this.gameObject);
            if (m_onClickCallBack != null)
            {
                m_onClickCallBack(m_strID, 2);
            }
            if (m_pfunCallback != null)
            {
                m_pfunCallback((int)ButtonState.Destroyed);
            }
        }
        else
        {
            // The tween finds its finish handler by this name, so renaming OnBlackAlphaFinish1
            // also means changing this string.
            m_texBlackPlane.gameObject.SetActive(true);
            m_texBlackPlane.callWhenFinished = "OnBlackAlphaFinish1";
            m_texBlackPlane.Play(true);
        }
    }

    /// <summary>
    /// Runs when the fade-in ends. It shows the next entry while the screen is covered, then plays
    /// the fade in reverse to reveal it.
    /// </summary>
    void OnBlackAlphaFinish1()
    {
        if (m_bIsShowCards)
        {
            if(m_strSource == "Tournament")
            {
                ShowBaseCards(m_strIDs, m_strlevel, m_strexp);
            }
            else
            {
                ShowBaseCards(m_strIDs, m_strFrags, m_bSkip);
            }
            // Cleared before the reverse play, so the fade-out does not call this handler again
            // and skip an entry.
            m_texBlackPlane.callWhenFinished = null;
            m_texBlackPlane.Play(false);
        }
        else
        {
            UISystem.Instance.DestroyMessageBox(this.gameObject);
            if (m_onClickCallBack != null)
            {
                m_onClickCallBack(m_strID, 2);
            }

            if (m_pfunCallback != null)
            {
                m_pfunCallback((int)ButtonState.Destroyed);
            }
        }
    }

    /// <summary>
    /// Skip closes the whole run at once. It reports btnid 3, with RightButton to the inherited
    /// callback.
    /// </summary>
    void OnGUIClickSkip()
    {
        UISystem.Instance.DestroyMessageBox(this.gameObject);
        if (m_onClickCallBack != null)
        {
            m_onClickCallBack(m_strID, 3);
        }
        if (m_pfunCallback != null)
        {
            m_pfunCallback((int)ButtonState.RightButton);
        }
    }

    /// <summary>
    /// Up reports btnid 0 and RightButton.
    /// </summary>
    void OnGUIClickBtnUp()
    {
        UISystem.Instance.DestroyMessageBox(this.gameObject);
        if (m_onClickCallBack != null)
        {
            m_onClickCallBack(m_strID, 0);
        }
        if (m_pfunCallback != null)
        {
            m_pfunCallback((int)ButtonState.RightButton);
        }
    }

    /// <summary>
    /// Down reports btnid 1 and LeftButton.
    /// </summary>
    void OnGUIClickBtnDown()
    {
        UISystem.Instance.DestroyMessageBox(this.gameObject);
        if (m_onClickCallBack != null)
        {
            m_onClickCallBack(m_strID, 1);
        }
        if (m_pfunCallback != null)
        {
            m_pfunCallback((int)ButtonState.LeftButton);
        }
    }

    /// <summary>
    /// Reports btnid 2 like a normal close, but sends Cancel to the inherited callback.
    /// </summary>
    public override void Cancel(bool bDestroy)
    {
        UISystem.Instance.DestroyMessageBox(this.gameObject);
        if (m_onClickCallBack != null)
        {
            m_onClickCallBack(m_strID, 2);
        }
        if (m_pfunCallback != null)
        {
            m_pfunCallback((int)ButtonState.Cancel);
        }
        // Cleared so that any later close path on this instance cannot report to the inherited
        // callback a second time.
        m_pfunCallback = null;
    }
}
