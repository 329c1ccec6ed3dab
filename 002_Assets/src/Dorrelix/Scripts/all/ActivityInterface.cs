/*
 * Fetches a list of activity entries from the server, builds one grid item per entry and keeps a
 * server clock label ticking once per second. Enter sends the request and shows a loading
 * indicator, OnGetActivity passes the JSON and server time to Init, and Init either reuses cached
 * textures or requests pictures whose responses arrive in OnAckGetPic. m_objActivity maps picture
 * file names to items so a downloaded texture can find its item. The button handlers call
 * ClearActivity before switching layers or going back, and later picture responses then only cache
 * the texture.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ActivityInterface : MonoBehaviour
{
    public UIGrid		m_objUIGrid;
    public GameObject	m_objActivityPrefab;
    public UILabel		m_labelServerTime;

    public UISprite		m_objbackground_button_activity;
    public GameObject	m_objButtonWelfare;
    public GameObject	m_objButtonBlog;

    public UIButton m_objWelfare;
    public GameObject m_pobjLabel;

    public GameObject[] buttonTag = new GameObject[6];

    public GameObject m_Subtitle;
    private GameObject m_objLabel;
    private string m_strLaction = "/public/images/activity/";

    public Dictionary<string, GameObject> m_objActivity;
    int m_n32Cnt;
    DateTime m_serverT;

    public static ActivityInterface s_activityInterface;
    public void Start()
    {
        s_activityInterface = this;
        m_objButtonWelfare.SetActive(true);
        m_objButtonBlog.SetActive(false);
        MainInterface main = FindObjectOfType(typeof(MainInterface)) as MainInterface;
        // The new-welfare badge is shown when the main interface reports either level welfare or
        // pay welfare as available.
        if (main.m_bGetLevelWelfare || main.m_bGetPayWelfare)
        {
            CreateNewWelfareLabel();
        }
        else
        {
            DestroyNewWelfareLabel();
        }

        // In English the sixth tab is hidden and the other five tab labels get a 40x40 font, with
        // the fifth one (index 4) also moved.
        if (GameClient.Instance.m_strLanguage == "en")
        {
            buttonTag[5].SetActive(false);

            for (int i = 0; i < buttonTag.Length - 1; i++)
            {
                StringIDLabel tag = buttonTag[i].GetComponent<StringIDLabel>();
                tag.FontSize = new Vector2(40, 40);
                if (i == 4)
                {
                    tag.transform.localPosition = new Vector3(-254, -146, -2);
                }
            }
        }
    }

    /// <summary>
    /// Enter this instance.
    /// </summary>
    public void Enter()
    {
        HttpClient.Instance.Request(
                            "activity.php?do=ActivityInfo",
                            null,
                            new HttpClient.OnResponse(OnGetActivity)
                            );

        UISystem.Instance.ShowLoading(gameObject);

    }

    void OnGetActivity(Response ret)
    {
        // The loading indicator is dismissed before the result is checked, so it goes away on
        // success and on failure; on failure Init never runs, so the grid stays empty and the
        // clock does not start.
        UISystem.Instance.OnLoadOK(gameObject);
        if (ret.NetError || !ret.Success)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            return;
        }
        GameClient.Instance.ServerTime = ret.ServerTime;
        Init(ret.Data,ret.ServerTime);
    }

	/// <summary>
	/// Advances the local copy of the server time by one second per call instead of asking the
	/// server again; Init schedules it through InvokeRepeating.
	/// </summary>
	void UpdateTime()	
	{
		m_serverT = m_serverT.AddSeconds(1);
		ShowTime();
	}

	void ShowTime()
	{
		// Month, day, hour, minute and second are zero-padded to two digits, with two spaces
		// between the date and the time.
		m_labelServerTime.text = m_serverT.Year.ToString() + "/"+ m_serverT.Month.ToString("00") + "/"+ m_serverT.Day.ToString("00") + "  "+ m_serverT.Hour.ToString("00") + ":" + m_serverT.Minute.ToString("00") + ":" + m_serverT.Second.ToString("00");
    }

    //活动初始化
    public void Init(LitJson.JsonData res, DateTime t)
    {
        m_objActivity = new Dictionary<string, GameObject>();
        // Starts at the number of entries and is lowered for each entry that needs no download,
        // either because it has no picture or because its picture is already cached.
        m_n32Cnt = res.Count;
        m_objbackground_button_activity.spriteName = "button_3";

        m_serverT = t;
        ShowTime();
        // The first tick comes one second after Init, then one every second.
        InvokeRepeating("UpdateTime", 1f, 1f);

        // With limited activities the clock still runs, but no items are built.
        if (Singleton<OnlineConfig>.Instance.LimitActivities)
            return;

        for (int i = 0; i < res.Count; i++)
        {
            GameObject activity = Instantiate(m_objActivityPrefab) as GameObject;
            ActivityPrefab prefab = activity.GetComponent<ActivityPrefab>();
            // A four-digit name keeps name order equal to server order, for example index 7
            // becomes "0007" and sorts before "0010".
            activity.name = i.ToString("0000");
            activity.transform.parent = m_objUIGrid.transform;
            // A Url value of "1" is treated like a missing Url, so the item gets no link and its
            // button is turned off.
            if (res[i].Contains("Url")&&res[i]["Url"].ToString()!="1")
            {
                //活动链接页面
                prefab.SetUrl(res[i]["Url"].ToString());
                //设置按钮
                prefab.SetButton(true);
            }
            else
            {
                prefab.SetUrl(null);
                prefab.SetButton(false);
            }

            if (res[i].Contains("Pic"))
            {
                // Textures are cached under the bare picture name, while the request adds the
                // folder prefix, so "banner.png" is fetched from
                // "/public/images/activity/banner.png".
                if (UserData.Instance.m_objTextureData.ContainsKey(res[i]["Pic"].ToString()))
                {
                    //贴图已经下载完成
                    m_n32Cnt--;
					prefab.Init(UserData.Instance.m_objTextureData[res[i]["Pic"].ToString()]);
                }
                else
                {
                    HttpClient.Instance.Request(m_strLaction + res[i]["Pic"].ToString(), new HttpClient.OnGet(OnAckGetPic));
                }
                // Only the first item with a given picture name is kept; a later duplicate is
                // destroyed and skipped, and its download, if one was requested, updates the first
                // item.
                if (!m_objActivity.ContainsKey(res[i]["Pic"].ToString()))
                {
                    m_objActivity.Add(res[i]["Pic"].ToString(), activity);
                }
                else
                {
                    Destroy(activity);
                    continue;
                }

            }
            else
            {
                //数据没有贴图
                m_n32Cnt--;
                prefab.Init(null);

            }
            // Position and scale are set after parenting because reparenting keeps the world
            // transform.
            activity.transform.localPosition = new Vector3(0, 0, -1);
            activity.transform.localScale = Vector3.one;
        }
        m_objUIGrid.Reposition();
    }

    void OnAckGetPic(WWW www)
    {
        DebugLog.Log("OnAckGetPic isDone:" + www.isDone + " progress:" + www.progress);

        // An incomplete or failed download is dropped, and its item never receives Init, so it
        // stays without a texture.
        if (!string.IsNullOrEmpty(www.error) || !www.isDone || www.progress < 1)
        {
            //下载失败
            DebugLog.Log(www.error);
            return;
        }

        Texture2D tex = www.texture;
        if (tex != null)
        {
            // The key is the last URL segment after a slash or backslash, so
            // ".../activity/banner.png" gives "banner.png", which matches the Pic value that Init
            // used as the key.
            string[] mm = www.url.Split('/', '\\');
            string mURLitem = mm[mm.Length - 1];
            // The texture is cached even when the screen has already been cleared, so the next
            // Init can use it without downloading it again.
            UserData.Instance.AddTexture(mURLitem, tex);
			if(m_objActivity!=null)
			{
				if (m_objActivity.ContainsKey(mURLitem))
				{
					GameObject obj = m_objActivity[mURLitem] as GameObject;
					ActivityPrefab AP = obj.GetComponent<ActivityPrefab>();
					AP.Init(tex);
				}
			}
			else
			{
				DebugLog.Log("activity interface is destroy");
			}
        }

    }

    private void CreateNewWelfareLabel()
    {
        // At most one badge instance exists, so repeated calls do nothing.
        if (m_objLabel != null)
        {
            return;
        }

        m_objLabel = (GameObject)Instantiate(m_pobjLabel);
        m_objLabel.transform.parent = m_objWelfare.transform;
        m_objLabel.transform.localPosition = new Vector3(-88, 13, -3);
        m_objLabel.transform.localScale = Vector3.one;
    }
    private void DestroyNewWelfareLabel()
    {
        if (m_objLabel != null)
        {
            Destroy(m_objLabel);
        }
    }

    void OnClickSignAward()
    {        
        ClearActivity();
        // This layer is destroyed only once the new layer reports through loadCompeted that it has
        // finished loading.
        UISystem.Instance.CreateLayer("Activity/SignAwardInterface",
                                      new UISystem.OnLayerCreate(
                                          (GameObject layer) =>
        {
            layer.GetComponent<SignAwardInterface>().loadCompeted = new Callback(
                    () =>
                    {
                        UISystem.Instance.DestroyLayer(gameObject);
                    });
        }
        )
        );
    }
    void OnClickActivity()
    {

    }

    void OnClickBuy()
    {
        ClearActivity();
        // Goes back first and then opens the payment screen.
        UISystem.Instance.Backward(gameObject);
        PayCenter.Open();
    }

    void OnClickClose()
    {
        ClearActivity();
        UISystem.Instance.Backward(gameObject);
    }

    void OnClickSoftBlog()
    {
        ClearActivity();
        // Unlike the sign and welfare screens, this layer is destroyed as soon as the blog layer
        // is created, without waiting for it to finish loading.
        UISystem.Instance.CreateLayer("Activity/SoftBlogInterface",
                                      new UISystem.OnLayerCreate(
                                          (GameObject layer) =>
                                          {
                                              UISystem.Instance.DestroyLayer(gameObject);
                                          })
                                      );
    }
    void OnClickWelfare()
    {
        ClearActivity();
        UISystem.Instance.CreateLayer("Activity/WelfareInterface",
                                      new UISystem.OnLayerCreate(
                                          (GameObject layer) =>
                                          {
                                              layer.GetComponent<WelfareInterface>().loadCompeted = new Callback(
                                                  () =>
                                                  {
                                                      UISystem.Instance.DestroyLayer(gameObject);
                                                  }
                                                  );
                                          })
                                     );
    }

    void ClearActivity()
    {
        // An empty map is left in place; only a non-empty map is cleared and set to null, after
        // which OnAckGetPic logs a message instead of updating items.
        if (m_objActivity != null && m_objActivity.Count > 0)
        {
            m_objActivity.Clear();
            m_objActivity = null;
        }
    }
}
