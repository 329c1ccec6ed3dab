/*
 * Shows the frame rate on a label and keeps one instance alive across scene loads. Awake clears
 * the search flag and calls Instance, which finds the first ProfilerLog in the scene, renames it
 * and marks it DontDestroyOnLoad; any other copy destroys itself. Update counts frames and
 * refreshes the label about twice a second.
 */
using UnityEngine;

public class ProfilerLog : MonoBehaviour
{
    /// <summary>
    /// Bytes-to-megabytes factor: 1048576 bytes is 1024 × 1024, one megabyte.
    /// </summary>
    private const float m_fByte2MB = 1.0f / 1048576;
    #region public
    public UILabel m_objLabel; 
    #endregion

    #region private
    private float m_fFpsLastInterval;
    private int m_iFrames = 0;
    private float m_fFps = 0;
    private float m_fMem = 0;
    private float m_fMemLastInterval = -100000;

    private static bool _bHasSearched = false;
    private string m_strInfo = string.Empty;
    private GUIStyle m_objGUIStyle = null;
    #endregion

    #region
    static ProfilerLog _instance = null;
    public static ProfilerLog Instance
    {
        get
        {
            // The flag caches the lookup, so after one search the getter returns the stored
            // result, even null, without searching again.
            if(_bHasSearched)
                return _instance;

            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(ProfilerLog)) as ProfilerLog;
                _bHasSearched = true;
                if (_instance == null)
                {
                    return null;
                }

                _instance.gameObject.name = "ProfilerRoot";
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }
    #endregion 
    
    void Awake()
    {
        _bHasSearched = false;
        if (Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
    }

    void Start()
    {
        m_fFpsLastInterval = Time.realtimeSinceStartup;
        m_iFrames = 0;
        m_objGUIStyle = new GUIStyle();
        m_objGUIStyle.fontStyle = FontStyle.Bold;
        m_objGUIStyle.fontSize = 32;
    }

    void Update()
    {
        UpdateFps();
        UpdateMem();
    }

    void UpdateFps()
    {
        m_iFrames ++;
        if (Time.realtimeSinceStartup - m_fFpsLastInterval >= 0.5f)
        {
            // Divides frames by real elapsed seconds, so Time.timeScale does not affect it. For
            // example, 31 frames over 0.52 s gives about 59.6, shown as fps:59.6.
            m_fFps = m_iFrames / (Time.realtimeSinceStartup - m_fFpsLastInterval);
            m_iFrames = 0;
            m_fFpsLastInterval = Time.realtimeSinceStartup;
            m_strInfo = string.Format("fps:{0:f1}",m_fFps);
            m_objLabel.text = m_strInfo;
        }
    }

    void UpdateMem()
    {
    }

}
