/*
 * Sends HTTP requests from a Unity scene through a single persistent HttpClient component and
 * turns the replies into Response or Response2 wrappers around parsed LitJson data. The public
 * Request methods build the URL and headers, then start a coroutine (Post, Post2, PostUrlJson or
 * Get). Each coroutine polls a WWW once per frame until it finishes, reports an error or runs past
 * its timeout. Completed bodies go through Process to become JsonData. Post and Post2 reuse one
 * shared wrapper object each and hand it first to the registered handlers or filter, then to the
 * caller's callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The operation callback data.
/// </summary>
public class Response 
{
    JsonData      m_pobjData;
    string        m_strwwwError;
    public string m_strRequestURL;

    public bool   HasNewVersion;

    public Response ()
    {}

    /// <summary>
    /// A null body is stored as a network error with a fixed message, so NetError becomes true and
    /// ErrorMessage returns that message.
    /// </summary>
    public void Init( JsonData ret )
    {
        if( ret == null )
        {
            DebugLog.LogError("HTTP 200 OK but no data");
            m_strwwwError = "HTTP 200 OK but no data";
        }

        m_pobjData = ret;
    }

    /// <summary>
    /// Puts the wrapper into the network-error state. Post and PostUrlJson also call it with null
    /// after a request, which leaves NetError true and ErrorMessage null.
    /// </summary>
    public void Init(string wwwError)
    {
        m_pobjData = null;
        m_strwwwError = wwwError;
        HasNewVersion = false;
    }

    /// <summary>
    /// Returns 0 both on a network error and when the body has no "status" key, so 0 cannot tell
    /// these cases apart.
    /// </summary>
    public int Status
    {
        get
        {
            if( this.NetError ) 
            {
                return 0;
            }
            else if ( m_pobjData.Contains( "status" ) )
            {
                return int.Parse(m_pobjData["status"].ToString());
            }
            return 0;
        }
    }

    public int Ret
    {
        get
        {
            if( this.NetError )
            {
                return -1;
            }
            else if ( m_pobjData.Contains("ret") )
            {
                return int.Parse(m_pobjData["ret"].ToString());
            }
            return -1;
        }
    }

    public int Retcode
    {
        get
        {
            if ( this.NetError )
            {
                return -1;
            }
            else if ( m_pobjData.Contains("retcode") )
            {
                return int.Parse(m_pobjData["retcode"].ToString());
            }
            return -1;
        }
    }

	public bool NetError
    {
        get
        {
            return (m_pobjData == null);
        }
    }

    /// <summary>
    /// Any one success marker is enough. For example, {"ret":0} gives Status 0 and Ret 0 and so
    /// succeeds, and {"status":1,"ret":5} succeeds through Status. On a network error the markers
    /// are 0, -1 and -1, so the result is false. A set HasNewVersion makes the reply fail whatever
    /// the markers say.
    /// </summary>
    public bool Success
    {
        get
        {
            return ((Status == 1 || Ret == 0 || Retcode == 0) && HasNewVersion == false);
        }
    }

    public JsonData Body
    {
        get
        {
            return m_pobjData;
        }
    }

    /// <summary>
    /// Returns only the "data" member, and only for a successful reply. Otherwise it returns null.
    /// </summary>
    public JsonData Data
    {
        get
        {
            if( Success )
            {
                return m_pobjData["data"];
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Checked in this order: success gives an empty string, a network error gives the stored error
    /// text, then the body's "message" key, then "msg", and finally a fixed fallback text.
    /// </summary>
    public string ErrorMessage
    {
        get
        {
            if( Success )
            {
                return string.Empty;
            } else if( NetError )
            {
                return m_strwwwError;
            } else if( m_pobjData.Contains("message") )
            {
                return m_pobjData["message"].ToString();
            } else if ( m_pobjData.Contains("msg") )
            {
                return m_pobjData["msg"].ToString();
            }
        
            return "Unkown error.";
        }
    }

    public string ErrorType
    {
        get
        {
            if( Success || NetError )
            {
                return string.Empty;
            }
            return m_pobjData.Contains("type") ? m_pobjData["type"].ToString() : string.Empty;
        }
    }

    public JsonData Version
    {
        get
        {
            return m_pobjData.Contains("version") ? m_pobjData["version"] : null;
        }
    }

    public JsonData Achievements
    {
        get
        {
            return m_pobjData.Contains("AchievementInfos") ? m_pobjData["AchievementInfos"] : null;
        }
    }

    /// <summary>
    /// Expects "servertime" as six dash-separated integers in the order year, month, day, hour,
    /// minute, second. When the key is absent it falls back to the device's local clock.
    /// </summary>
    public System.DateTime ServerTime
    {
        get
        {
            if(m_pobjData.Contains("servertime")) 	            
            {
                string strServerTime = m_pobjData["servertime"].ToString();
                string[] arary = strServerTime.Split ('-');
                return new System.DateTime(int.Parse(arary[0]),int.Parse(arary[1]),int.Parse(arary[2]),int.Parse(arary[3]),int.Parse(arary[4]),int.Parse(arary[5]));
            }

            return System.DateTime.Now;
        }
    }

    public bool IsServerTime
    {
        get
        {
            return m_pobjData.Contains("servertime");
        }
    }

    public string ToJson()
    {
        return m_pobjData.ToJson();
    }
}

/// <summary>
/// A simpler wrapper for Request2 replies, where success means only a non-null body whose "ret"
/// value is 0.
/// </summary>
public class Response2 
{
    JsonData      m_pobjData;
    string        m_strwwwError;
    public string m_strRequestURL;

    public Response2 ()
    {}

    public void Init( JsonData ret )
    {
        m_pobjData = ret;

        if( ret == null )
        {
            DebugLog.LogError("HTTP 200 OK but no data");
            m_strwwwError = "HTTP 200 OK but no data";
        }
    }

    public void Init(string wwwError)
    {
        m_pobjData = null;
        m_strwwwError = wwwError;
    }

    public int Ret
    {
        get
        {
            // Reads "ret" with the JsonData explicit int conversion. Success only reaches it after
            // checking for a null body.
            return (int)m_pobjData["ret"];
        }
    }

    public bool Success
    {
        get
        {
            return (m_pobjData != null ) && (this.Ret == 0);
        }
    }

    public bool NetError
    {
        get
        {
            return (m_pobjData == null);
        }
    }

    /// <summary>
    /// Unlike Response.Data, this returns the whole body whether or not the call succeeded.
    /// </summary>
    public JsonData Data
    {
        get
        {
            return m_pobjData;
        } 
    }

    public string ErrorMessage
    {
        get
        {
            if( Success )
            {
                return string.Empty;
            } else if( NetError )
            {
                return m_strwwwError;
            } else if( m_pobjData.Contains("message") )
            {
                return m_pobjData["message"].ToString();
            } else if ( m_pobjData.Contains("msg") )
            {
                return m_pobjData["msg"].ToString();
            }

            return "Unkown error.";
        }
    }

    public string ToJson()
    {
        return m_pobjData.ToJson();
    }
}

/// <summary>
/// The HTTP client.
/// </summary>
public class HttpClient : MonoBehaviour
{
    public delegate void OnResponse (Response ret);
    public delegate void OnResponse2 (Response2 ret);
    public delegate void OnAck (JsonData ret);
    public delegate void OnGet (WWW www);
	
	/// <summary>
	/// Per-request counter that GenOpID appends to URLs. Zero means it has not been seeded yet.
	/// </summary>
	private int m_n32Opid = 0;
    private float m_fTimeout = 30f;
    private float m_fBattleTimeout = 60f;
    private OnResponse m_pfunErrorHandler = null;
    private string m_strCookie = string.Empty;
    private OnResponse m_pfunFilter = null;

    private OnResponse2 m_pfunErrorHandler2 = null;

    /// <summary>
    /// Headers sent with every POST. GenCookie refreshes them, and PostUrlJson uses them as they
    /// stand.
    /// </summary>
    public System.Collections.Hashtable m_hashHeaders = new System.Collections.Hashtable();

    /// <summary>
    /// Post and PostUrlJson reuse this one object for every reply, and Post resets it after
    /// callbacks run, so a callback should copy what it needs before returning.
    /// </summary>
    private Response m_pobjResponse = new Response();
    private Response2 m_pobjResponse2 = new Response2();
	private static HttpClient _instance = null;

    static byte[] m_szUnzipBuffer = new byte[1024];

    public HttpClient() {}

    /// <summary>
    /// Creates the component lazily. It uses an existing HttpClient in the scene if there is one,
    /// or else a new GameObject, then renames that object and keeps it alive across scene loads.
    /// </summary>
    public static HttpClient Instance
    {
        get 
        {
            if( _instance == null ) 
            { 
                _instance = FindObjectOfType(typeof(HttpClient)) as HttpClient;
                if( _instance == null )
                {
                    GameObject go = new GameObject();
                    _instance = go.AddComponent<HttpClient>();
                }
                _instance.gameObject.name = "HttpClient";
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    public float Timeout
    {
        get { return m_fTimeout; }
        set { m_fTimeout = value; }
    }

    public float BattleTimeout
    {
        get { return m_fBattleTimeout; }
        set { m_fBattleTimeout = value; }
    }
	
	/// <summary>
	/// Any HttpClient other than the one Instance returns destroys its own GameObject, so only a
	/// single client survives.
	/// </summary>
	void Awake()
	{
	   if( this != Instance )
	   {
	      DestroyImmediate(gameObject);
          return ;
	   }
	}
    /// <summary>
    /// Uses +=, so repeated calls add handlers instead of replacing the earlier one.
    /// </summary>
    public void SetErrorHandler( OnResponse handler )
    {
        m_pfunErrorHandler += handler;
    }

    public void SetErrorHandler2( OnResponse2 handler )
    {
        m_pfunErrorHandler2 += handler;
    }

    public void SetFilter( OnResponse filter )
    {
        m_pfunFilter += filter;
    }

    /// <summary>
    /// Adds the cookie captured from an earlier filtered Post, when there is one, and always sets a
    /// form-encoded content type.
    /// </summary>
    public void GenCookie()
    {
        if( !string.IsNullOrEmpty( m_strCookie ) )
        {
            m_hashHeaders["Cookie"] = m_strCookie;
        }
        m_hashHeaders["Content-Type"] = "application/x-www-form-urlencoded";
    }

    public void ClearCookie()
    {
        m_strCookie = string.Empty;
        m_hashHeaders.Remove("Cookie");
    }

    /// <summary>
    /// The URL is the game host, the operation, a "&amp;v=" counter from GenOpID and GameClient's
    /// extra parameters. Only this path runs with filtering on, which lets it capture SET-COOKIE
    /// and call the filter.
    /// </summary>
    public bool Request(string operation, WWWForm data, OnResponse callback, float timeout)
    {
        GenCookie();
        string url = GameClient.Instance.m_strHost + operation + GenOpID() + GameClient.Instance.Param;
        DebugLog.Log("Request-->" + url);
		StartCoroutine(Post(url, data, callback, true, timeout));
        return true;
    }

    public bool Request(string operation, WWWForm data, OnResponse callback)
    {
        return Request( operation, data, callback, m_fTimeout );
    }

    /// <summary>
    /// Posts to the separate GameClient URL with no counter, and the reply arrives as a Response2.
    /// </summary>
    public bool Request2(string operation, WWWForm data, OnResponse2 callback)
    {
        GenCookie();
        string url = GameClient.Instance.m_strPleasureGroundURL + operation;
        DebugLog.Log("Request2-->" + url);
        StartCoroutine(Post2(url, data, callback));
        return true;
    }
	
	public bool RequestUrl(string url, WWWForm data, OnResponse callback)
	{
        DebugLog.Log("RequestUrl-->"+url);
        GenCookie();
		StartCoroutine(Post( url, data, callback, false, m_fTimeout ));
		return true;
	}
	
	/// <summary>
	/// Sends the JSON as UTF-8 bytes and does not call GenCookie, so it uses whatever headers were
	/// last set.
	/// </summary>
	public bool RequestUrlJson(string url, JsonData data, OnAck callback)
	{
        DebugLog.Log("RequestUrlJson-->" + url);
        StartCoroutine(PostUrlJson( url, data, callback ));
		return true;
	}
	
	public bool Request(string file, OnGet callback)
	{
		string url = GameClient.Instance.m_strHost + file;
		RequestUrl( url, callback );
		return true;
	}
	
	public bool RequestUrl(string url, OnGet callback)
	{
        DebugLog.Log("RequestUrl Get-->" + url);
        StartCoroutine(Get( url, callback ));
		return true;
	}

    /// <summary>
    /// The loop adds one frame's deltaTime per iteration. With a 30 s timeout at 60 fps it gives up
    /// after about 1800 frames.
    /// </summary>
    IEnumerator Post (string url, WWWForm data, OnResponse callback, bool bFilter, float timeout)
    {
        WWW www = new WWW(url, (data == null || data.data.Length == 0) ? (byte[])null : data.data, m_hashHeaders);
        float reqTime = 0f;

        while (!www.isDone && www.error == null && reqTime < timeout)
        {
            reqTime += Time.deltaTime;
            yield return 0;
        }

        // With no callback the request still runs, but its result is dropped before any handler or
        // cookie work.
        if (callback == null)
        {
            yield break;
        }

        m_pobjResponse.m_strRequestURL = url;
        // A timeout is checked alongside the WWW error because the loop can end by time alone
        // while the request is still unfinished.
        if ( false == string.IsNullOrEmpty(www.error) || reqTime >= timeout )
        {
            const string TIMEOUT = "timeout";
            string error = (reqTime >= timeout ? TIMEOUT : www.error );
            DebugLog.Log("Operation \"" + url + "\" failed because " + error);
            m_pobjResponse.Init(error);
            if ( m_pfunErrorHandler != null ) { m_pfunErrorHandler(m_pobjResponse); }
            if ( callback != null ) { callback(m_pobjResponse);  }
            yield break;
        }
        else if (bFilter && www.responseHeaders.ContainsKey("SET-COOKIE")) 
        {
            m_strCookie = www.responseHeaders["SET-COOKIE"];
            DebugLog.Log("SET-COOKIE: " + m_strCookie);
        }

        // A null result means an empty or unparseable body, and it is routed to the error handler
        // like a network failure. A parsed body, even a failed one, goes to the filter instead.
        JsonData obj = Process(www);
        if (obj != null)
        {
            m_pobjResponse.Init(obj);
            if ( false == m_pobjResponse.Success )
            {
                DebugLog.Log("Operation \"" + url + "\" failed because " + m_pobjResponse.ErrorMessage);
            }
            if ( m_pfunFilter != null && bFilter ) { m_pfunFilter(m_pobjResponse); }
            if ( callback != null ) { callback(m_pobjResponse); }
        }
        else
        {
            DebugLog.LogError("Error: HTTP Server return nothing  "+url);
            m_pobjResponse.Init((string)null);
            if ( m_pfunErrorHandler != null ) { m_pfunErrorHandler(m_pobjResponse); }
            if ( callback != null ) { callback(m_pobjResponse);  }
        }

        // Returns the shared object to the network-error state so a later reader does not see this
        // reply.
        m_pobjResponse.Init((string)null);
    }


    IEnumerator Post2(string url, WWWForm data, OnResponse2 callback)
    {
        WWW www = new WWW(url, (data == null || data.data.Length == 0) ? (byte[])null : data.data, m_hashHeaders);
        float reqTime = 0f;
        while (!www.isDone && www.error == null && reqTime < m_fTimeout)
        {
            reqTime += Time.deltaTime;
            yield return 0;
        }

        if (callback == null)
        {
            yield break;
        }

        m_pobjResponse2.m_strRequestURL = url;
        if (false == string.IsNullOrEmpty(www.error) || reqTime >= m_fTimeout)
        {
            const string TIMEOUT = "timeout";
            string error = (reqTime >= m_fTimeout ? TIMEOUT : www.error);
            DebugLog.Log("Operation \"" + url + "\" failed because " + error);
            m_pobjResponse2.Init(error);
            if (m_pfunErrorHandler2 != null) { m_pfunErrorHandler2(m_pobjResponse2); }
            if (callback != null) { callback(m_pobjResponse2); }
            yield break;
        }

        JsonData obj = Process(www);
        if (obj != null)
        {
            m_pobjResponse2.Init(obj);
            if (false == obj["ret"].Equals(0))
            {
                DebugLog.Log("Operation \"" + url + "\" failed because " + obj["ret"].ToString());
            }
            // The second error handler receives every completed reply here, successful or not,
            // before the callback.
            if (m_pfunErrorHandler2 != null) { m_pfunErrorHandler2(m_pobjResponse2); }
            if (callback != null) { callback(m_pobjResponse2); }
        }
        else
        {
            DebugLog.LogError("Error: HTTP Server return nothing  " + url);
            m_pobjResponse2.Init((string)null);
            if (m_pfunErrorHandler2 != null) { m_pfunErrorHandler2(m_pobjResponse2); }
            if (callback != null) { callback(m_pobjResponse2); }
        }

        m_pobjResponse2.Init((string)null);
    }
	
	IEnumerator PostUrlJson (string url, JsonData data, OnAck callback )
	{
        byte[] buff = null;
        if( data != null ) 
        {
            buff = System.Text.Encoding.UTF8.GetBytes( data.ToJson() );
        }
		WWW www = new WWW(url, buff, m_hashHeaders);
		float reqTime = 0f;
		while (!www.isDone && www.error == null && reqTime < m_fTimeout)
		{
			reqTime += Time.deltaTime;
			yield return 0;
		}
		
		if (callback == null)
        {
            yield break;
        }
		
		// On failure the callback gets null and the shared Response is passed to the error
		// handler. On success it gets the parsed body, which can itself be null.
		if (false == string.IsNullOrEmpty(www.error) || reqTime >= m_fTimeout)
		{
			const string TIMEOUT = "timeout";
			string error = (reqTime >= m_fTimeout ? TIMEOUT : www.error );
			DebugLog.Log(error);
            m_pobjResponse.Init(error);
            if ( m_pfunErrorHandler != null ) { m_pfunErrorHandler(m_pobjResponse); }
			if ( callback != null ) { callback(null); }
            yield break;
		}
        
		JsonData obj = Process(www);
        if ( callback != null) { 
			callback(obj); 
		}
	}
	
	/// <summary>
	/// The callback gets the WWW however the loop ended, so it must check isDone and error itself.
	/// A null callback is not guarded here.
	/// </summary>
	IEnumerator Get (string url, OnGet callback )
	{
		WWW www = new WWW(url);
		float reqTime = 0f;
		
		while (!www.isDone && www.error == null && reqTime < m_fTimeout)
		{
			reqTime += Time.deltaTime;
			yield return 0;
		}

		callback(www);
	}

    public JsonData Process(WWW www)
    {
        return Process(www, true);
    }

    public JsonData Process(WWW www, bool bUTF8 )
    {
        DebugLog.Log("Process " +  www.isDone + " " + www.bytes.Length + " " + www.url);
        if (false == www.isDone)
        {
            return null;
        }
		
		if (www.bytes.Length == 0)
        {
            return null ;
        }

        try
        {
            if (bUTF8)
            {
                return JsonMapper.ToObject(System.Text.Encoding.UTF8.GetString(www.bytes, 0, www.bytes.Length));
            }
            else
            {
	            return JsonMapper.ToObject(www.text);
            }
        }
        catch (JsonException e)
        {
            DebugLog.LogError("Process parse failed " + www.url + " " + e.Message);
            return null;
        }
    }
	
	/// <summary>
	/// Seeds the counter once with Random.Range(1000, 9999), whose upper bound is excluded, then
	/// posts and increments it. A seed of 4321 gives "&amp;v=4321" and then "&amp;v=4322".
	/// </summary>
	public string GenOpID()
	{
		if( m_n32Opid == 0 )
		{
			m_n32Opid = Random.Range(1000, 9999);
		}
		return "&v=" + (m_n32Opid ++).ToString();
	}
}
