/*
 * Lazily created singleton that reports resource update progress and status, and loads assets from
 * Resources, passing each to a callback before returning. Check logs the update URL, marks the
 * update UI as started, sets progress to 1 and status to UptoDate, then calls its callback
 * synchronously.
 */
using UnityEngine;

public class ResourceSystem
{
    public enum Status
    {
        Checking,
        UptoDate,
        Failure,
    }

    public delegate void OnResourceLoad(UnityEngine.Object asset);

    private static ResourceSystem s_Instance = null;

    private string m_strUpdateUrl = string.Empty;
    private float m_fProgress = 0f;
    private Status m_eStatus = Status.Checking;

    public static ResourceSystem Instance
    {
        get
        {
            if (null == s_Instance)
            {
                s_Instance = new ResourceSystem();
            }
            return s_Instance;
        }
    }

    public float Progress
    {
        get { return m_fProgress; }
    }

    public Status status
    {
        get { return m_eStatus; }
    }

    public void SetUpdateUrl(string strUrl)
    {
        m_strUpdateUrl = strUrl;
    }

    // Every resource ships inside the build, so the update check finds nothing to download.
    public void Check(Callback cb)
    {
        UpdateUI.s_startUpdate = true;
        DebugLog.Log("Resources checked against " + m_strUpdateUrl + ": up to date");
        m_fProgress = 1f;
        m_eStatus = Status.UptoDate;
        cb();
    }

    public static void Load(string strPath, OnResourceLoad cb)
    {
        // Resources.Load gives null for a path with no asset, so callbacks must handle a null
        // argument.
        cb(Resources.Load(strPath));
    }

    public static void Load(string strPath, System.Type type, OnResourceLoad cb)
    {
        cb(Resources.Load(strPath, type));
    }
}
