/*
 * Dialog for binding an email address to an account, kept as a single instance that persists
 * across scenes. Instance finds an existing object or creates one from the Resources prefab, and
 * Awake destroys any duplicate. Init attaches the dialog under a layer. The sure button validates
 * the password and email, then shows loading on that layer and hands the fields to
 * NetSBindingEmail.
 */
using System;
using UnityEngine;

public class IxleniaBindingEmail : MonoBehaviour
{
    private const string    m_cstrPrefabSelf = "GUI/CommonWindows/IxleniaBindingEmail";

    private static IxleniaBindingEmail _instance = null;
    /// <summary>
    /// Resolves the instance lazily. The found or created object is renamed and kept across scene
    /// loads.
    /// </summary>
    public static IxleniaBindingEmail Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(IxleniaBindingEmail)) as IxleniaBindingEmail;
                
                // singleton
                if (_instance == null)
                {
                    GameObject prefab = Resources.Load(m_cstrPrefabSelf) as GameObject;
                    GameObject gameObject = GameObject.Instantiate(prefab) as GameObject;
                    _instance = gameObject.GetComponent<IxleniaBindingEmail>();
                }

                _instance.gameObject.name = "IxleniaBindingEmail";
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }
    
    public UIInput m_objAccount;
    public UIInput m_objPassword;
    public UIInput m_objEmail;
	public float   m_posZ = -70f;

    public GameObject m_objAcc = null;

    private GameObject              m_objLayer = null;
    private CallbackInt             m_callBack = null;
    
    void Awake()
    {
        // Any copy that is not the resolved instance is destroyed immediately, so only one
        // remains.
        if (Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }

		if(GameClient.Instance.m_strLanguage == "en")
		{
	        StringIDLabel[] all_pobjLabel = gameObject.transform.GetComponentsInChildren<StringIDLabel>();
			foreach(StringIDLabel pobjLabel in all_pobjLabel)
			{
				pobjLabel.FontSize = new Vector2(30,30);
			}
		}
		
    }

    /// <summary>
    /// Call this before showing the dialog. OnSureButton reuses this layer for the loading
    /// indicator, and the dialog sits under it at z m_posZ, -70 by default.
    /// </summary>
    public void Init(GameObject parent)
    {
        m_objLayer = parent;
        
        transform.parent = parent.transform;
		transform.localPosition = new Vector3(0, 0, m_posZ);
        transform.localScale = Vector3.one;
        gameObject.SetActive(true);
    }

	void OnCancelButton()
    {
        Destroy(this.gameObject);

        if (m_callBack != null)
        {
            m_callBack(0);
        }
    }

    void OnSureButton()
    {
        string username = string.Empty;

        // The account's user name is sent only when it differs from the device UDID. An account
        // named by its UDID sends an empty name.
        if (UserData.Instance.Info != null && !GameClient.Instance.UDID.Equals(UserData.Instance.Info.UserName))
        {
            username = UserData.Instance.Info.UserName;
        }

        string password = m_objPassword.text;
        if (string.IsNullOrEmpty(password))
        {
            RenbemexSDK.ShowAlphaMsgBox("passport_passwordEmpty");
            return;
        }

        // A password shorter than 4 characters, e.g. "abc", is rejected with an alert. The checks
        // stop at the first failure, so the email is checked only after the password passes.
        if (password.Length < 4)
        {
            RenbemexSDK.ShowAlphaMsgBox("passport_passwordLength");
            return;
        }

        string email = m_objEmail.text;
		if(string.IsNullOrEmpty(email))
		{
			RenbemexSDK.ShowAlphaMsgBox("passport_emailEmpty");
			return;
		}
		
		UISystem.Instance.ShowLoading(m_objLayer);
		
		NetSBindingEmail(username, password,email);
    }

    
	private void NetSBindingEmail(string userName,string pwd,string email)
	{
	}
    
 }
