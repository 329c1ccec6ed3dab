/*
 * Drives the update screen that refreshes the game databases and downloaded resources before play.
 * OnLoad sets up the progress display and calls BeginRefresh, which queues the database refreshes
 * and, once the CDN address arrives, the resource check; their callbacks write m_eDataStatus and
 * m_eResourceStatus. Once s_startUpdate is true, Update mirrors the progress. The first time both
 * statuses are final, it either reports success and moves on or shows a message box that logs out.
 */
using UnityEngine;

public class UpdateUI : MonoBehaviour
{
    public GameObject m_pobjContent;
    public StringIDLabel m_pobjHints;
    public TweenNumber m_pobjRate;

    ResourceSystem.Status m_eDataStatus;
    ResourceSystem.Status m_eResourceStatus;

    int m_n32DataBaseCount = 0;

    bool m_bHasFinished = false;

    public static bool s_startUpdate = false;

    bool DataFinish
    {
        get { return m_eDataStatus == ResourceSystem.Status.UptoDate || m_eDataStatus == ResourceSystem.Status.Failure; }
    }

    bool ResFinish
    {
        get { return m_eResourceStatus == ResourceSystem.Status.UptoDate || m_eResourceStatus == ResourceSystem.Status.Failure; }
    }

    bool DataSuccess
    {
        get { return m_eDataStatus == ResourceSystem.Status.UptoDate; }
    }

    bool ResSuccess
    {
        // A failed resource check still counts as success when GameClient.QuitIfUpdateFailed is
        // false; a data failure never does.
        get { return m_eResourceStatus == ResourceSystem.Status.UptoDate || (m_eResourceStatus == ResourceSystem.Status.Failure && !GameClient.Instance.QuitIfUpdateFailed); }
    }

    bool IsFinish
    {
        get { return DataFinish && ResFinish; }
    }

    bool IsSuccess
    {
        get { return DataSuccess && ResSuccess; }
    }

    void OnLoad(UISystem.LoadOperation op)
    {
        // Cleared here, so Update does nothing until the flag is set to true again.
        s_startUpdate = false;
        if (GameClient.Instance.m_strLanguage == "en")
        {
            this.m_pobjRate.transform.localPosition = new Vector3(100f, -45.3f, 0f);
        }
        m_pobjRate.SetMax(100);
        m_pobjHints.stringID = string.Empty;
        m_pobjHints.text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Server_update");
        // Random.Range with int arguments excludes the upper bound, so this appends one of hint1
        // to hint37.
        m_pobjHints.text += Singleton<LanguageSystem>.Instance.IDTable.GetUIString("hint" + Random.Range(1, 38));
        DebugLog.Log("Prepare to check for upgrade");
        op.bInLoading = false;
        BeginRefresh();
    }

    void Update()
    {
        if (!s_startUpdate)
        {
            return;
        }
        if (m_bHasFinished)
        {
            return;
        }

        // While dynamic upgrading is on, the bar is pinned at 100. Otherwise Progress, from 0 to
        // 1, is scaled, so 0.42 shows 42.
        if (GameClient.Instance.DynamicUpgrading)
        {
            m_pobjRate.SetCurrent(100);
        }
        else
        {
            m_pobjRate.SetCurrent((int)(ResourceSystem.Instance.Progress * 100));
        }

        if (IsFinish)
        {
            // Set before branching so the success or failure handling runs only once.
            m_bHasFinished = true;
            if (IsSuccess)
            {
                UISystem.Instance.OnLoadOK(this.gameObject);
                DebugLog.Log("Updated from ver: " + GameClient.Instance.LocalHttpVersion + " to ver: " + GameClient.Instance.HttpVersion);
                GameClient.Instance.UppdatePatchVersion();

                MATPlugins.MATtrackAction(MATPlugins.EventID.Update);

                // Loads the main scene only when S_IsCompletionFlash returns true.
                if (MainInterface.S_IsCompletionFlash())
                {
                    GameClient.Instance.LoadScene("main");
                }
            }
            else
            {
                UISystem.Instance.CreateMessageBox("CommonWindows/Alpha_MsgBox", (GameObject layer) =>
                {
                    Alpha_MsgBox box = layer.GetComponent<Alpha_MsgBox>();
                    box.Init("http_io", "dialog_sclose");
                    box.SetCallback((int ret) =>
                    {
                        GameClient.Instance.Logout();
                    });
                });
            }
        }
    }

    void BeginRefresh()
    {
        m_pobjContent.SetActive(true);
        m_pobjRate.SetCurrent(0);
        // The database and resource updates run side by side, and either status may become final
        // first.
        RefreshDataBase(GameClient.Instance.HasNewVersion);
        HttpClient.Instance.Request("login.php?do=cdnurl", null, delegate(Response ret)
        {
            // A failed address request marks resources as failed without running the check;
            // ResSuccess may still accept that.
            if (!ret.Success)
            {
                m_eResourceStatus = ResourceSystem.Status.Failure;
                return;
            }
            DebugLog.Log("cdnurl:" + ret.Data["cdnurl"].ToString());
            ResourceSystem.Instance.SetUpdateUrl(ret.Data["cdnurl"].ToString());
            ResourceSystem.Instance.Check(delegate
            {
                m_eResourceStatus = ResourceSystem.Instance.status;
            });
        });
    }

    void RefreshDataBase(bool bForce)
    {
        // Counts pending refreshes: each queued database adds one, and each successful
        // OnDataRefreshed removes one. A forced refresh queues all five databases and needs five
        // successes; with none queued, the data counts as current at once.
        m_n32DataBaseCount = 0;
        if (bForce || !Singleton<MapDataBase>.Instance.IsLoaded)
        {
            DebugLog.Log("Updating Map Database...");
            m_n32DataBaseCount += 1;
            Singleton<MapDataBase>.Instance.Refresh(OnDataRefreshed);
        }

        if (bForce || !Singleton<CardDataBase>.Instance.IsLoaded)
        {
            DebugLog.Log("Updating Card Database...");
            m_n32DataBaseCount += 1;
            Singleton<CardDataBase>.Instance.Refresh(OnDataRefreshed);
        }

        if (bForce || !Singleton<RuneDataBase>.Instance.IsLoaded)
        {
            DebugLog.Log("Updating Rune Database...");
            m_n32DataBaseCount += 1;
            Singleton<RuneDataBase>.Instance.Refresh(OnDataRefreshed);
        }

        if (bForce || !Singleton<SkillDataBase>.Instance.IsLoaded)
        {
            DebugLog.Log("Updating Skill Database...");
            m_n32DataBaseCount += 1;
            Singleton<SkillDataBase>.Instance.Refresh(OnDataRefreshed);
        }
        if (bForce || !Singleton<LegionSetting>.Instance.IsLoaded)
        {
            DebugLog.Log("Updating Legion Database...");
            m_n32DataBaseCount += 1;
            Singleton<LegionSetting>.Instance.Refresh(OnDataRefreshed);
        }

        if (m_n32DataBaseCount == 0)
        {
            m_eDataStatus = ResourceSystem.Status.UptoDate;
        }
    }

    void OnDataRefreshed(Response ret)
    {
        if (ret.Success)
        {
            m_n32DataBaseCount -= 1;
            if (m_n32DataBaseCount <= 0)
            {
                m_eDataStatus = ResourceSystem.Status.UptoDate;
            }
        }
        else
        {
            // A failure does not decrement the count, so the remaining successes cannot bring it
            // to zero, and the Failure status stands.
            m_eDataStatus = ResourceSystem.Status.Failure;
        }
    }
}
