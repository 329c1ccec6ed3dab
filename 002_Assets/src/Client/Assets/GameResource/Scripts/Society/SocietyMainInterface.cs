/*
 * Runs the society menu, which leads to the friend list and the legion tab. Start plays a
 * one-second fade from a black overlay unless the camera-moving setting is on. It then greys out
 * and disables each button whose switch in the function-control table is 0, and on every path
 * reports the screen loaded. OnBlackAlphaFinish hides the overlay.
 */
using System;
using UnityEngine;
using LitJson;


public class SocietyMainInterface : MonoBehaviour
{
    public UITexture m_texBlackPlane;
    public UIButton m_btnFriend;
    public UIButton m_btnLegion;

    // Use this for initialization
    void Start()
    {
        //设置好友按钮显示状态；
        //设置军团按钮显示状态；
        if(!UserSettings.D3CameraMoving)
		{
	        m_texBlackPlane.gameObject.SetActive(true);

	        // Alpha runs from 1 to 0 over one second, so the screen fades in from black.
	        TweenAlpha tweenAlpha = m_texBlackPlane.GetComponent<TweenAlpha>();
	        tweenAlpha.from = 1;
	        tweenAlpha.to = 0;
	        tweenAlpha.duration = 1.0f;
	        tweenAlpha.enabled = true;
		}
        // With no table loaded, both buttons stay enabled. A missing key only logs an error and
        // also leaves its button enabled.
        if(null != FunctionCtlSystem.m_objLanguageTable)
		{
	        if(FunctionCtlSystem.m_objLanguageTable.Contains("frends_stamina"))
	        {
	            if(int.Parse(FunctionCtlSystem.m_objLanguageTable["frends_stamina"].ToString()) == 0)
	            {
	                m_btnFriend.gameObject.GetComponentInChildren<UISprite>().spriteName = "reel_grey";
	                // Disabling the collider is what blocks clicks; the grey sprite only changes
	                // the look.
	                m_btnFriend.gameObject.GetComponent<BoxCollider>().enabled = false;
	            }
	        }
	        else
	        {
	            Debug.LogError("Can't find key: frends_statmina in FunctionCtlSystem");
	        }

	        if (FunctionCtlSystem.m_objLanguageTable.Contains("legion"))
	        {
	            if (int.Parse(FunctionCtlSystem.m_objLanguageTable["legion"].ToString()) == 0)
	            {
	                m_btnLegion.gameObject.GetComponentInChildren<UISprite>().spriteName = "reel_grey";
	                m_btnLegion.gameObject.GetComponent<BoxCollider>().enabled = false;
	            }
	        }
	        else
	        {
	            Debug.LogError("Can't find key: legion in FunctionCtlSystem");
	        }
		}
        // Runs on every path, so the UI system leaves its loading state.
        UISystem.Instance.OnLoadOK(this.gameObject);
    }

    void OnClickFriendButton()
    {
        UISystem.Instance.CreateLayer("Society/friend/FriendListInterface");
    }

    void OnClickLegionButton()
    {
        UISystem.Instance.CreateLayer("Society/legion/LegionTab");
    }

    /// <summary>
    /// Closes this layer, then lets the main interface handle the return.
    /// </summary>
    void OnBackButton()
    {
        UISystem.Instance.Backward(this.gameObject);
        MainInterface.OnBackButton();
    }

    void OnBlackAlphaFinish()
    {
        m_texBlackPlane.gameObject.SetActive(false);
    }

    void OnClickHelp()
    {
        ResourceSystem.Load("GUI/CommonWindows/HelpInfoUI",
            delegate(UnityEngine.Object prefab)
            {
                GameObject go = GameObject.Instantiate(prefab) as GameObject;
                go.GetComponent<HelpInfoUI>().Init("25|15,26");
                // The help window becomes a child of this screen at local z -500.
                go.transform.parent = this.gameObject.transform;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = new Vector3(0, 0, -500);

            });
    }
}
