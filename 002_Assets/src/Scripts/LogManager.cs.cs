/*
 * On-screen debug console and logging front end. Log, LogWarning and LogError timestamp each
 * message and send it to the platform log when GameClient's debug flag is set. They also append
 * it, color-tagged, to a label that keeps at most 100 lines. Lines logged while the instance
 * exists but its label is unset are buffered and replayed in Start. Update scrolls the label by
 * the scroll bar, and OnSubmit runs typed commands.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DebugLog : MonoBehaviour
{
    #region public
    public UILabel m_pobjLabel;
	public UIInput m_pobjInput;
	public UIScrollBar m_pobjScrollBar;
	public UIPanel m_pobjLogPanel;
	public UILabel m_lbMonoMem;
	public UILabel m_lbUnityMem;
    #endregion

    #region private
    static DebugLog _instance = null;
    static bool _bHasSearched = false;
	int m_n32CurrScene = 0;

    /// <summary>
    /// Static buffer for lines that arrive before the label is usable. Start replays it once and
    /// then sets it to null.
    /// </summary>
    static List<string> m_listPending = new List<string>();
    public static DebugLog Instance
    {
        get
        {
            // Same cached single-instance lookup as ProfilerLog: it searches once, keeps the
            // result even when null, and Awake resets the search.
            if( _bHasSearched )
                return _instance;

            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(DebugLog)) as DebugLog;
                _bHasSearched = true;
                if (_instance == null)
                {
                    return null;
                }

                _instance.gameObject.name = "DebugRoot";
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
            return ;
        }
    }

    void Start()
    {
        foreach( string txt in m_listPending )
        {
            _internal_log( txt );
        }

        m_listPending.Clear();
        m_listPending = null;
    }

	void Update()
	{
		Vector3 pos = Vector3.zero;
		// The offset is the label's scaled height minus 406, multiplied by scrollValue. For
		// example, height 1000 at scale 1 with scrollValue 0.5 gives y = -297, and scrollValue 0
		// keeps the label at 0.
		pos.y = -(m_pobjLabel.relativeSize.y * m_pobjLabel.transform.localScale.y - 406) * m_pobjScrollBar.scrollValue;
		m_pobjLabel.transform.localPosition = pos;
	}

	void _internal_log( string txt )
	{
		m_pobjLabel.text += txt;
		// Counts non-empty lines in the wrapped text. With 103 lines, the loop removes the first 3
		// by replacing their text, which keeps the newest 100.
		string[] lines = m_pobjLabel.processedText.Split("\n".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
		int maxLine = 100;
		int lineCount = lines.Length;
		for (int i = 0; i < lineCount - maxLine; ++i)
		{
			m_pobjLabel.text = m_pobjLabel.text.Replace(lines[i], string.Empty);
		}
		// An empty char array makes TrimStart strip leading white space, such as newlines left
		// behind by the removed lines.
		m_pobjLabel.text = m_pobjLabel.text.TrimStart(new char[0]);
	}

	public void LogMonoMem( object txt )
	{
		m_lbMonoMem.text = txt.ToString();
	}

	public void LogUnityMem( object txt )
	{
		m_lbUnityMem.text = txt.ToString();
	}
    public static void Log(object txt)
    {
        // Null messages are dropped, and the level 0, 1 or 2 picks the UI color.
        if (txt == null)
            return;

        Output2Plat(txt.ToString(), 0);
        Output2UI(txt.ToString(), 0);
    }

    public static void LogWarning(string txt)
    {
        if (txt == null)
            return;

        Output2Plat(txt, 1);
        Output2UI(txt, 1);
    }

    public static void LogError(string txt)
    {
        if (txt == null)
            return;

        Output2Plat(txt, 2);
        Output2UI(txt, 2);
    }

    private static void Output2Plat(string txt, int logType)
    {
        if (!GameClient.Instance.m_bDebugPlat)
            return;

        // Platform lines carry a full date and time, while UI lines get only the time of day.
        string str = "" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ": " + txt + "\n";

        MiniPlugin.Log(str);
    }

    private static void Output2UI(string txt, int logType)
    {
        // Without an instance the message is neither shown nor buffered.
        if (Instance == null)
            return;

        // NGUI color tags: ffff00 marks warnings in yellow, ff0000 marks errors in red, and [-]
        // closes the color.
        if (logType == 0)
            txt = "" + System.DateTime.Now.ToString("HH:mm:ss") + ": " + txt + "\n";
        else if (logType == 1)
            txt = "[ffff00]" + System.DateTime.Now.ToString("HH:mm:ss") + ": " + txt + "[-]\n";
        else
            txt = "[ff0000]" + System.DateTime.Now.ToString("HH:mm:ss") + ": " + txt + "[-]\n";

        if (Instance != null && Instance.m_pobjLabel != null)
        {
			Instance._internal_log( txt );
        }
        else
        {
            m_listPending.Add(txt);
        }
    }

    void OnInput(string txt)
    {
    }

    void OnSubmit()
    {
        string command = m_pobjInput.text;
        if (string.IsNullOrEmpty(command))
            return;

        // An empty separator array splits on white space, so "load  2" gives the arguments load
        // and 2.
        string[] args = command.Split(new char[0], System.StringSplitOptions.RemoveEmptyEntries);
        if (args.Length == 0)
            return;

		string cmdL = "[00ff00]command/> ";
		string cmdR = "[-]";

        string cmdParamError = string.Empty;

        switch (args[0])
        {
			case "hide":
				m_pobjLogPanel.gameObject.SetActive(false);
				break;
			case "show":
				m_pobjLogPanel.gameObject.SetActive(true);
				break;
			case "clear":
				m_pobjLabel.text = string.Empty;
				break;
			case "load":
				if( args.Length < 2  )
				{
                    cmdParamError = "Need Scene Index Param";

				}
				else
				{
					int index = 0;
					// The index must parse and be below Application.levelCount, otherwise Bad
					// Scene Index is reported.
					if( int.TryParse(args[1], out index ) && index < Application.levelCount )
					{
						m_n32CurrScene = index;
						Application.LoadLevel( m_n32CurrScene );
					}
					else
					{
                        cmdParamError = "Bad Scene Index";
					}
				}
				break;
            case "quit":
                Application.Quit();
                break;
            default:
				// Unknown commands are echoed without the green prefix.
				cmdL = string.Empty;
				cmdR = string.Empty;
                break;
        }

		Log (cmdL + command + cmdR);
        if (!string.IsNullOrEmpty(cmdParamError))
		    Log( "[ff0000]Error: " + cmdParamError + "[-]" );

		m_pobjInput.text = string.Empty;
	}

}
