/*
 * Decides whether the skip control is shown. s_isSKip sets its visibility, the static s_SkipButton
 * exposes the object, and the three mode buttons are hidden until the intro flash is complete.
 */
using UnityEngine;

public class SkipButton : MonoBehaviour
{
    public static GameObject s_SkipButton = null;
    public static bool s_isSKip;
    
    public GameObject m_Button_Manual;
    public GameObject m_Button_Auto;
    public GameObject m_Button_Accelerate;
    private void Start()
    {
        SkipButton.s_SkipButton = base.gameObject;
        base.gameObject.SetActive(SkipButton.s_isSKip);
        if (!MainInterface.S_IsCompletionFlash())
        {
            this.m_Button_Manual.SetActive(false);
            this.m_Button_Auto.SetActive(false);
            this.m_Button_Accelerate.SetActive(false);
        }
        else
        {
            // Once the flash is complete, the whole control is hidden, overriding s_isSKip.
            base.gameObject.SetActive(false);
        }
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            // On the Windows editor or player, a fake VIP above level 1 sees the control
            // regardless of the checks above.
            if (GameClient.Instance.m_bFakeVIP && UserData.Instance.Info != null && UserData.Instance.Info.Level > 1)
            {
                base.gameObject.SetActive(true);
            }
        }
    }
}
