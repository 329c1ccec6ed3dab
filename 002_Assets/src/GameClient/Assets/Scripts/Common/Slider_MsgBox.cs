/*
 * Slides a message box in and back out with one TweenPosition, and forwards calls to a content
 * object loaded from a prefab. OnLoad sets the start offset and disables the collider. OnSliderIn
 * enables the collider again and notifies listeners and the content. A click reverses the tween,
 * and OnSliderOut, called when that tween finishes, destroys the box and reports code 1.
 */
using UnityEngine;

public class Slider_MsgBox : MessageBox
{
    public TweenPosition        m_pobjMessageBox = null;
    public GameObject           m_pobjContent = null;

    public event Callback       OnSliderInEvent;

    
	public override void OnLoad(bool bShow)
	{
		base.collider.enabled = false;
		
		// This uses integer arithmetic. On a 1920x1080 screen, 1920*640/1080 truncates to 1137,
		// and adding 350 gives a start x of 1487.
		m_pobjMessageBox.from = new Vector3(Screen.width * 640 / Screen.height + 350, 0,0);// 表示需要移动的距离
		m_pobjMessageBox.to = Vector3.zero;
		m_pobjMessageBox.Reset();
		
		// With bShow false the tween stays disabled until OnRefresh enables and restarts it.
		if(!bShow)
		{
			m_pobjMessageBox.enabled = false;
		}
	}
	
	public override void OnRefresh()
	{
		m_pobjMessageBox.enabled = true;
		m_pobjMessageBox.Reset();
	}
	
	public void Init()
	{
		if(m_pobjContent != null)
			m_pobjContent.BroadcastMessage("Init",this,SendMessageOptions.DontRequireReceiver);
	}

    /// <summary>
    /// Init 给出预设路径
    /// </summary>
    public void Init(string strName)
    {
        // The load callback instantiates the content under the tween object at z -5. The Init()
        // call that follows skips the broadcast while m_pobjContent is still null.
        ResourceSystem.Load(
            "GUI/CommonWindows/SliderMessageBoxContent/" + strName,
            delegate(Object prefab)
            {
                if (prefab == null)
                {
                    return;
                }

                m_pobjContent = Instantiate(prefab) as GameObject;
                m_pobjContent.transform.parent = m_pobjMessageBox.transform;
                m_pobjContent.transform.localPosition = new Vector3(0, 0, -5);
                m_pobjContent.transform.localScale = Vector3.one;
                base.collider.enabled = false;
            }
        );

        Init();
    }
	
	
	/// <summary>
	/// Calls functionName on the content object with one value. A null name is ignored, and the
	/// content must already exist.
	/// </summary>
	public void Set(string functionName,object pobjValue)
	{
        if (functionName != null)
        {
            m_pobjContent.SendMessage(functionName, pobjValue);
        }
		
	}
	
	void OnSliderIn()
	{
		// The collider turns on only once the box has slid in, so clicks during the slide are not
		// registered.
		base.collider.enabled = true;
		
		
		if (OnSliderInEvent != null)
		{
		    OnSliderInEvent();
		}
		
		m_pobjContent.SendMessage("OnSliderIn",SendMessageOptions.DontRequireReceiver);
	}
    
    void OnSliderOut()
    {
		UISystem.Instance.DestroyMessageBox(this.gameObject);
		
		if(m_pfunCallback != null)
		{
			m_pfunCallback(1);
		}

    }

    void OnClick()
    {
        // 减少小点击次数
        base.collider.enabled = false;

        m_pobjMessageBox.enabled = true;
        m_pobjMessageBox.to = -m_pobjMessageBox.from;
        m_pobjMessageBox.from = Vector3.zero;
        m_pobjMessageBox.Reset();
        m_pobjMessageBox.callWhenFinished = "OnSliderOut";

        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.EnterGesture);
    }
}
