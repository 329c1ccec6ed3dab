/*
 * Shows one thief encounter. SetThief fills in the type, level, HP bar, flee timer and fight
 * cooldown. OnFight opens a battle, and the battle reports back to OnBattleResult. A loss fetches
 * the thief again from the server and redraws the panel through NetRGetThievesInfo. A win marks
 * the thief as caught, queues card and chip rewards in BonusShow and, after the reward popup, goes
 * back to the previous screen. SetThief stores m_n32ID, which every request sends, so SetThief has
 * to run before any fight or fetch.
 */
using LitJson;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ThieveWar : MonoBehaviour
{
	public enum ThieveType
	{
		eMysticThief,
		eEliteThief
	}
	public StringIDLabel m_strIDThieveType;
	public StringIDLabel m_strIDRunaway;
	public UISprite m_usHaemal;
	public UILabel m_labelLevel;
	public UILabel m_labelAttack;
	/// <summary>
	/// Awake reads all four entries when the language is "en", so all four slots must be assigned
	/// in the inspector.
	/// </summary>
	public GameObject[] buttonTag = new GameObject[4];
	public TimeCountdown m_labelRunawayTime;
	public TimeCountdown m_labelCDTime;
	private string m_n32ID;
	public UITexture m_utThiefHead;
	private Thief m_thief;
	private void Awake()
	{
		// These layout tweaks apply to the English UI only; other languages keep the prefab
		// values.
		if (GameClient.Instance.m_strLanguage == "en")
		{
			this.buttonTag[0].GetComponent<StringIDLabel>().FontSize = new Vector2(32f, 32f);
			this.buttonTag[1].transform.localPosition = new Vector3(219.81f, -45f, -4f);
			this.buttonTag[1].transform.localScale = new Vector3(35f, 35f, 1f);
			this.buttonTag[2].GetComponent<UIAnchor>().relativeOffset = new Vector2(0f, 0f);
			this.buttonTag[2].transform.localScale = new Vector3(35f, 40f, 1f);
			this.buttonTag[3].GetComponent<StringIDLabel>().FontSize = new Vector2(35f, 40f);
			this.buttonTag[3].GetComponent<UIAnchor>().relativeOffset = new Vector2(-0.03f, 0.2f);
		}
	}
	public void SetThief(Thief thief, int countdown)
	{
		this.m_thief = thief;
		this.m_n32ID = thief.ID;
		// Type 1 is shown as the mystic thief; any other value falls back to the elite label with
		// a colour prefix.
		if (thief.Type == 1)
		{
			this.m_strIDThieveType.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("mysticThief");
		}
		else
		{
			this.m_strIDThieveType.text = "[8D4BBB]" + Singleton<LanguageSystem>.Instance.IDTable.GetUIString("eliteThief");
		}
		this.m_labelLevel.text = "LEVEL." + thief.TypeID;
		this.m_labelRunawayTime.setTime(thief.FleeTime);
		this.setHp(thief.HP, thief.HPMax);
		this.m_labelCDTime.setTime(countdown);
		// The head texture loads asynchronously from a fixed card id, whatever thief is passed in.
		ResourceSystem.Load(Common.GetCardHeadPath("92", string.Empty), delegate(UnityEngine.Object asset)
		{
			this.m_utThiefHead.mainTexture = (asset as Texture);
		});
	}
	/// <summary>
	/// Marks the current thief as caught: HP 0 hides the bar, the flee timer stops at zero and the
	/// runaway label switches string id. It does nothing once m_thief is null, which the win branch
	/// of OnBattleResult sets.
	/// </summary>
	public void UpdateThief()
	{
		if (this.m_thief == null)
		{
			return;
		}
		this.setHp(0, this.m_thief.HPMax);
		this.m_labelRunawayTime.setTime(0);
		this.m_strIDRunaway.stringID = "catched";
	}
	/// <summary>
	/// Colours the HP text by the fraction left: above 0.2 and below 0.5 is yellow, 0.2 or less is
	/// red, anything else is plain. Example: 30/100 gives 0.3, the yellow text "[ffff00]30[-]/100"
	/// and a 0.3 bar; 20/100 is red; 50/100 is plain.
	/// </summary>
	private void setHp(int curHp, int maxHp)
	{
		if (maxHp > 0 && (float)curHp / (float)maxHp < 0.5f && (float)curHp / (float)maxHp > 0.2f)
		{
			this.m_labelAttack.text = "[ffff00]" + curHp + "[-]/" + maxHp;
		}
		else if (maxHp > 0 && (float)curHp / (float)maxHp <= 0.2f)
		{
			this.m_labelAttack.text = "[ff0000]" + curHp + "[-]/" + maxHp;
		}
		else
		{
			this.m_labelAttack.text = curHp + "/" + maxHp;
		}
		// The fill is capped at 1. Zero or negative HP hides the bar object instead of drawing an
		// empty one.
		float fillAmount = (float)curHp / (float)maxHp;
		if (fillAmount > 1f)
		{
			fillAmount = 1f;
		}
		if (fillAmount <= 0f)
		{
			this.m_usHaemal.gameObject.SetActive(false);
		}
		else
		{
			this.m_usHaemal.fillAmount = fillAmount;
			this.m_usHaemal.gameObject.SetActive(true);
		}
	}
	private void NetSThievesFight()
	{
		// The battle layer is created asynchronously, so the thief id is read when the callback
		// runs.
		UISystem.Instance.CreateLayer("Battle/BattleGround", delegate(GameObject layer)
		{
			BattleGround component = layer.GetComponent<BattleGround>();
			component.StartThiefBattle(this.m_n32ID, new BattleGround.BattleCallback(this.OnBattleResult));
		});
	}
	/// <summary>
	/// Coins are added to the local balance, but the Exp values are replaced with the server's. A
	/// level change triggers a full user info request instead of being applied here.
	/// </summary>
	private void OnBattleResult(bool bWin, JsonData result)
	{
		if (result == null)
		{
			return;
		}
		if (result.Contains("Award") && result["Award"].Contains("Coins"))
		{
			UserData.Instance.Info.Coins += int.Parse(result["Award"]["Coins"].ToString());
		}
		if (result.Contains("User"))
		{
			UserData.Instance.Info.Exp = int.Parse(result["User"]["Exp"].ToString());
			UserData.Instance.Info.PrevExp = int.Parse(result["User"]["PrevExp"].ToString());
			UserData.Instance.Info.NextExp = UserData.Instance.Info.NextExpParse(result["User"]["NextExp"].ToString());
			if (UserData.Instance.Info.Level != int.Parse(result["User"]["Level"].ToString()))
			{
				UserData.Instance.RequestUserInfo();
			}
		}
		// On a loss the thief still exists, so the panel is refreshed from the server behind a
		// loading overlay that NetRGetThievesInfo dismisses.
		if (!bWin)
		{
			UISystem.Instance.ShowLoading(base.gameObject);
			this.NetSGetThievesInfo();
		}
		else
		{
			this.UpdateThief();
			if (result.Contains("AwardCards"))
			{
				bool bHasBonus = false;
				bool haveElite = false;
				string[] paramList = new string[3];
				paramList[0] = string.Empty;
				paramList[1] = string.Empty;
				paramList[2] = string.Empty;
				int i;
				// Each known card id is queued as "Card_<id>". The last card with 4 or more stars
				// supplies the share parameters, so with two such cards the second one wins.
				for (i = 0; i < result["AwardCards"].Count; i++)
				{
					CardInfo cardForID = Singleton<CardDataBase>.Instance.GetCardForID(result["AwardCards"][i].ToString());
					if (cardForID != null)
					{
						if (cardForID.Star >= 4)
						{
							haveElite = true;
							paramList[0] = cardForID.StarLv;
							paramList[1] = cardForID.CardName;
							paramList[2] = UserData.Instance.Info.InviteCode;
						}
						bHasBonus = true;
						string bonus = "Card_" + result["AwardCards"][i].ToString();
						BonusShow.AddBonus(bonus);
					}
				}
				// Chips are read only when the result also has AwardCards. Each known chip id is
				// queued as "CardChip_<id>_<num>".
				if (result.Contains("AwardChips"))
				{
					for (int j = 0; j < result["AwardChips"].Count; j++)
					{
						CardInfo cardForID2 = Singleton<CardDataBase>.Instance.GetCardForID(result["AwardChips"][j]["ChipId"].ToString());
						if (cardForID2 != null)
						{
							bHasBonus = true;
							string bonus2 = "CardChip_" + result["AwardChips"][j]["ChipId"].ToString() + "_" + result["AwardChips"][j]["Num"].ToString();
							BonusShow.AddBonus(bonus2);
						}
					}
				}
				if (bHasBonus)
				{
					// With no elite card, closing the popup refreshes the thief list and leaves
					// this panel. With an elite card, the share box does this from its own
					// callback, and only when none of the listed platforms is present.
					BonusShow.Show(delegate(int res)
					{
						if (haveElite)
						{
							if (!GameClient.Instance.hasPlatform(GameClient.MasterPlatform.UC) && !GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Android91) && !GameClient.Instance.hasPlatform(GameClient.MasterPlatform.BaiduDk) && !GameClient.Instance.hasPlatform(GameClient.MasterPlatform.PP) && !GameClient.Instance.hasPlatform(GameClient.MasterPlatform.IOS_91) && !GameClient.Instance.hasPlatform(GameClient.MasterPlatform.Anzhi))
							{
								UISystem.Instance.CreateMessageBox("CommonWindows/SoftBlogMsgBox", UISystem.Layer.Layer_MessageBox_High, delegate(GameObject layer)
								{
									SoftBlogMsgBox component = layer.GetComponent<SoftBlogMsgBox>();
									component.Init("Push_weibo2", paramList);
									component.SetCallback(delegate(int ret)
									{
										UserData.Instance.RequestThieves();
										UISystem.Instance.Backward(base.gameObject);
									});
								});
							}
						}
						else
						{
							UserData.Instance.RequestThieves();
							UISystem.Instance.Backward(base.gameObject);
						}
					});
				}
			}
			// Cleared after a win so that later UpdateThief calls do nothing.
			this.m_thief = null;
		}
	}
	private void NetSGetThievesInfo()
	{
		WWWForm wWWForm = new WWWForm();
		wWWForm.AddField("UserThievesId", this.m_n32ID);
		HttpClient.Instance.Request("arena.php?do=GetThievesInfo", wWWForm, new HttpClient.OnResponse(this.NetRGetThievesInfo));
	}
	private void NetRGetThievesInfo(Response ret)
	{
		// Always dismisses the loading overlay, then rebuilds the panel from ThievesInfo and
		// Countdown on success.
		UISystem.Instance.OnLoadOK(base.gameObject);
		if (ret.Success)
		{
			Thief thief = new Thief(ret.Data["ThievesInfo"]);
			this.SetThief(thief, int.Parse(ret.Data["Countdown"].ToString()));
		}
	}
	private void NetSAwardThieves()
	{
		UISystem.Instance.ShowLoading(base.gameObject);
		WWWForm wWWForm = new WWWForm();
		wWWForm.AddField("UserThievesId", this.m_n32ID);
		// The response goes through NetRGetThievesInfo, which dismisses the overlay and redraws
		// the panel from the returned data.
		HttpClient.Instance.Request("arena.php?do=AwardThieves", wWWForm, new HttpClient.OnResponse(this.NetRGetThievesInfo));
	}
	private void NetRAwardThieves(Response ret)
	{
		UISystem.Instance.OnLoadOK(base.gameObject);
		if (ret.Success)
		{
			Debug.Log("====: " + ret.Data.ToJson());
		}
	}
	private void OnFight()
	{
		this.NetSThievesFight();
	}
	private void OnAddFriend()
	{
		UISystem.Instance.CreateLayer("Society/friend/FriendListInterface");
	}
	private void OnBuyTime()
	{
		// Sends the cooldown's remaining seconds with the purchase request.
		UserData.Instance.RequestBuyTime(UserData.ECoolTimeType.ThievesTime, this.m_labelCDTime.NowTime);
	}
	private void OnBuyThievesTime(Response ret)
	{
		if (ret.Success)
		{
			this.m_labelCDTime.setTime(0);
		}
	}
	private void OnClickHelp()
	{
		// Loads the help prefab, parents it under this panel and places it at z -500, in front of
		// the panel.
		ResourceSystem.Load("GUI/CommonWindows/HelpInfoUI", delegate(UnityEngine.Object prefab)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(prefab) as GameObject;
			gameObject.GetComponent<HelpInfoUI>().Init(12);
			gameObject.transform.parent = base.gameObject.transform;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = new Vector3(0f, 0f, -500f);
		});
	}
	private void OnReturn()
	{
		// Requests a fresh thief list before leaving, so the previous screen shows current data.
		UserData.Instance.RequestThieves();
		UISystem.Instance.Backward(base.gameObject);
	}
}
/// <summary>
/// A countdown label that works out the remaining seconds from Time.realtimeSinceStartup instead of
/// counting ticks, so Time.timeScale does not affect it. It updates once a second through
/// InvokeRepeating.
/// </summary>
public class TimeCountdown : MonoBehaviour
{
	public StringIDLabel m_labelTimeTxt;
	private float m_fSTime;
	private int m_n32Total;
	public int m_n32Time;
	private string m_strFormat = "HH:mm:ss";
	public int NowTime
	{
		get
		{
			return this.m_n32Time;
		}
	}
	public void setTime(int time)
	{
		// Restarts the countdown. Any running UpdateTime repeat is cancelled first, so two repeats
		// never run at once. The raw value is kept as the total, while the shown value is clamped
		// at zero.
		if (base.IsInvoking("UpdateTime"))
		{
			base.CancelInvoke("UpdateTime");
		}
		this.m_fSTime = Time.realtimeSinceStartup;
		this.m_n32Total = time;
		this.m_n32Time = time;
		if (this.m_n32Time < 0)
		{
			this.m_n32Time = 0;
		}
		if (this.m_labelTimeTxt != null)
		{
			this.m_labelTimeTxt.text = Common.SecondToStrTime(this.m_n32Time, this.m_strFormat);
		}
		base.InvokeRepeating("UpdateTime", 1f, 1f);
	}
	public void setTime(int time, string format)
	{
		this.m_strFormat = format;
		this.setTime(time);
	}
	private void UpdateTime()
	{
		// Example: a total of 90 with 2.7 s elapsed gives 90 - 2 = 88. The repeat is cancelled,
		// after showing 0, on the first tick where the result would go below zero.
		this.m_n32Time = this.m_n32Total - (int)(Time.realtimeSinceStartup - this.m_fSTime);
		if (this.m_n32Time < 0)
		{
			this.m_n32Time = 0;
			if (this.m_labelTimeTxt != null)
			{
				this.m_labelTimeTxt.text = Common.SecondToStrTime(0, this.m_strFormat);
			}
			base.CancelInvoke("UpdateTime");
			return;
		}
		if (this.m_labelTimeTxt != null)
		{
			this.m_labelTimeTxt.text = Common.SecondToStrTime(this.m_n32Time, this.m_strFormat);
		}
	}
}
