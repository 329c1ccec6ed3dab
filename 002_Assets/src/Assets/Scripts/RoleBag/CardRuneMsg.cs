/*
 * Drives a strengthen screen that feeds material cards or runes into one target card or rune, with
 * the mode chosen by a flag set in Init. Selection layers opened from here write chosen IDs into
 * two shared SelectElementData objects: one holds the target at index 0, the other holds the
 * materials. SetStrengthenOpData then redraws the target element, its experience bar, the material
 * list and the coin price from that shared state. The preview and strengthen buttons check the
 * selection and post the target ID and the underscore-joined material IDs to the server. Replies
 * open a result layer, and a successful strengthen also deducts coins, updates the stored level
 * and experience, and clears the materials. Init sets the mode and hooks AddObjCallBack into the
 * DynamisObj, so it is expected to run before the first refresh fills the material list.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class CardRuneMsg : MonoBehaviour
{
	/// <summary>
	/// Parent for the instantiated target element; OnGUIClickDefDetails and rune mode both treat
	/// child 0 as the current target.
	/// </summary>
	public Transform m_Cardparent;

	public GameObject m_objCardElement;

	public GameObject m_objRuneElement;

	public GameObject m_objCardSeeDetails;

	public GameObject m_objMaterialCard;

	public UIGrid m_MaterialCardGrid;

	public GameObject m_objExpLine;

	public UISprite m_uisprExpRed;

	public UILabel m_uilabLevel;

	public UILabel m_labeExpNum;

	public UILabel m_uilabCoin;

	public UILabel m_uilabPrice;

	/// <summary>
	/// Reset to 0 in Init and in calculateRunePrice; the price label itself is filled from the
	/// string returned by the price calculators.
	/// </summary>
	private float m_f32Price;

	/// <summary>
	/// Filled from the GetUserLegion reply; the price calculators read
	/// UserData.Instance.Legion.StrengExpAdd instead.
	/// </summary>
	private int m_n32LegionExpAdd;

	/// <summary>
	/// Card-mode target element instance, kept so the previous one can be destroyed before a new
	/// one is created.
	/// </summary>
	private GameObject m_pobjLeftElement;

	public DynamisObj m_DynamisObj;

	public StringIDLabel m_stringIDLab1;

	/// <summary>
	/// Target selection; only index 0 is read. The same instance is handed to SelectBase, so picks
	/// made there show up here on the next refresh.
	/// </summary>
	private SelectElementData m_SelectData = new SelectElementData();

	/// <summary>
	/// Material selection, also shared with SelectBase; it is joined into the request, priced,
	/// listed, and cleared after a successful strengthen.
	/// </summary>
	private SelectElementData m_MaterialData = new SelectElementData();

	/// <summary>
	/// Button labels whose font sizes Init shrinks for English; each entry needs a StringIDLabel
	/// component.
	/// </summary>
	public GameObject[] buttonTag = new GameObject[5];

	/// <summary>
	/// True for card mode, false for rune mode; nearly every method branches on it.
	/// </summary>
	private bool m_bIsCard = true;

	private void Awake()
	{
		this.m_stringIDLab1.stringID = "viewDetails";
	}

	public void Init(bool isCard)
	{
		this.m_bIsCard = isCard;
		this.m_DynamisObj.m_CreateObjCallback = new DynamisObj.CreateObjCallback(this.AddObjCallBack);
		// Child components receive the mode through OnMsgType: 0 for cards, 1 for runes;
		// DontRequireReceiver keeps children without the handler from raising errors.
		int msgType = (!isCard) ? 1 : 0;
		base.gameObject.BroadcastMessage("OnMsgType", msgType, SendMessageOptions.DontRequireReceiver);
		this.m_objCardSeeDetails.SetActive(false);
		this.m_objExpLine.SetActive(false);
		this.m_uilabCoin.text = UserData.Instance.Info.Coins.ToString();
		this.m_f32Price = 0f;
		this.m_uilabPrice.text = ((int)this.m_f32Price).ToString();
		// For English every button label is set to 32, then buttons 2 and 3 are overridden to 30
		// and 28, so buttonTag needs at least four entries.
		if (GameClient.Instance.m_strLanguage == "en")
		{
			for (int i = 0; i < this.buttonTag.Length; i++)
			{
				StringIDLabel stringIDLabel = this.buttonTag[i].GetComponent<StringIDLabel>();
				stringIDLabel.FontSize = new Vector2(32f, 32f);
			}
			this.buttonTag[2].GetComponent<StringIDLabel>().FontSize = new Vector2(30f, 30f);
			this.buttonTag[3].GetComponent<StringIDLabel>().FontSize = new Vector2(28f, 28f);
		}
	}

	/// <summary>
	/// Asks the server for legion data; the reply handler stores the strengthen experience bonus.
	/// </summary>
	private void NetSGetUserLegion()
	{
		HttpClient.Instance.Request("legion.php?do=GetUserLegion", null, new HttpClient.OnResponse(this.NetRGetUserLegion));
	}

	private void NetRGetUserLegion(Response ret)
	{
		// The card group is requested again whether or not the legion request succeeded.
		UserData.Instance.RequestUserCardGroup();
		if (ret.Success)
		{
			// int.Parse throws if StrengExpAdd is missing from the reply or is not an integer.
			this.m_n32LegionExpAdd = int.Parse(ret.Data["StrengExpAdd"].ToString());
		}
	}

	/// <summary>
	/// Setting bInLoading keeps the load pending; OnGetUserCardGroup later calls OnLoadOK and backs
	/// out of the screen on a network or server failure.
	/// </summary>
	private void OnLoad(UISystem.LoadOperation op)
	{
		op.bInLoading = true;
		UserData.Instance.RequestUserCardGroup();
	}

	/// <summary>
	/// Updates the coin label and rebuilds the whole strengthen view from the current selections
	/// before firing the guide event.
	/// </summary>
	private void OnRefresh(UISystem.LoadOperation op)
	{
		this.m_uilabCoin.text = UserData.Instance.Info.Coins.ToString();
		this.SetStrengthenOpData();
		Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterStrengthCard);
	}

	private void OnGetUserCardGroup(Response ret)
	{
		UISystem.Instance.OnLoadOK(base.gameObject);
		if (ret.NetError || !ret.Success)
		{
			UISystem.Instance.Backward(base.gameObject);
		}
		else
		{
			Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterStrengthCard);
		}
	}

	/// <summary>
	/// Rebuilds the target display and its experience bar, drops the target from the materials if
	/// it is also there, then redraws the material list and the price. A target already at its
	/// level cap is deselected and a message is shown instead.
	/// </summary>
	public void SetStrengthenOpData()
	{
		if (this.m_bIsCard)
		{
			// Card mode removes the tracked element; rune mode instead destroys child 0 of
			// m_Cardparent.
			if (this.m_pobjLeftElement != null)
			{
				UnityEngine.Object.Destroy(this.m_pobjLeftElement);
				this.m_pobjLeftElement = null;
			}
			if (this.m_SelectData.m_strIDs.Count == 0)
			{
				this.m_objCardSeeDetails.SetActive(false);
				this.m_objExpLine.SetActive(false);
			}
			else
			{
				UserCardInfo userCardInfo = null;
				// Owned cards are preferred; CardGroup is consulted only when Cards is null.
				if (UserData.Instance.Cards != null)
				{
					userCardInfo = UserData.Instance.Cards.GetUserCardInfo(this.m_SelectData.m_strIDs[0]);
				}
				else if (UserData.Instance.CardGroup != null)
				{
					userCardInfo = UserData.Instance.CardGroup.GetUserCardInfo(this.m_SelectData.m_strIDs[0]);
				}
				// An unknown target returns early, so the material list and the price are not
				// refreshed.
				if (userCardInfo == null)
				{
					DebugLog.LogError("userCard == null");
					return;
				}
				// Non-evolved cards are capped at m_cn32MaxLevel and evolved ones at
				// m_cn32MaxLevel2. A capped target is cleared, so the code below lists the
				// materials and prices them at "0".
				if (!userCardInfo.Evolution && userCardInfo.Level >= CardInfo.m_cn32MaxLevel)
				{
					this.m_SelectData.m_strIDs.Clear();
					this.m_objExpLine.SetActive(false);
					UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
					{
						Alpha_MsgBox component = layer.GetComponent<Alpha_MsgBox>();
						component.Init("card_strengMax", "dialog_sclose");
					});
				}
				else if (userCardInfo.Evolution && userCardInfo.Level >= CardInfo.m_cn32MaxLevel2)
				{
					this.m_SelectData.m_strIDs.Clear();
					this.m_objExpLine.SetActive(false);
					UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
					{
						Alpha_MsgBox component = layer.GetComponent<Alpha_MsgBox>();
						component.Init("card_strengMax", "dialog_sclose");
					});
				}
				else
				{
					this.m_objCardSeeDetails.SetActive(true);
					GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(this.m_objCardElement);
					this.m_pobjLeftElement = gameObject;
					gameObject.transform.parent = this.m_Cardparent;
					// z of -1 places the element in front of its parent's other content.
					gameObject.transform.localPosition = new Vector3(0f, 0f, -1f);
					gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
					gameObject.name = "CardElement_" + this.m_SelectData.m_strIDs[0];
					UICardElement component = gameObject.GetComponent<UICardElement>();
					component.setCard(userCardInfo.UserCardId, userCardInfo.Level, false);
					this.m_objExpLine.SetActive(true);
					this.m_uilabLevel.text = "Lv." + userCardInfo.Level.ToString();
					CardInfo cardForID = Singleton<CardDataBase>.Instance.GetCardForID(userCardInfo.CardId);
					if (cardForID == null)
					{
						return;
					}
					// Progress within the current level is (Exp - ExpArray[L]) / (ExpArray[L+1] -
					// ExpArray[L]). For example, with ExpArray[2]=100, ExpArray[3]=250 and Exp=160
					// at level 2, the bar fills to 0.4 and the label reads "60/150". ExpArray must
					// hold an entry for L+1.
					this.m_uisprExpRed.fillAmount = (float)(userCardInfo.Exp - cardForID.ExpArray[userCardInfo.Level]) / (float)(cardForID.ExpArray[userCardInfo.Level + 1] - cardForID.ExpArray[userCardInfo.Level]);
					this.m_labeExpNum.text = (userCardInfo.Exp - cardForID.ExpArray[userCardInfo.Level]).ToString() + "/" + (cardForID.ExpArray[userCardInfo.Level + 1] - cardForID.ExpArray[userCardInfo.Level]).ToString();
					// A card cannot be both the target and a material, so it is removed from the
					// materials once it becomes the target.
					if (this.m_MaterialData.m_strIDs.Contains(this.m_SelectData.m_strIDs[0]))
					{
						this.m_MaterialData.m_strIDs.Remove(this.m_SelectData.m_strIDs[0]);
					}
				}
			}
			// This runs for every target state, including an empty or just-cleared one, so the
			// list and price always match the selections.
			this.DynamisAddCards();
			this.m_uilabPrice.text = this.calculateCradPrice();
		}
		else
		{
			// Rune mode does not track its element, so it destroys whatever sits at child 0.
			if (this.m_Cardparent.childCount > 0)
			{
				UnityEngine.Object.Destroy(this.m_Cardparent.GetChild(0).gameObject);
			}
			if (this.m_SelectData.m_strIDs.Count == 0)
			{
				this.m_objCardSeeDetails.SetActive(false);
				this.m_objExpLine.SetActive(false);
			}
			else
			{
				UserRuneInfo userRuneInfo = null;
				if (UserData.Instance.Runes != null)
				{
					userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(this.m_SelectData.m_strIDs[0]);
				}
				else if (UserData.Instance.CardGroup != null)
				{
					userRuneInfo = UserData.Instance.CardGroup.GetUserRuneInfo(this.m_SelectData.m_strIDs[0]);
				}
				if (userRuneInfo == null)
				{
					DebugLog.LogError("userruneInfo == null");
					return;
				}
				// Runes are capped one below m_cn32MaxLevel; a target at or above that level is
				// rejected.
				if (userRuneInfo.Level >= RuneInfo.m_cn32MaxLevel - 1)
				{
					// Index 0 is nulled before the list is cleared.
					this.m_SelectData.m_strIDs[0] = null;
					this.m_SelectData.m_strIDs.Clear();
					this.m_objExpLine.SetActive(false);
					UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
					{
						Alpha_MsgBox component = layer.GetComponent<Alpha_MsgBox>();
						component.Init("rune_strengMax", "dialog_sclose");
					});
				}
				else
				{
					this.m_objCardSeeDetails.SetActive(true);
					GameObject gameObject2 = (GameObject)UnityEngine.Object.Instantiate(this.m_objRuneElement);
					gameObject2.transform.parent = this.m_Cardparent;
					gameObject2.transform.localPosition = new Vector3(0f, 0f, -1f);
					gameObject2.transform.localScale = new Vector3(1f, 1f, 1f);
					gameObject2.name = "RuneElement_" + this.m_SelectData.m_strIDs[0];
					UIRuneElement component2 = gameObject2.GetComponent<UIRuneElement>();
					component2.setRune(userRuneInfo.UserRuneId, userRuneInfo.Level, false);
					this.m_objExpLine.SetActive(true);
					this.m_uilabLevel.text = "Lv." + userRuneInfo.Level.ToString();
					RuneInfo runeForID = Singleton<RuneDataBase>.Instance.GetRuneForID(userRuneInfo.RuneId);
					// When the next level would reach the cap there is no next step to divide by,
					// so the bar is shown full with "max".
					if (userRuneInfo.Level + 1 >= RuneInfo.m_cn32MaxLevel)
					{
						this.m_uisprExpRed.fillAmount = 1f;
						this.m_labeExpNum.text = "max";
					}
					else
					{
						// Same per-level progress formula as for cards, using the rune's ExpArray.
						this.m_uisprExpRed.fillAmount = (float)(userRuneInfo.Exp - runeForID.ExpArray[userRuneInfo.Level]) / (float)(runeForID.ExpArray[userRuneInfo.Level + 1] - runeForID.ExpArray[userRuneInfo.Level]);
						this.m_labeExpNum.text = (userRuneInfo.Exp - runeForID.ExpArray[userRuneInfo.Level]).ToString() + "/" + (runeForID.ExpArray[userRuneInfo.Level + 1] - runeForID.ExpArray[userRuneInfo.Level]).ToString();
					}
					if (this.m_MaterialData.m_strIDs.Contains(this.m_SelectData.m_strIDs[0]))
					{
						this.m_MaterialData.m_strIDs.Remove(this.m_SelectData.m_strIDs[0]);
					}
				}
			}
			this.DynamisAddCards();
			this.m_uilabPrice.text = this.calculateRunePrice();
		}
	}

	/// <summary>
	/// Called with a material ID to drop; afterwards the price is recomputed and the material list
	/// is rebuilt without it.
	/// </summary>
	private void OnRemoveCard(string id)
	{
		if (this.m_MaterialData.m_strIDs.Contains(id))
		{
			this.m_MaterialData.m_strIDs.Remove(id);
		}
		this.m_uilabPrice.text = this.calculateCradPrice();
		this.DynamisAddCards();
	}

	private void OnRemoveRune(string id)
	{
		if (this.m_MaterialData.m_strIDs.Contains(id))
		{
			this.m_MaterialData.m_strIDs.Remove(id);
		}
		this.m_uilabPrice.text = this.calculateRunePrice();
		this.DynamisAddCards();
	}

	/// <summary>
	/// Fetches the user's cards; the reply is only logged.
	/// </summary>
	private void RequestUserCards()
	{
		HttpClient.Instance.Request("card.php?do=GetUserCards", null, new HttpClient.OnResponse(this.OnAckGetUserCards));
	}

	private void OnAckGetUserCards(Response ret)
	{
		DebugLog.Log("UserCards " + ret.ToJson());
	}

	/// <summary>
	/// Opens the detail view for the element at child 0, using the ID stored on it; does nothing
	/// when no target is shown.
	/// </summary>
	private void OnGUIClickDefDetails()
	{
		if (this.m_Cardparent.childCount > 0)
		{
			if (this.m_bIsCard)
			{
				UICardElement component = this.m_Cardparent.GetChild(0).GetComponent<UICardElement>();
				IxleniaCardDetails.CreateCardID(component.ID, null, null, null);
			}
			else
			{
				UIRuneElement component2 = this.m_Cardparent.GetChild(0).GetComponent<UIRuneElement>();
				IxleniaCardDetails.CreateRuneID(component2.ID, null, null, null);
			}
		}
	}

	/// <summary>
	/// Opens the selection layer bound to m_SelectData. Visibility is filtered by the
	/// OnCanShow_*Select methods, no per-pick check is given, and the completion callback only logs
	/// the count.
	/// </summary>
	private void OnClickSelectCard()
	{
		UISystem.Instance.ShowLoading(base.gameObject);
		UISystem.Instance.CreateLayer("StrengthenRoom/SelectBase", delegate(GameObject layer)
		{
			SelectBase component = layer.GetComponent<SelectBase>();
			if (this.m_bIsCard)
			{
				component.Init(this.m_SelectData, false, true, SelectBase.InterfaceType.eCard, new SelectList.IsCanSure(this.OnCanShow_CardSelect), null, delegate(SelectElementData data)
				{
					DebugLog.Log(data.m_strIDs.Count);
				});
			}
			else
			{
				component.Init(this.m_SelectData, false, true, SelectBase.InterfaceType.eRune, new SelectList.IsCanSure(this.OnCanShow_RuneSelect), null, delegate(SelectElementData data)
				{
					DebugLog.Log(data.m_strIDs.Count);
				});
			}
		});
	}

	/// <summary>
	/// Opens the selection layer bound to m_MaterialData with both a visibility filter and a pick
	/// filter; unlike target selection it shows no loading indicator first.
	/// </summary>
	private void OnClickSelectMaterial()
	{
		UISystem.Instance.CreateLayer("StrengthenRoom/SelectBase", delegate(GameObject layer)
		{
			SelectBase component = layer.GetComponent<SelectBase>();
			if (this.m_bIsCard)
			{
				component.Init(this.m_MaterialData, true, true, SelectBase.InterfaceType.eCardMaterial, new SelectList.IsCanSure(this.OnCanShow_CardMaterial), new SelectList.IsCanSure(this.OnCanSelect_CardMaterial), delegate(SelectElementData data)
				{
					DebugLog.Log(data.m_strIDs.Count);
				});
			}
			else
			{
				component.Init(this.m_MaterialData, true, true, SelectBase.InterfaceType.eRuneMaterial, new SelectList.IsCanSure(this.OnCanShow_RuneMaterial), new SelectList.IsCanSure(this.OnCanSelect_RuneMaterial), delegate(SelectElementData data)
				{
					DebugLog.Log(data.m_strIDs.Count);
				});
			}
		});
	}

	private void OnClickBackButton()
	{
		UISystem.Instance.Backward(base.gameObject);
	}

	/// <summary>
	/// Sends the strengthen action to the card or rune variant according to the mode.
	/// </summary>
	private void OnButtonStrengthen()
	{
		if (this.m_bIsCard)
		{
			this.OnButtonStrengthenCard();
		}
		else
		{
			this.OnButtonStrengthenRune();
		}
	}

	private void OnButtonPreview()
	{
		if (this.m_bIsCard)
		{
			this.OnButtonPreviewCard();
		}
		else
		{
			this.OnButtonPreviewRune();
		}
	}

	/// <summary>
	/// Checks for a target first, then for at least one material, showing a message for the first
	/// check that fails. Otherwise it posts the target as UserCardId1 and the joined materials as
	/// UserCardId2 to the preview endpoint.
	/// </summary>
	private void OnButtonPreviewCard()
	{
		if (this.m_SelectData.m_strIDs.Count == 0)
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
			{
				Alpha_MsgBox component = layer.GetComponent<Alpha_MsgBox>();
				component.Init("noEhanceTarget", "dialog_sclose");
			});
		}
		else if (this.m_MaterialData.m_strIDs.Count <= 0)
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
			{
				Alpha_MsgBox component = layer.GetComponent<Alpha_MsgBox>();
				component.Init("noEhanceMaterial", "dialog_sclose");
			});
		}
		else
		{
			UISystem.Instance.ShowLoading(base.gameObject);
			WWWForm wwwform = new WWWForm();
			wwwform.AddField("UserCardId2", this.getPreyCards());
			wwwform.AddField("UserCardId1", this.m_SelectData.m_strIDs[0]);
			HttpClient.Instance.Request("streng.php?do=CardPreview", wwwform, new HttpClient.OnResponse(this.OnAckPreviewCard));
		}
	}

	/// <summary>
	/// Same checks as the preview. If any material counts as elite (see haveEliteStarCard), the
	/// user must confirm and the dialog calls SendStrengthCard with its answer; otherwise it sends
	/// directly, passing 1.
	/// </summary>
	private void OnButtonStrengthenCard()
	{
		if (this.m_SelectData.m_strIDs.Count == 0)
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
			{
				Alpha_MsgBox component = layer.GetComponent<Alpha_MsgBox>();
				component.Init("noEhanceTarget", "dialog_sclose");
			});
		}
		else if (this.m_MaterialData.m_strIDs.Count <= 0)
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
			{
				Alpha_MsgBox component = layer.GetComponent<Alpha_MsgBox>();
				component.Init("noEhanceMaterial", "dialog_sclose");
			});
		}
		else if (this.haveEliteStarCard())
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", delegate(GameObject layer)
			{
				Agree_Cancel_MsgBox component = layer.GetComponent<Agree_Cancel_MsgBox>();
				component.Init("MaterialHasHignCard");
				component.SetCallback(new MessageBox.MessageBoxCallback(this.SendStrengthCard));
			});
		}
		else
		{
			this.SendStrengthCard(1);
		}
	}

	/// <summary>
	/// Only ret == 1 sends the request; any other dialog answer does nothing.
	/// </summary>
	private void SendStrengthCard(int ret)
	{
		if (ret == 1)
		{
			UISystem.Instance.ShowLoading(base.gameObject);
			WWWForm wwwform = new WWWForm();
			wwwform.AddField("UserCardId2", this.getPreyCards());
			wwwform.AddField("UserCardId1", this.m_SelectData.m_strIDs[0]);
			HttpClient.Instance.Request("streng.php?do=Card", wwwform, new HttpClient.OnResponse(this.OnAckStrengthenCard));
		}
	}

	/// <summary>
	/// Rune counterpart of OnButtonPreviewCard, posting UserRuneId1 and UserRuneId2.
	/// </summary>
	private void OnButtonPreviewRune()
	{
		if (this.m_SelectData.m_strIDs.Count == 0)
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
			{
				Alpha_MsgBox component = layer.GetComponent<Alpha_MsgBox>();
				component.Init("noEhanceTarget", "dialog_sclose");
			});
		}
		else if (this.m_MaterialData.m_strIDs.Count <= 0)
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
			{
				Alpha_MsgBox component = layer.GetComponent<Alpha_MsgBox>();
				component.Init("noEhanceMaterial", "dialog_sclose");
			});
		}
		else
		{
			UISystem.Instance.ShowLoading(base.gameObject);
			WWWForm wwwform = new WWWForm();
			wwwform.AddField("UserRuneId2", this.getPreyRunes());
			wwwform.AddField("UserRuneId1", this.m_SelectData.m_strIDs[0]);
			HttpClient.Instance.Request("streng.php?do=RunePreview", wwwform, new HttpClient.OnResponse(this.OnAckPreviewRune));
		}
	}

	/// <summary>
	/// Rune counterpart of OnButtonStrengthenCard; here only material star rank triggers the
	/// confirmation.
	/// </summary>
	private void OnButtonStrengthenRune()
	{
		if (this.m_SelectData.m_strIDs.Count == 0)
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
			{
				Alpha_MsgBox component = layer.GetComponent<Alpha_MsgBox>();
				component.Init("noEhanceTarget", "dialog_sclose");
			});
		}
		else if (this.m_MaterialData.m_strIDs.Count <= 0)
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate(GameObject layer)
			{
				Alpha_MsgBox component = layer.GetComponent<Alpha_MsgBox>();
				component.Init("noEhanceMaterial", "dialog_sclose");
			});
		}
		else if (this.haveEliteStarRune())
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_MsgBox", delegate(GameObject layer)
			{
				Agree_Cancel_MsgBox component = layer.GetComponent<Agree_Cancel_MsgBox>();
				component.Init("MaterialHasHignRune");
				component.SetCallback(new MessageBox.MessageBoxCallback(this.SendStrengthRune));
			});
		}
		else
		{
			this.SendStrengthRune(1);
		}
	}

	/// <summary>
	/// Only ret == 1 sends the rune strengthen request.
	/// </summary>
	private void SendStrengthRune(int ret)
	{
		if (ret == 1)
		{
			UISystem.Instance.ShowLoading(base.gameObject);
			WWWForm wwwform = new WWWForm();
			wwwform.AddField("UserRuneId2", this.getPreyRunes());
			wwwform.AddField("UserRuneId1", this.m_SelectData.m_strIDs[0]);
			HttpClient.Instance.Request("streng.php?do=Rune", wwwform, new HttpClient.OnResponse(this.OnAckStrengthenRune));
		}
	}

	/// <summary>
	/// Ends the loading state first, so a failed request also leaves it. On success the coins
	/// reported in the reply are subtracted locally, and the result layer gets the target ID, the
	/// new Exp, the card's level and the new CardLevel. The stored card is then updated and the
	/// materials cleared.
	/// </summary>
	private void OnAckStrengthenCard(Response ret)
	{
		UISystem.Instance.OnLoadOK(base.gameObject);
		DebugLog.Log("UserCards " + ret.ToJson());
		if (ret.Success)
		{
			UserData.Instance.Info.Coins -= int.Parse(ret.Data["Coins"].ToString());
			// Looks up Cards directly with no CardGroup fallback and no null check.
			UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(this.m_SelectData.m_strIDs[0]);
			UISystem.Instance.CreateLayer("StrengthenRoom/StrengthenResult", delegate(GameObject layer)
			{
				StrengthenResult component = layer.GetComponent<StrengthenResult>();
				component.InitCard(StrengthenResult.TitleType.StrengthCard, userCardInfo.UserCardId, int.Parse(ret.Data["Exp"].ToString()), userCardInfo.Level, int.Parse(ret.Data["CardLevel"].ToString()));
			});
			UserData.Instance.UpdateCard(userCardInfo.UserCardId, int.Parse(ret.Data["CardLevel"].ToString()), int.Parse(ret.Data["Exp"].ToString()));
			this.m_MaterialData.m_strIDs.Clear();
		}
	}

	/// <summary>
	/// Shows the same result layer in preview mode; coins, card data and materials are left
	/// unchanged.
	/// </summary>
	private void OnAckPreviewCard(Response ret)
	{
		DebugLog.Log("PreviewCard " + ret.ToJson());
		UISystem.Instance.OnLoadOK(base.gameObject);
		if (ret.Success)
		{
			UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(this.m_SelectData.m_strIDs[0]);
			UISystem.Instance.CreateLayer("StrengthenRoom/StrengthenResult", delegate(GameObject layer)
			{
				StrengthenResult component = layer.GetComponent<StrengthenResult>();
				component.InitCard(StrengthenResult.TitleType.StrengthCardPreview, userCardInfo.UserCardId, int.Parse(ret.Data["Exp"].ToString()), userCardInfo.Level, int.Parse(ret.Data["CardLevel"].ToString()));
			});
		}
	}

	/// <summary>
	/// Rune counterpart of OnAckStrengthenCard, reading RuneLevel from the reply.
	/// </summary>
	private void OnAckStrengthenRune(Response ret)
	{
		DebugLog.Log("UserCards " + ret.ToJson());
		UISystem.Instance.OnLoadOK(base.gameObject);
		if (ret.Success)
		{
			UserData.Instance.Info.Coins -= int.Parse(ret.Data["Coins"].ToString());
			UserRuneInfo userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(this.m_SelectData.m_strIDs[0]);
			UISystem.Instance.CreateLayer("StrengthenRoom/StrengthenResult", delegate(GameObject layer)
			{
				StrengthenResult component = layer.GetComponent<StrengthenResult>();
				component.InitRune(StrengthenResult.TitleType.StrengthRune, userRuneInfo.UserRuneId, int.Parse(ret.Data["Exp"].ToString()), userRuneInfo.Level, int.Parse(ret.Data["RuneLevel"].ToString()));
			});
			UserData.Instance.UpdateRune(userRuneInfo.UserRuneId, int.Parse(ret.Data["RuneLevel"].ToString()), int.Parse(ret.Data["Exp"].ToString()));
			this.m_MaterialData.m_strIDs.Clear();
		}
	}

	/// <summary>
	/// Rune preview reply; shows the result layer without changing any stored data.
	/// </summary>
	private void OnAckPreviewRune(Response ret)
	{
		DebugLog.Log("PreviewCard " + ret.ToJson());
		UISystem.Instance.OnLoadOK(base.gameObject);
		if (ret.Success)
		{
			UserRuneInfo userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(this.m_SelectData.m_strIDs[0]);
			UISystem.Instance.CreateLayer("StrengthenRoom/StrengthenResult", delegate(GameObject layer)
			{
				StrengthenResult component = layer.GetComponent<StrengthenResult>();
				component.InitRune(StrengthenResult.TitleType.StrenghtRunePreview, userRuneInfo.UserRuneId, int.Parse(ret.Data["Exp"].ToString()), userRuneInfo.Level, int.Parse(ret.Data["RuneLevel"].ToString()));
			});
		}
	}

	/// <summary>
	/// Returns true as soon as any material card has Star &gt;= 4 or Level &gt;= 5. Each material
	/// must resolve in Cards and in CardDataBase, because neither lookup is null-checked.
	/// </summary>
	private bool haveEliteStarCard()
	{
		for (int i = 0; i < this.m_MaterialData.m_strIDs.Count; i++)
		{
			UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(this.m_MaterialData.m_strIDs[i]);
			CardInfo cardForID = Singleton<CardDataBase>.Instance.GetCardForID(userCardInfo.CardId);
			if (cardForID.Star >= 4)
			{
				return true;
			}
			if (userCardInfo.Level >= 5)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Rune materials are flagged on Star &gt;= 4 only; level is not considered.
	/// </summary>
	private bool haveEliteStarRune()
	{
		for (int i = 0; i < this.m_MaterialData.m_strIDs.Count; i++)
		{
			UserRuneInfo userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(this.m_MaterialData.m_strIDs[i]);
			RuneInfo runeForID = Singleton<RuneDataBase>.Instance.GetRuneForID(userRuneInfo.RuneId);
			if (runeForID.Star >= 4)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Joins material IDs with "_": ["a","b","c"] gives "a_b_c", one ID gives just that ID, and no
	/// materials give an empty string.
	/// </summary>
	private string getPreyCards()
	{
		string text = string.Empty;
		for (int i = 0; i < this.m_MaterialData.m_strIDs.Count; i++)
		{
			if (i != 0)
			{
				text += "_";
			}
			text += this.m_MaterialData.m_strIDs[i];
		}
		return text;
	}

	private string getPreyRunes()
	{
		string text = string.Empty;
		for (int i = 0; i < this.m_MaterialData.m_strIDs.Count; i++)
		{
			if (i != 0)
			{
				text += "_";
			}
			text += this.m_MaterialData.m_strIDs[i];
		}
		return text;
	}

	/// <summary>
	/// Per-card value (BaseExp + Exp) * m_zn32CardBaseChg[Star - 1] * 3, computed in integers
	/// before the float cast; Star is taken to start at 1.
	/// </summary>
	private float calculateCradPrice(string id)
	{
		UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(id);
		CardInfo cardForID = Singleton<CardDataBase>.Instance.GetCardForID(userCardInfo.CardId);
		return (float)((cardForID.BaseExp + userCardInfo.Exp) * CardInfo.m_zn32CardBaseChg[cardForID.Star - 1] * 3);
	}

	/// <summary>
	/// Per-rune value is simply Exp + BaseExp.
	/// </summary>
	private float calculateRunePrice(string id)
	{
		UserRuneInfo userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(id);
		RuneInfo runeForID = Singleton<RuneDataBase>.Instance.GetRuneForID(userRuneInfo.RuneId);
		return (float)(userRuneInfo.Exp + runeForID.BaseExp);
	}

	/// <summary>
	/// Total material experience scaled by the target's star rate, truncated to a multiple of 10.
	/// For example, with a 10% bonus, one material with BaseExp 100 and Exp 50 gives 150 * 1.1 =
	/// 165. Times a star factor of 1.0 that stays 165, and a target rate of 3 gives 495 / 10 = 49,
	/// so the price is 490.
	/// </summary>
	private string calculateCradPrice()
	{
		if (this.m_SelectData.m_strIDs.Count == 0 || this.m_SelectData.m_strIDs[0] == null)
		{
			return "0";
		}
		// The legion bonus is a whole-number percentage: 10 scales experience by 1.1.
		int strengExpAdd = UserData.Instance.Legion.StrengExpAdd;
		int num = 0;
		foreach (string id in this.m_MaterialData.m_strIDs)
		{
			UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(id);
			CardInfo cardForID = Singleton<CardDataBase>.Instance.GetCardForID(userCardInfo.CardId);
			// Each cast truncates, so fractions are lost per material before summing.
			int num2 = (int)((float)(cardForID.BaseExp + userCardInfo.Exp) * (1f + (float)strengExpAdd / 100f));
			num += (int)((float)num2 * CardInfo.m_zn32CardBaseExp[cardForID.Star - 1]);
		}
		UserCardInfo userCardInfo2 = UserData.Instance.Cards.GetUserCardInfo(this.m_SelectData.m_strIDs[0]);
		CardInfo cardForID2 = Singleton<CardDataBase>.Instance.GetCardForID(userCardInfo2.CardId);
		int num3 = num;
		// Integer division then * 10 drops the last digit rather than rounding it.
		int num4 = num3 * CardInfo.m_zn32CardBaseChg[cardForID2.Star - 1] / 10;
		num4 *= 10;
		return num4.ToString();
	}

	/// <summary>
	/// Same scheme for runes without the per-star experience factor; returns "0" only when no
	/// target is selected.
	/// </summary>
	private string calculateRunePrice()
	{
		if (this.m_SelectData.m_strIDs.Count == 0)
		{
			return "0";
		}
		int strengExpAdd = UserData.Instance.Legion.StrengExpAdd;
		// Resets the stored price, although the value returned here is what the label shows.
		this.m_f32Price = 0f;
		int num = 0;
		foreach (string id in this.m_MaterialData.m_strIDs)
		{
			UserRuneInfo userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(id);
			RuneInfo runeForID = Singleton<RuneDataBase>.Instance.GetRuneForID(userRuneInfo.RuneId);
			num += (int)((float)(userRuneInfo.Exp + runeForID.BaseExp) * (1f + (float)strengExpAdd * 0.01f));
		}
		UserRuneInfo userRuneInfo2 = UserData.Instance.Runes.GetUserRuneInfo(this.m_SelectData.m_strIDs[0]);
		RuneInfo runeForID2 = Singleton<RuneDataBase>.Instance.GetRuneForID(userRuneInfo2.RuneId);
		int num2 = num;
		// Example: materials totalling 200 experience and a target rate of 4 give 800 / 10 = 80,
		// so the price is 800.
		int num3 = num2 * RuneInfo.m_zn32RuneBaseChg[runeForID2.Star - 1] / 10;
		num3 *= 10;
		return num3.ToString();
	}

	/// <summary>
	/// Rebuilds the material list from m_MaterialData; DynamisObj then calls AddObjCallBack for
	/// each entry.
	/// </summary>
	private void DynamisAddCards()
	{
		// Starting from "[]" means an empty material list still passes Init an empty array rather
		// than null.
		JsonData jsonData = LitJson.JsonMapper.ToObject("[]");
		string[] array = null;
		if (this.m_bIsCard)
		{
			array = this.m_MaterialData.m_strIDs.ToArray();
		}
		else
		{
			array = this.m_MaterialData.m_strIDs.ToArray();
		}
		if (array.Length > 0)
		{
			for (int i = 0; i < array.Length; i++)
			{
				jsonData.Add(array[i]);
			}
		}
		this.m_DynamisObj.Init(jsonData);
	}

	/// <summary>
	/// Called for each spawned list item with its JSON entry, whose string form is the material ID;
	/// the PreyCardRune is configured as a card or rune by mode.
	/// </summary>
	private void AddObjCallBack(GameObject obj, JsonData data)
	{
		string id = data.ToString();
		if (this.m_bIsCard)
		{
			PreyCardRune component = obj.GetComponent<PreyCardRune>();
			component.SetCard(id);
		}
		else
		{
			PreyCardRune component2 = obj.GetComponent<PreyCardRune>();
			component2.SetRune(id);
		}
	}

	/// <summary>
	/// Hides targets already at their level cap, using the same caps as SetStrengthenOpData.
	/// </summary>
	private bool OnCanShow_CardSelect(string userID, bool bCheckbox)
	{
		UserCardInfo userCardInfo = null;
		// bCheckbox switches the lookup from owned Cards to CardGroup.
		if (bCheckbox)
		{
			userCardInfo = UserData.Instance.CardGroup.GetUserCardInfo(userID);
		}
		else
		{
			userCardInfo = UserData.Instance.Cards.GetUserCardInfo(userID);
		}
		if (userCardInfo == null)
		{
			return false;
		}
		CardInfo cardForID = Singleton<CardDataBase>.Instance.GetCardForID(userCardInfo.CardId);
		if (userCardInfo.Evolution && userCardInfo.Level >= CardInfo.m_cn32MaxLevel2)
		{
			return false;
		}
		if (!userCardInfo.Evolution && userCardInfo.Level >= CardInfo.m_cn32MaxLevel)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// A card is listed as a material only if it is owned and known to CardDataBase, is level 0
	/// when bCheckbox is set, is not the current target, and is absent from CardGroup.
	/// </summary>
	private bool OnCanShow_CardMaterial(string userID, bool bCheckbox)
	{
		UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(userID);
		CardInfo cardForID = (userCardInfo != null) ? Singleton<CardDataBase>.Instance.GetCardForID(userCardInfo.CardId) : null;
		return userCardInfo != null && cardForID != null && (!bCheckbox || userCardInfo.Level <= 0) && (this.m_SelectData.m_strIDs.Count <= 0 || !userID.Equals(this.m_SelectData.m_strIDs[0])) && UserData.Instance.CardGroup.GetUserCardInfo(userID) == null;
	}

	/// <summary>
	/// Lists runes below the m_cn32MaxLevel - 1 cap; bCheckbox switches the lookup to CardGroup.
	/// </summary>
	private bool OnCanShow_RuneSelect(string userID, bool bCheckbox)
	{
		UserRuneInfo userRuneInfo = null;
		if (bCheckbox)
		{
			userRuneInfo = UserData.Instance.CardGroup.GetUserRuneInfo(userID);
		}
		else
		{
			userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(userID);
		}
		if (userRuneInfo == null)
		{
			return false;
		}
		RuneInfo runeForID = Singleton<RuneDataBase>.Instance.GetRuneForID(userRuneInfo.RuneId);
		return userRuneInfo.Level < RuneInfo.m_cn32MaxLevel - 1;
	}

	/// <summary>
	/// Rune counterpart of OnCanShow_CardMaterial with the same four conditions.
	/// </summary>
	private bool OnCanShow_RuneMaterial(string userID, bool bCheckbox)
	{
		UserRuneInfo userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(userID);
		RuneInfo runeForID = (userRuneInfo != null) ? Singleton<RuneDataBase>.Instance.GetRuneForID(userRuneInfo.RuneId) : null;
		return userRuneInfo != null && runeForID != null && (!bCheckbox || userRuneInfo.Level <= 0) && (this.m_SelectData.m_strIDs.Count <= 0 || !userID.Equals(this.m_SelectData.m_strIDs[0])) && UserData.Instance.CardGroup.GetUserRuneInfo(userID) == null;
	}

	/// <summary>
	/// Stricter than the visibility filter: it also refuses cards in CardGroup, cards at level 5 or
	/// above, and cards with Star 4 or more.
	/// </summary>
	private bool OnCanSelect_CardMaterial(string userID, bool bCheckbox)
	{
		if (UserData.Instance.CardGroup.GetUserCardInfo(userID) != null)
		{
			return false;
		}
		UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(userID);
		CardInfo cardForID = (userCardInfo != null) ? Singleton<CardDataBase>.Instance.GetCardForID(userCardInfo.CardId) : null;
		if (userCardInfo == null || cardForID == null)
		{
			return false;
		}
		if (userCardInfo.Level >= 5)
		{
			return false;
		}
		if (cardForID.Star >= 4)
		{
			return false;
		}
		if (bCheckbox && userCardInfo.Level > 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Refuses runes in CardGroup, runes at level 4 or above, runes with Star 4 or more, and
	/// levelled runes when bCheckbox is set.
	/// </summary>
	private bool OnCanSelect_RuneMaterial(string userID, bool bCheckbox)
	{
		if (UserData.Instance.CardGroup.GetUserRuneInfo(userID) != null)
		{
			return false;
		}
		UserRuneInfo userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(userID);
		RuneInfo runeForID = (userRuneInfo != null) ? Singleton<RuneDataBase>.Instance.GetRuneForID(userRuneInfo.RuneId) : null;
		if (userRuneInfo == null || runeForID == null)
		{
			return false;
		}
		if (userRuneInfo.Level >= 4)
		{
			return false;
		}
		if (runeForID.Star >= 4)
		{
			return false;
		}
		if (bCheckbox && userRuneInfo.Level > 0)
		{
			return false;
		}
		return true;
	}
}
