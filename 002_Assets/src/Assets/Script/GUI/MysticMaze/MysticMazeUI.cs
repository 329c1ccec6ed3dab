/*
 * Drives a maze selection screen. On load it asks the server for maze state and builds one item
 * for the player's own maze plus one per sub-maze slot, and it shows a countdown while the own
 * maze is open. Server replies fill shared fields (purchases left, cash text, layer, seconds added
 * per purchase), which the buy-time dialog and mazeItem through GetLayer read later. A refresh
 * updates the items already built instead of loading new ones. Update runs the countdown on real
 * time; at zero it closes every sub-maze item and locks the own-maze item.
 */
using UnityEngine;
using System;
using LitJson;

public class MysticMazeUI : MonoBehaviour 
{
	public GameObject m_objT;
	public StringIDLabel m_labelT;
	/// <summary>
	/// Slot i holds the item for maze id i + 2.
	/// </summary>
	public GameObject[] m_Mazes = new GameObject[7];
	public GameObject m_MyMaze;

	public UITexture m_bk;

	public GameObject m_pobjHelpUI;
	private GameObject m_pobjHelp;

	/// <summary>
	/// Index 0 is the own-maze item and index i + 1 is the item under m_Mazes[i], so the array is
	/// one longer than m_Mazes.
	/// </summary>
	private GameObject[] m_objs = new GameObject[8];

	/// <summary>
	/// Stays 1 until a server reply sets it from "layer"; mazeItem passes it to MazeShow.
	/// </summary>
	private int m_n32Layer = 1;
	/// <summary>
	/// Set from "restTime"; OnClickAdd refuses a purchase when it is zero or below.
	/// </summary>
	private int m_n32M;
	private string m_strCash;

	/// <summary>
	/// Countdown state: real time when SetT ran, the seconds left at that moment, and the seconds
	/// left now.
	/// </summary>
	private float m_fSTime;
	private int m_n32Time;
	private int m_n32Total;
	private int m_n32Buy;
	private bool m_bEnter;
	/// <summary>
	/// Seconds added by one purchase, from "addTime".
	/// </summary>
	private int m_n32lastAddTime;

	private Effect m_pobjEffect;

	//--
	public int GetLayer()
	{
		return m_n32Layer;
	}

	//--
	private void OnLoad(UISystem.LoadOperation op) 
	{
		// Marks the load as pending; OnAckGetMysticMaze ends it with OnLoadOK on both success and
		// failure.
		op.bInLoading = true;

		HttpClient.Instance.Request("maze.php?do=ShowMysticMaze", null, OnAckGetMysticMaze);

		// Guide steps below the target are reported to the server and set locally, so they are not
		// repeated. The reply is ignored.
		if (UserData.Instance.Info.GetFreshStep("7") < 7)
		{
			WWWForm form = new WWWForm();
			form.AddField("FreshStep", 7 + "_" + 7);
			HttpClient.Instance.Request("user.php?do=EditFresh", form, delegate(Response res){});
			
			Singleton<GuideSystem>.Instance.RemoveGuide("7");
			UserData.Instance.Info.SetFreshStep("7", 7);
		}

		if (UserData.Instance.Info.GetFreshStep("8") < 3)
		{
			WWWForm form = new WWWForm();
			form.AddField("FreshStep", 8 + "_" + 3);
			HttpClient.Instance.Request("user.php?do=EditFresh", form, delegate (Response res) { });

			Singleton<GuideSystem>.Instance.RemoveGuide("8");
			UserData.Instance.Info.SetFreshStep("8", 3);
		}
	}


	private void OnHide()
	{
		if (m_pobjEffect != null)
		{
			// The reference is cleared as well, so a later OnHide does not destroy the effect
			// again.
			GameObject.Destroy(m_pobjEffect.gameObject);
			m_pobjEffect = null;
		}
	}

	private void Open()
	{
		// Dims the background to half grey while the own maze is open.
		m_bk.color = new Color(0.5f, 0.5f, 0.5f);

		Effect.Create("EFF_ShenMiYiJi/EFF_ShenMiYiJi", delegate (Effect effect)
		{
			effect.transform.parent = m_MyMaze.transform;
			m_pobjEffect = effect;

			effect.SetV3Callback(delegate ()
			{
				effect.transform.localPosition = new Vector3(-20f, 0f, -5f);
				effect.transform.localScale = Vector3.one;
			});

			// The effect clears its own reference when it finishes, so OnHide only destroys an
			// effect that is still running.
			effect.SetCallback(delegate ()
			{
				m_pobjEffect = null;
			});
			
		});
	}

	//--
	private void OnCloseHelp()
	{
		GameObject.Destroy(m_pobjHelp);
		m_pobjHelp = null;
	}

	private void OnBtnHelp()
	{
		// The help panel is placed in front at z -100, and its button sends its message to this
		// object.
		m_pobjHelp = Instantiate(m_pobjHelpUI) as GameObject;
		m_pobjHelp.transform.parent = gameObject.transform;
		m_pobjHelp.transform.localScale = Vector3.one;
		m_pobjHelp.transform.localPosition = new Vector3(0, 0, -100);
		m_pobjHelp.GetComponentInChildren<UIButtonMessage>().target = this.gameObject;
	}

	//--
	private void CCalled()
	{
		GameObject.Destroy(m_bk.gameObject.GetComponent<TweenColor>());
	}

	//--
	private void OnAckGetMysticMaze(Response res)
	{
		// On failure the loading state ends and the screen steps back.
		if (!res.Success || res.NetError)
		{
			UISystem.Instance.OnLoadOK(this.gameObject);
			UISystem.Instance.Backward(this.gameObject);
			return;
		}

		ResourceSystem.Load("GUI/MysticMaze/myMazeItem", delegate (UnityEngine.Object prefab) 
		{
			m_objs[0] = Instantiate(prefab) as GameObject;
			m_objs[0].transform.parent = m_MyMaze.transform;
			m_objs[0].transform.localScale = Vector3.one;
			m_objs[0].transform.localPosition = new Vector3(0, 0, -5);
		});

		bool isOpen = true;

		// Each slot reads subMazeInfo under its maze id as a string: slot 0 reads "2". A value of
		// 0 marks that sub-maze closed and clears isOpen.
		for(int i=0; i < m_Mazes.Length; ++i)
		{
			ResourceSystem.Load("GUI/MysticMaze/mazeItem", delegate (UnityEngine.Object prefab) 
			{
				m_objs[i + 1] = Instantiate(prefab) as GameObject;
				m_objs[i + 1].transform.parent = m_Mazes[i].transform;
				m_objs[i + 1].transform.localScale = Vector3.one;
				m_objs[i + 1].transform.localPosition = new Vector3(0, 0, -5);
				m_objs[i + 1].GetComponent<mazeItem>().Init(int.Parse(res.Data["subMazeInfo"][(i + 2).ToString()].ToString()), i + 2, gameObject);
				if (int.Parse(res.Data["subMazeInfo"][(i + 2).ToString()].ToString()) == 0)
				{
					isOpen = false;
				}
			});
		}

		// If any sub-maze is 0, the own maze is locked. Otherwise it opens with the effect and a
		// countdown from "expire".
		if (isOpen == false)
		{
			m_objT.SetActive(false);
			m_objs[0].GetComponent<mazeItem>().Init(false, gameObject);
		}
		else
		{
			Open();
			
			m_objT.SetActive(true);
			SetT(int.Parse(res.Data["expire"].ToString()));
			
			if (m_objs[0] != null)
			{
				m_objs[0].GetComponent<mazeItem>().Init(true, gameObject);
			}
		}

		m_n32M = int.Parse(res.Data["restTime"].ToString());
		m_strCash = res.Data["cash"].ToString();
		m_n32Layer = int.Parse(res.Data["layer"].ToString());
		m_n32lastAddTime = int.Parse(res.Data["addTime"].ToString());

		UISystem.Instance.OnLoadOK(gameObject);
	}

	//--
	private void SetT(int t)
	{
		// Zero or a negative number hides the countdown and leaves the timing fields as they are.
		if (t <= 0)
		{
			m_objT.SetActive(false);
			return;
		}

		m_objT.SetActive(true);

		m_n32Time = t;
		m_n32Total = t;
		// Update measures elapsed time from this real-time mark, not from frame times.
		m_fSTime = Time.realtimeSinceStartup;
		m_labelT.text = ShowTime(t);
	}

	//--
	private string ShowTime(int t)
	{
		string s = null;
		string shour = (t / 3600).ToString();
		string smin = (t % 3600 / 60).ToString();
		string ssec = (t % 3600 % 60).ToString();
		if (shour.Length >= 2)
		{
			s = shour + ":";
		}
		else if (shour !="0" && shour.Length == 1)
		{
			s = "0" + shour + ":";
		}

		if (smin.Length == 2)
		{
			s = s + smin + ":";
		}
		else
		{
			s = s + "0" + smin + ":";
		}

		if (ssec.Length == 2)
		{
			s = s + ssec;
		}
		else
		{
			s = s + "0" + ssec;
		}
		return s;
	}

	//--
	private void Update()
	{
		// The countdown only ticks while its display object is active.
		if (!m_objT.activeSelf)
		{
			return;
		}

		// Remaining time is the total minus elapsed real seconds, truncated: a total of 100 after
		// 30.7 seconds gives 69.
		m_n32Time = (int)(m_n32Total - (Time.realtimeSinceStartup - m_fSTime));

		if (m_n32Time > 0)
		{
			m_objT.SetActive(true);
			m_labelT.text = ShowTime(m_n32Time);
		}
		else
		{
			m_n32Total = 0;
			m_n32Time = 0;
			m_objT.SetActive(false);

			for (int i=0; i<m_Mazes.Length; ++i)
			{
				if (m_objs[i + 1] != null && m_objs[i + 1].GetComponent<mazeItem>() != null)
				{
					m_objs[i + 1].GetComponent<mazeItem>().Init(0, i+2, gameObject);
				}
			}
			m_objT.SetActive(false);

			if (m_objs[0] != null && m_objs[0].GetComponent<mazeItem>() != null)
			{
				m_objs[0].GetComponent<mazeItem>().Init(false, gameObject);
			}
		}
	}


	/// <summary>
	/// Same steps as OnAckGetMysticMaze, but it updates the items that handler already built.
	/// </summary>
	private void OnAckGetMysticMaze2(Response res)
	{
		if (!res.Success || res.NetError)
		{
			UISystem.Instance.OnLoadOK(this.gameObject);
			UISystem.Instance.Backward(this.gameObject);
			return;
		}

		bool isOpen = true;

		for (int i = 0; i < m_Mazes.Length; ++i)
		{
			int n = i + 2;
			m_objs[i + 1].GetComponent<mazeItem>().Init(int.Parse(res.Data["subMazeInfo"][n.ToString()].ToString()), i + 2, gameObject);
			if (int.Parse(res.Data["subMazeInfo"][n.ToString()].ToString()) == 0)
			{
				isOpen = false;
			}
		}

		if (isOpen == false)
		{
			m_objT.SetActive(false);
			m_objs[0].GetComponent<mazeItem>().Init(false, gameObject);
		}
		else
		{
			Open();

			m_objT.SetActive(true);
			SetT(int.Parse(res.Data["expire"].ToString()));

			if (m_objs[0] != null)
			{
				m_objs[0].GetComponent<mazeItem>().Init(true, gameObject);
			}
		}
	
		m_n32M = int.Parse(res.Data["restTime"].ToString());
		m_strCash = res.Data["cash"].ToString();
		m_n32Layer = int.Parse(res.Data["layer"].ToString());
		m_n32lastAddTime = int.Parse(res.Data["addTime"].ToString());
		
		UISystem.Instance.OnLoadOK(this.gameObject);
	}

	//--
	private void OnRefresh()
	{
		HttpClient.Instance.Request("maze.php?do=ShowMysticMaze", null, OnAckGetMysticMaze2);
		UISystem.Instance.ShowLoading(this.gameObject);
	}

	//--
	private void OnClickMysticMaze()
	{
		if (!m_bEnter)
		{
			return;
		}
	}

	//---
	private void OnClickAdd()
	{
		// No purchases left: an alert is shown and nothing is sent.
		if (m_n32M <= 0)
		{
			UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", delegate (GameObject layer) 
			{
				Alpha_MsgBox msgbox = layer.GetComponent<Alpha_MsgBox>();
				msgbox.Init("mystic_nochance", "dialog_sclose");
			});

			return;
		}

		UISystem.Instance.CreateMessageBox("CommonWindows/Agree_Cancel_Buy_MsgBox", delegate (GameObject layer) 
		{
			Agree_Cancel_Buy_MsgBox msgbox = layer.GetComponent<Agree_Cancel_Buy_MsgBox>();
			// The dialog gets the added minutes (addTime 1800 gives "30") and the cash text.
			string[] content = new string[2] { (m_n32lastAddTime / 60).ToString(), m_strCash };
			msgbox.Init("mystic_buytime", content);
			msgbox.SetCallback(delegate (int ret)
			{
				// Only a result of 1 sends the purchase.
				if (ret == 1)
				{
					UISystem.Instance.ShowLoading(gameObject);
					HttpClient.Instance.Request("maze.php?do=BuyTime", null, OnAckAdd);
				}
			});
		});
	}

	//--
	private void OnAckAdd(Response res)
	{
		UISystem.Instance.OnLoadOK(gameObject);

		if (!res.Success || res.NetError)
		{
			return;
		}

		// The countdown restarts from the seconds left now plus the previous addTime: 120 left
		// plus 1800 gives SetT(1920). addTime is then replaced by the reply's value.
		SetT(m_n32Time + m_n32lastAddTime);

		m_n32M = int.Parse(res.Data["restTime"].ToString());
		m_strCash = res.Data["cash"].ToString();
		m_n32lastAddTime = int.Parse(res.Data["addTime"].ToString());

		UserData.Instance.RequestUserInfo();
	}

	//--
	private void OnBackButton()
	{
		UISystem.Instance.Backward(this.gameObject);
	}
}
