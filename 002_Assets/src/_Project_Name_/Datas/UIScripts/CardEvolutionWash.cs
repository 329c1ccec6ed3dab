/*
 * Drives a card screen with two modes, evolution and wash, switched by two toggles. Init asks the
 * server for a star limit and then has UserData request the card group. OnRefresh checks the
 * chosen target and material IDs, redraws the left and right card elements, and asks the server
 * for a preview of cost and skill level. The select buttons open a SelectBase layer that writes
 * IDs into two shared SelectElementData lists, filtered by OnCanShow_Select and
 * OnCanShow_Material. The action button sends an evolve or wash request; on success the local coin
 * total drops, a result layer opens and the material is cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class CardEvolutionWash : MonoBehaviour {
    /// <summary>
    /// Parent transforms for the cloned card elements: left holds the target card, right holds the
    /// material.
    /// </summary>
    public Transform m_CardparentLeft;
    public Transform m_CardparentRight;
    /// <summary>
    /// Prefab cloned by both showLeftElement and showRightElement.
    /// </summary>
    public GameObject m_objCardElement;
    public GameObject m_objRuneElement;
    public GameObject m_objCardLeftDetails;
    public GameObject m_objCardRightDetails;
    public GameObject m_objMaterialCard;
    /// <summary>
    /// The clone currently shown on each side, held so the matching clear method can destroy it
    /// before a redraw.
    /// </summary>
    private GameObject m_pobjLeftElement;
    private GameObject m_pobjRightElement;
    public UISprite m_uisprEvolution;
	public StringIDLabel m_uisprSelectCard;
    public StringIDLabel m_coins;
    public StringIDLabel m_skillName;
    public StringIDLabel m_washLevel;
    public StringIDLabel m_washTime;
    public StringIDLabel m_gamecoinLabel;
    /// <summary>
    /// Values cached from the last preview or action response. A non-empty m_strSkillNew lets
    /// OnButtonPreview open the result layer without a new request.
    /// </summary>
    private string m_strSkillNew;
    private string m_strCoins;
    private string m_strSkillLevel;
    /// <summary>
    /// Target card IDs, filled by SelectBase. Only index 0 is ever read as the card being acted on.
    /// </summary>
    private SelectElementData m_SelectData = new SelectElementData();
    /// <summary>
    /// Material card IDs. SendPreview and both action handlers refuse to send unless it holds
    /// exactly one ID.
    /// </summary>
    private SelectElementData m_MaterialData = new SelectElementData();
    /// <summary>
    /// True for evolution, false for wash. It chooses the filters, the preview Type field, the
    /// action endpoint, the help index and which labels get filled.
    /// </summary>
    private bool m_bIsEvolution = true;
    /// <summary>
    /// Star limit parsed from the server's "Color" value. OnCanShow_Select hides target cards above
    /// it in both modes, and OnCanShow_Material applies it only in evolution mode.
    /// </summary>
    private int m_n32MaxStar = 0;

    /// <summary>
    /// Puts the screen back into evolution mode and starts the load chain. The loading state stays
    /// open until OnLoadOK runs in RNetColor on failure or in OnGetUserCardGroup.
    /// </summary>
    public void Init()
    {
        m_bIsEvolution = true;
        int n32JumpFrom = 0;
        // Sends OnMsgType with 0 to this object and all its children; any without a handler are
        // skipped because of DontRequireReceiver.
        gameObject.BroadcastMessage("OnMsgType", n32JumpFrom, SendMessageOptions.DontRequireReceiver);

        HttpClient.Instance.Request("evolution.php?do=getcolor", null, RNetColor);

        m_gamecoinLabel.text = UserData.Instance.Info.Coins.ToString();
    }

    /// <summary>
    /// Handles the star-limit response. On success it stores the limit and starts the card group
    /// request. On failure it ends loading and leaves the screen, so no card list is requested.
    /// </summary>
    void RNetColor(Response ret)
    {
        if (ret.Success)
        {
            // int.Parse throws if "Color" is not a plain integer.
            m_n32MaxStar = int.Parse(ret.Data["Color"].ToString());
            UserData.Instance.RequestUserCardGroup();
        }
        else
        {
            UISystem.Instance.OnLoadOK(gameObject);
            UISystem.Instance.Backward(gameObject);
            return;
        }
    }

	/// <summary>
	/// Marks the load as still in progress so it does not finish before the network chain calls
	/// OnLoadOK.
	/// </summary>
	void OnLoad(UISystem.LoadOperation op)
	{		
		op.bInLoading = true;
        Init();
	}

    /// <summary>
    /// Runs each time the screen is shown again, for example after a SelectBase layer has changed
    /// the ID lists. SetStrengthenOpData may clear both lists, so the preview is asked for only if
    /// both still hold IDs after that check.
    /// </summary>
    void OnRefresh(UISystem.LoadOperation op)
    {
        SetStrengthenOpData();

        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterStrengthCard);

        if (m_SelectData.m_strIDs.Count > 0 && m_MaterialData.m_strIDs.Count > 0)
        {
            // Keeps the load open until the preview callback below calls OnLoadOK.
            op.bInLoading = true;

            SendPreview((Response ret) =>
            {
                UISystem.Instance.OnLoadOK(gameObject);

                Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterStrengthCard);

                if (ret.Success)
                {
                    m_strSkillNew = ret.Data["SkillNew"].ToString();
                    m_strCoins = ret.Data["Coins"].ToString();
                    m_strSkillLevel = ret.Data["SkillLevel"].ToString();
                    
                    // The cost label filled here is what ParseCoinsLabel later reads for the coin
                    // check.
                    m_coins.text = m_strCoins;
                    m_washLevel.text = m_strSkillLevel;
                }
                else
                {
                    
                    // Clearing the cache makes OnButtonPreview ask the server again instead of
                    // showing stale values.
                    m_strSkillNew = null;
                    m_strCoins = null;
                    m_strSkillLevel = null;
                }
            });
        }

        // Reflects local coin changes, such as the deductions made in OnAckEvolutionCard and
        // OnAckWashCard.
        m_gamecoinLabel.text = UserData.Instance.Info.Coins.ToString();
    }

    /// <summary>
    /// Ends the load started by OnLoad. A network error or a failed response leaves the screen.
    /// </summary>
    void OnGetUserCardGroup(Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (ret.NetError || !ret.Success)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }
    }

    /// <summary>
    /// Checks the selection and redraws both sides. The target is looked up in Cards, or in
    /// CardGroup if Cards is null. Evolution mode needs a target at or above max level that is not
    /// yet evolved; wash mode needs an evolved target. Any failed check clears both lists. For
    /// example, with target "A" and material list ["A","B"], "A" is removed from the materials, and
    /// "B" is shown only if its CardId matches the target's or is "6001", "6002" or "6003".
    /// </summary>
    public void SetStrengthenOpData()
    {
        clearLeftElement();
        clearRightElement();
        if (m_SelectData.m_strIDs.Count > 0)
        {
            UserCardInfo userCard = null;
            if (UserData.Instance.Cards != null)
            {
                userCard = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);
            }
            else if (UserData.Instance.CardGroup != null)
            {
                userCard = UserData.Instance.CardGroup.GetUserCardInfo(m_SelectData.m_strIDs[0]);
            }
            if (userCard == null)
            {
                DebugLog.LogError("userCard == null");
                return;
            }
            if (m_bIsEvolution)
            {
                // OnCanShow_Select asks for a level exactly equal to the max, but here only a
                // lower level is rejected.
                if (userCard.Level < CardInfo.m_cn32MaxLevel || userCard.Evolution)
                {
                    m_SelectData.m_strIDs.Clear();
                    m_MaterialData.m_strIDs.Clear();
                    return;
                }
            }
            else
            {
                if (!userCard.Evolution)
                {
                    m_SelectData.m_strIDs.Clear();
                    m_MaterialData.m_strIDs.Clear();
                    return;
                }
            }
            showLeftElement(userCard);
            // A card cannot be its own material, so the target's ID is dropped from the material
            // list.
            if (m_MaterialData.m_strIDs.Contains(m_SelectData.m_strIDs[0]))
            {
                m_MaterialData.m_strIDs.Remove(m_SelectData.m_strIDs[0]);
            }
            // With more than one material, this only logs and shows no right card. The list is
            // kept, and the send methods later refuse it with "rushNoStuff".
            if (m_MaterialData.m_strIDs.Count > 1)
            {
                DebugLog.LogError("have err..card Evolution Wash");
            }
            else if (m_MaterialData.m_strIDs.Count == 1)
            {
                // Same lookup order as for the target: Cards first, then CardGroup.
                UserCardInfo userCard1 = null;
                if (UserData.Instance.Cards != null)
                {
                    userCard1 = UserData.Instance.Cards.GetUserCardInfo(m_MaterialData.m_strIDs[0]);
                }
                else if (UserData.Instance.CardGroup != null)
                {
                    userCard1 = UserData.Instance.CardGroup.GetUserCardInfo(m_MaterialData.m_strIDs[0]);
                }
                if (userCard1 == null)
                {
                    DebugLog.LogError("userCard == null: " + m_MaterialData.m_strIDs[0]);
                    m_MaterialData.m_strIDs.Clear();
                    return;
                }

				{
					if(userCard1.CardId != userCard.CardId && userCard1.CardId != "6001" && userCard1.CardId != "6002" && userCard1.CardId != "6003")
					{
						m_MaterialData.m_strIDs.Clear();
						return;
					}
				}

                showRightElement(userCard1);
            }
            else
            {
                m_MaterialData.m_strIDs.Clear();
            }
        }
        else
        {
            m_SelectData.m_strIDs.Clear();
            m_MaterialData.m_strIDs.Clear();
        }
    }

    /// <summary>
    /// Also clears the cost and level labels and m_strSkillNew. Because the preview cache is tied
    /// to the old target, a new target cannot reuse it.
    /// </summary>
    void clearLeftElement()
    {
        m_objCardLeftDetails.SetActive(false);
        
        if (m_pobjLeftElement != null)
        {
            Destroy(m_pobjLeftElement);
            m_pobjLeftElement = null;
        }
        
        m_coins.text = string.Empty;
        m_washLevel.text = string.Empty;
        m_strSkillNew = null;
    }

    /// <summary>
    /// Clears the right panel together with the skill name and wash count labels. showLeftElement
    /// fills those two labels in wash mode.
    /// </summary>
    void clearRightElement()
    {
        m_objCardRightDetails.SetActive(false);
        
        if (m_pobjRightElement != null)
        {
            Destroy(m_pobjRightElement);
            m_pobjRightElement = null;
        }
        m_skillName.text = string.Empty;
        m_washTime.text = string.Empty;
    }

    /// <summary>
    /// Clones the card prefab under the left parent at local z -1, names it after the user card ID
    /// and sets the card's ID and level. In wash mode it also shows the current skill name and wash
    /// count.
    /// </summary>
    void showLeftElement(UserCardInfo usercardInfo)
    {
        if (usercardInfo == null)
        {
            return;
        }
        m_objCardLeftDetails.SetActive(true);
        GameObject pobjElement = Instantiate(m_objCardElement) as GameObject;
        m_pobjLeftElement = pobjElement;
        pobjElement.transform.parent = m_CardparentLeft;
        pobjElement.transform.localPosition = new Vector3(0, 0, -1);
        pobjElement.transform.localScale = new Vector3(1, 1, 1);
        pobjElement.name = "CardElement_" + usercardInfo.UserCardId;

        UICardElement uicardelement = pobjElement.GetComponent<UICardElement>();
        uicardelement.setCard(usercardInfo.UserCardId, usercardInfo.Level, false);

        if(!m_bIsEvolution)
        {
            // The skill lookup must return non-null before its Name is read. If it fails, the
            // skill label stays as cleared.
            if (!string.IsNullOrEmpty(usercardInfo.SkillNew) && Singleton<SkillDataBase>.Instance.GetSkillData(usercardInfo.SkillNew) != null)
            {
                m_skillName.text = Singleton<SkillDataBase>.Instance.GetSkillData(usercardInfo.SkillNew).Name;
            }
            m_washTime.text = usercardInfo.WashTime.ToString();
        }
    }

    /// <summary>
    /// Same cloning as showLeftElement, under the right parent, with no extra labels.
    /// </summary>
    void showRightElement(UserCardInfo usercardInfo)
    {
        if (usercardInfo == null)
        {
            return;
        }
        m_objCardRightDetails.SetActive(true);
        GameObject pobjElement = Instantiate(m_objCardElement) as GameObject;
        m_pobjRightElement = pobjElement;
        pobjElement.transform.parent = m_CardparentRight;
        pobjElement.transform.localPosition = new Vector3(0, 0, -1);
        pobjElement.transform.localScale = new Vector3(1, 1, 1);
        pobjElement.name = "CardElement_" + usercardInfo.UserCardId;

        UICardElement uicardelement = pobjElement.GetComponent<UICardElement>();
        uicardelement.setCard(usercardInfo.UserCardId, usercardInfo.Level, false);

    }

    /// <summary>
    /// Opens card details by the ID stored on the shown element's UICardElement. Nothing happens
    /// when no card is shown.
    /// </summary>
    void OnGUIClickDefDetailsLeft()
    {
        if (m_pobjLeftElement != null)
        {
            UICardElement uicardelement = m_pobjLeftElement.GetComponent<UICardElement>();
            IxleniaCardDetails.CreateCardID(uicardelement.ID, null, null, null);
        }
    }

    void OnGUIClickDefDetailsRight()
    {
        if (m_pobjRightElement != null)
        {
            UICardElement uicardelement = m_pobjRightElement.GetComponent<UICardElement>();
            IxleniaCardDetails.CreateCardID(uicardelement.ID, null, null, null);
        }
    }

    /// <summary>
    /// Passes m_SelectData itself, so SelectBase writes its choice straight into the list that
    /// SetStrengthenOpData checks on the next refresh.
    /// </summary>
    void OnClickSelectCard()
    {
        UISystem.Instance.ShowLoading(gameObject);

        UISystem.Instance.CreateLayer("StrengthenRoom/SelectBase", (GameObject layer) => {

            SelectBase selectbase = layer.GetComponent<SelectBase>();
            selectbase.Init(m_SelectData, false, true, SelectBase.InterfaceType.eCard, OnCanShow_Select, null, null);
        });
    }

    /// <summary>
    /// A target is needed first, because OnCanShow_Material compares every candidate against
    /// m_SelectData's first ID.
    /// </summary>
    void OnClickSelectMaterial()
    {
        if (m_SelectData.m_strIDs.Count == 0)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
            {
                Alpha_MsgBox messagebox = layer.GetComponent<Alpha_MsgBox>();
                messagebox.Init("evoNoTarget", "dialog_sclose");
            });

            return;
        }

        UISystem.Instance.ShowLoading(gameObject);

        UISystem.Instance.CreateLayer("StrengthenRoom/SelectBase", (GameObject layer) =>
        {

            SelectBase selectbase = layer.GetComponent<SelectBase>();
            selectbase.Init(m_MaterialData, false, false, SelectBase.InterfaceType.eCard, OnCanShow_Material, null, null);
        });
    }

    void OnClickBackButton()
    {
        UISystem.Instance.Backward(gameObject);
    }

    /// <summary>
    /// One button serves both modes; the current toggle picks which request is sent.
    /// </summary>
    void OnButtonEvolution()
    {
        if (m_bIsEvolution)
        {
            OnButtonEvolutionCard();
        }
        else
        {
            OnButtonWashCard();
        }
    }

	/// <summary>
	/// Help page index 20 for evolution and 21 for wash. The popup is parented to this screen at
	/// local z -500.
	/// </summary>
	void OnClickHelp()
	{	
		int helpIndex = 20;
		if (m_bIsEvolution)
		{
			helpIndex = 20;
		}
		else
		{
			helpIndex = 21;
		}

		ResourceSystem.Load("GUI/CommonWindows/HelpInfoUI", (UnityEngine.Object prefab) => {

			GameObject Backimg = Instantiate(prefab) as GameObject;
			Backimg.GetComponent<HelpInfoUI>().Init(helpIndex);
			Backimg.transform.parent = gameObject.transform;
            Backimg.transform.localScale = Vector3.one;
            Backimg.transform.localPosition = new Vector3(0,0,-500);
		});
	}

    /// <summary>
    /// Shows what the action would give. It uses the cached preview when there is one, and asks the
    /// server through SendPreview otherwise. The final true passed to InitEvolutionCard marks
    /// preview use; the action handlers pass false.
    /// </summary>
    void OnButtonPreview()
    {
        if (m_SelectData.m_strIDs.Count == 0)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
            {
                Alpha_MsgBox messagebox = layer.GetComponent<Alpha_MsgBox>();
                messagebox.Init("evoNoTarget", "dialog_sclose");
            });

            return;
        }

        if (!string.IsNullOrEmpty(m_strSkillNew))
        {
            // Looks up the target in Cards only. The result layer gets the current skill and wash
            // count next to the previewed values.
            UserCardInfo userCard = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);

            UISystem.Instance.CreateLayer("StrengthenRoom/StrengthenResult", (GameObject layer) =>
            {

                StrengthenResult result = layer.GetComponent<StrengthenResult>();
                result.InitEvolutionCard(StrengthenResult.TitleType.EvolutionCardPreview, userCard.UserCardId, m_strSkillNew, m_strSkillLevel, userCard.SkillNew, userCard.WashTime, true);
            });
        }
        else
        {
            // SendPreview calls this callback only if it actually sends a request.
            SendPreview((Response ret) =>
            {
                DebugLog.Log("PreviewCard " + ret.ToJson());
                UISystem.Instance.OnLoadOK(gameObject);

                if (ret.Success)
                {
                    UserCardInfo userCard = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);
                    m_strSkillNew = ret.Data["SkillNew"].ToString();
                    m_strCoins = ret.Data["Coins"].ToString();
                    m_strSkillLevel = ret.Data["SkillLevel"].ToString();

                    UISystem.Instance.CreateLayer("StrengthenRoom/StrengthenResult", (GameObject layer) =>
                    {

                        StrengthenResult result = layer.GetComponent<StrengthenResult>();
                        result.InitEvolutionCard(StrengthenResult.TitleType.EvolutionCardPreview, userCard.UserCardId, m_strSkillNew, m_strSkillLevel, userCard.SkillNew, userCard.WashTime, true);
                    });
                }
            });
        }
    }

    /// <summary>
    /// Checks the same conditions as the action handlers and then posts a preview request. When a
    /// check fails, it shows a message box and returns without calling the callback, so callers
    /// receive no response.
    /// </summary>
    void SendPreview(HttpClient.OnResponse callback)
    {
        //判断是否选择进化的卡片
        if (m_SelectData.m_strIDs.Count == 0)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
            {
                Alpha_MsgBox messagebox = layer.GetComponent<Alpha_MsgBox>();
                messagebox.Init("evoNoTarget", "dialog_sclose");
            });

            return;
        }

        if (m_MaterialData.m_strIDs.Count != 1)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
            {
                Alpha_MsgBox messagebox = layer.GetComponent<Alpha_MsgBox>();
                messagebox.Init("rushNoStuff", "dialog_sclose");
            });

            return;
        }

        // The loading shown here is ended by OnLoadOK inside each caller's callback.
        UISystem.Instance.ShowLoading(gameObject);
        WWWForm form = new WWWForm();
        // UserCardId1 is the target and UserCardId2 the material. Type is 1 for evolution and 2
        // for wash.
        form.AddField("UserCardId2", m_MaterialData.m_strIDs[0]);
        form.AddField("UserCardId1", m_SelectData.m_strIDs[0]);
        form.AddField("Type", (m_bIsEvolution ? 1 : 2));
        HttpClient.Instance.Request("evolution.php?do=Preview", form, callback);
    }

    /// <summary>
    /// Sends the evolution request after three checks: a target, exactly one material, and enough
    /// coins.
    /// </summary>
    void OnButtonEvolutionCard()
    {

        //判断是否选择进化的卡片
        if (m_SelectData.m_strIDs.Count == 0)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
            {
                Alpha_MsgBox messagebox = layer.GetComponent<Alpha_MsgBox>();
                messagebox.Init("evoNoTarget", "dialog_sclose");
            });

            return;
        }

        if (m_MaterialData.m_strIDs.Count != 1)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
            {
                Alpha_MsgBox messagebox = layer.GetComponent<Alpha_MsgBox>();
                messagebox.Init("rushNoStuff", "dialog_sclose");
            });

            return;
        }

        // The cost comes from the label, not from m_strCoins. For example, label "500" with 300
        // coins shows "nomorecoin". An empty label parses to 0, so the check passes and the
        // request is sent.
        if (UserData.Instance.Info.Coins < ParseCoinsLabel() && ParseCoinsLabel() > 0)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
            {
                Alpha_MsgBox messagebox = layer.GetComponent<Alpha_MsgBox>();
                messagebox.Init("nomorecoin", "dialog_sclose");
            });

            return;
        }

        UISystem.Instance.ShowLoading(gameObject);

        WWWForm form = new WWWForm();
        form.AddField("UserCardId2", m_MaterialData.m_strIDs[0]);
        form.AddField("UserCardId1", m_SelectData.m_strIDs[0]);
        // Evolution uses the bare endpoint with no "do" parameter; its response goes to
        // OnAckEvolutionCard.
        HttpClient.Instance.Request("evolution.php?", form, OnAckEvolutionCard);

    }

    /// <summary>
    /// Same checks as OnButtonEvolutionCard, but it posts to the wash endpoint and its response
    /// goes to OnAckWashCard.
    /// </summary>
    void OnButtonWashCard()
    {
        if (m_SelectData.m_strIDs.Count == 0)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
            {
                Alpha_MsgBox messagebox = layer.GetComponent<Alpha_MsgBox>();
                messagebox.Init("evoNoTarget", "dialog_sclose");
            });

            return;
        }

        if (m_MaterialData.m_strIDs.Count != 1)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
            {
                Alpha_MsgBox messagebox = layer.GetComponent<Alpha_MsgBox>();
                messagebox.Init("rushNoStuff", "dialog_sclose");
            });

            return;
        }

        if (UserData.Instance.Info.Coins < ParseCoinsLabel() && ParseCoinsLabel() > 0)
        {
            UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
            {
                Alpha_MsgBox messagebox = layer.GetComponent<Alpha_MsgBox>();
                messagebox.Init("nomorecoin", "dialog_sclose");
            });

            return;
        }

        UISystem.Instance.ShowLoading(gameObject);

        WWWForm form = new WWWForm();
        form.AddField("UserCardId2", m_MaterialData.m_strIDs[0]);
        form.AddField("UserCardId1", m_SelectData.m_strIDs[0]);
        HttpClient.Instance.Request("evolution.php?do=Wash", form, OnAckWashCard);
    }

    /// <summary>
    /// Reads the cost shown by the last preview. TryParse leaves 0 when the text is empty or not a
    /// number.
    /// </summary>
    private int ParseCoinsLabel()
    {
        int n32Coins;
        int.TryParse(m_coins.text, out n32Coins);
        return n32Coins;
    }

    /// <summary>
    /// Applies a successful evolution locally. It subtracts the charged coins, caches the new skill
    /// values and opens the result layer. It then updates the card's skill and clears the material,
    /// while the target stays selected.
    /// </summary>
    void OnAckEvolutionCard(Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        DebugLog.Log("UserCards " + ret.ToJson());

        if (ret.Success)
        {
            //扣掉游戏币
            UserData.Instance.Info.Coins -= int.Parse(ret.Data["Coins"].ToString());

            UserCardInfo userCard = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);
            m_strSkillNew = ret.Data["SkillNew"].ToString();
            m_strCoins = ret.Data["Coins"].ToString();
            m_strSkillLevel = ret.Data["SkillLevel"].ToString();
            // The old skill and wash count are copied into locals before UpdateCard runs. The
            // result layer callback may run later and must still show the values from before the
            // change.
            string SkillOld = userCard.SkillNew;
            int WashTime = userCard.WashTime;
            UISystem.Instance.CreateLayer("StrengthenRoom/StrengthenResult", (GameObject layer) =>
            {

                StrengthenResult result = layer.GetComponent<StrengthenResult>();
                result.InitEvolutionCard(StrengthenResult.TitleType.EvolutionCard, userCard.UserCardId, m_strSkillNew, m_strSkillLevel, SkillOld, WashTime, false);
            });

            // Writes the new skill into UserData. The old values are already kept in SkillOld and
            // WashTime above.
            UserData.Instance.UpdateCard(userCard.UserCardId, m_strSkillNew);

            //设置数据
            m_MaterialData.m_strIDs.Clear();
        }
    }

    /// <summary>
    /// Handles the wash response the same way as OnAckEvolutionCard, except the result layer gets
    /// the WashCard title.
    /// </summary>
    void OnAckWashCard(Response ret)
    {
        DebugLog.Log("UserCards " + ret.ToJson());


        UISystem.Instance.OnLoadOK(gameObject);
        if (ret.Success)
        {
            //扣掉游戏币
            UserData.Instance.Info.Coins -= int.Parse(ret.Data["Coins"].ToString());

            UserCardInfo userCard = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);
            m_strSkillNew = ret.Data["SkillNew"].ToString();
            m_strCoins = ret.Data["Coins"].ToString();
            m_strSkillLevel = ret.Data["SkillLevel"].ToString();
            // Copied before UpdateCard so the result layer can show the skill and wash count from
            // before the wash.
            string SkillOld = userCard.SkillNew;
            int WashTime = userCard.WashTime;
            UISystem.Instance.CreateLayer("StrengthenRoom/StrengthenResult", (GameObject layer) =>
            {
                StrengthenResult result = layer.GetComponent<StrengthenResult>();
                result.InitEvolutionCard(StrengthenResult.TitleType.WashCard, userCard.UserCardId, m_strSkillNew, m_strSkillLevel, SkillOld, WashTime, false);
            });

            UserData.Instance.UpdateCard(userCard.UserCardId, m_strSkillNew);


            //设置数据
            m_MaterialData.m_strIDs.Clear();
        }
    }

    /// <summary>
    /// Toggle handler for evolution mode; it does nothing when the toggle is turned off. Turning it
    /// on clears both selections and all labels, because a target valid in one mode may not be
    /// valid in the other. It also swaps the mode sprite and the select-button text ID.
    /// </summary>
    void OnEvolution(bool mChecked)
    {
        if (mChecked)
        {
            m_bIsEvolution = true;
            m_SelectData.m_strIDs.Clear();
            m_MaterialData.m_strIDs.Clear();
            clearLeftElement();
            clearRightElement();
            m_uisprEvolution.spriteName = "round_jinhua";
            m_uisprEvolution.MakePixelPerfect();
            m_uisprSelectCard.stringID = "choiceBtn_evoTargetLabel";
            m_coins.text = string.Empty;
            m_skillName.text = string.Empty;
            m_washLevel.text = string.Empty;
            m_washTime.text = string.Empty;
        }

    }

    /// <summary>
    /// Wash counterpart of OnEvolution. It sets wash mode and switches the sprite and select-button
    /// text ID to their wash versions.
    /// </summary>
    void OnWash(bool mChecked)
    {
        if (mChecked)
        {
            m_bIsEvolution = false;
            m_SelectData.m_strIDs.Clear();
            m_MaterialData.m_strIDs.Clear();
            clearLeftElement();
            clearRightElement();
            m_uisprEvolution.spriteName = "round_xilian";
            m_uisprEvolution.MakePixelPerfect();
            m_uisprSelectCard.stringID = "choiceBtn_rushTargetLabel";
            m_coins.text = string.Empty;
            m_skillName.text = string.Empty;
            m_washLevel.text = string.Empty;
            m_washTime.text = string.Empty;
        }
    }

    /// <summary>
    /// Filter for the target list. bCheckbox chooses whether the card is looked up in CardGroup or
    /// in Cards. It hides cards with no data, race "98", or a star above m_n32MaxStar. Evolution
    /// accepts only unevolved cards at exactly max level; wash accepts evolved cards at max level
    /// or above. For example, with a limit of 4, a 5-star card is hidden in both modes.
    /// </summary>
    bool OnCanShow_Select(string userID, bool bCheckbox)
    {


        UserCardInfo infoUC = null;

        if (bCheckbox)
        {
            infoUC = UserData.Instance.CardGroup.GetUserCardInfo(userID);
        }
        else
        {
            infoUC = UserData.Instance.Cards.GetUserCardInfo(userID);
        }

        if (infoUC == null)
        {
            return false;
        }
        var infoC = Singleton<CardDataBase>.Instance.GetCardForID(infoUC.CardId);
        if (infoUC == null || infoC == null)
        {
            return false;
        }

        if (infoC.Race == "98")
        {
            return false;
        }
        if (m_bIsEvolution)
        {
            if (infoC.Star > m_n32MaxStar)
            {
                return false;
            }
            if (infoUC.Level == CardInfo.m_cn32MaxLevel && !infoUC.Evolution)
            {
                return true;
            }
        }
        else
        {
            if (infoC.Star > m_n32MaxStar)
            {
                return false;
            }
            if (infoUC.Level >= CardInfo.m_cn32MaxLevel && infoUC.Evolution)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Filter for the material list. Candidates always come from Cards, and any card also in
    /// CardGroup is hidden. The target itself is never accepted. A card with ID "6001", "6002" or
    /// "6003" is accepted only when its star equals the target's. Any other card is accepted only
    /// when its CardId equals the target's.
    /// </summary>
    bool OnCanShow_Material(string userID, bool bCheckbox)
    {
        if (m_SelectData.m_strIDs.Count == 0)
        {
            return false;
        }

        UserCardInfo infoUC = UserData.Instance.Cards.GetUserCardInfo(userID);
        if (infoUC == null)
        {
            return false;
        }
        var infoC = Singleton<CardDataBase>.Instance.GetCardForID(infoUC.CardId);
        if (infoUC == null || infoC == null)
        {
            return false;
        }

        var infoBase = UserData.Instance.CardGroup.GetUserCardInfo(userID);
        if (infoBase != null)
        {
            return false;
        }
        // Evolution mode adds three rules: the material must be unevolved, within the star limit,
        // and at exactly max level.
        if (m_bIsEvolution)
        {
            if (infoUC.Evolution)
            {
                return false;
            }

            UserCardInfo infoUCMain = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);

            if (infoUCMain != null)
            {
                var infoCMain = Singleton<CardDataBase>.Instance.GetCardForID(infoUCMain.CardId);
                var infoCold = Singleton<CardDataBase>.Instance.GetCardForID(infoUC.CardId);
                if (infoCold.Star > m_n32MaxStar)
                {
                    return false;
                }
                if (infoCMain != null && infoCold != null)
                {
                    if (infoUC.Level == CardInfo.m_cn32MaxLevel)
                    {
                        // A card with one of these IDs but a different star returns false here. If
                        // it is the target itself, it falls through to the check below, which also
                        // rejects it.
                        if (infoCold.CardId == "6001" || infoCold.CardId == "6002" || infoCold.CardId == "6003")
                        {
                            if (m_SelectData.m_strIDs[0] != userID)
                            {
                                if (infoCMain.Star == infoCold.Star)
                                {
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                        if (m_SelectData.m_strIDs[0] != userID && infoCMain.CardId == infoCold.CardId)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        else
        {
            // Wash mode uses only the ID and star matching rules, with no level, evolution or
            // star-limit checks on the material.
            UserCardInfo infoUCMain = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);

            if (infoUCMain != null)
            {
                var infoCMain = Singleton<CardDataBase>.Instance.GetCardForID(infoUCMain.CardId);
                var infoCold = Singleton<CardDataBase>.Instance.GetCardForID(infoUC.CardId);

                if (infoCMain != null && infoCold != null)
                {
                    if (infoCold.CardId == "6001" || infoCold.CardId == "6002" || infoCold.CardId == "6003")
                    {
                        if (m_SelectData.m_strIDs[0] != userID)
                        {
                            if(infoCMain.Star == infoCold.Star)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }

                    if (infoCMain.CardId == infoCold.CardId && m_SelectData.m_strIDs[0] != userID)
                    {
                        return true;
                    }
                }
            }
        }


        return false;
    }

}
