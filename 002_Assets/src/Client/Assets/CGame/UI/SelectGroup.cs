/*
 * A MessageBox popup that lists choices in a grid and reports the chosen id. AddElement clones the
 * element template under the grid and links each copy back to this group. setSelectElement scrolls
 * the panel to a matching entry and remembers its id. A click on the centred entry's text reaches
 * OnSelectGroupClickElement through SendMessageUpwards, which feeds the callback stored by
 * ShowGroup and the base callback before destroying the box. Cancel reports the remembered id and
 * zero instead.
 */
using UnityEngine;

public class SelectGroup : MessageBox
{
    

    const string m_cstrPrefabSelf = "GUI/CardGroup/SelectGroup";
    public delegate void OnClickElement(int id);

    public GameObject m_objElement;
    public UIGrid m_ParentGrid;
    public UIDraggablePanel m_Draggablepanel;
    public GameObject[] buttonTag = new GameObject[1];
    public OnClickElement m_onClickCallBack;

    private int m_n32SelectID;
    public MonoBehaviour target;

    /// <summary>
    /// Sets the copy's parent, a z of -1 and unit scale, then its id and text; the grid is only
    /// repositioned in setSelectElement.
    /// </summary>
    public void AddElement(string txt, int id)
    {
        GameObject newElement = Instantiate(m_objElement) as GameObject;

        newElement.transform.parent = m_ParentGrid.transform;
        newElement.transform.localPosition = new Vector3(0, 0, -1);
        newElement.transform.localScale = Vector3.one;

        SelectGroupElement element = newElement.GetComponent<SelectGroupElement>();
        element.m_SelectGroup = this;
        element.SetTxt(id, txt);

        //长文本偏移
        if(GameClient.Instance.m_strLanguage == "en")
        {
            // Only buttonTag[0] is moved, and the same position is set again for every added
            // element.
            buttonTag[0].transform.localPosition = new Vector3(-228.9f, 1.5f, -4);
        }
    }

    /// <summary>
    /// Reposition is forced first so the layout is current; the scroll assumes child i sits i rows
    /// down, e.g. i = 2 with cellHeight 60 moves 120 units. If no child matches, nothing changes.
    /// </summary>
    public void setSelectElement(int id)
    {
        m_ParentGrid.repositionNow = true;
        m_ParentGrid.Reposition();

        for (int i = 0; i < m_ParentGrid.transform.childCount; ++i)
        {
            SelectGroupElement element = m_ParentGrid.transform.GetChild(i).GetComponent<SelectGroupElement>();

            if (element != null && element.ID == id)
            {
                m_n32SelectID = id;
				m_Draggablepanel.MoveRelative(new Vector3(0.0f,  m_ParentGrid.cellHeight * i, 0.0f));
				break;
            }
        }
    }
    public void EnableSelfReset()
    {
        if (target != null)
        {
            target.enabled = true;
        }
    }

    /// <summary>
    /// The callback is stored before the object is activated.
    /// </summary>
    public void ShowGroup(OnClickElement callback)
    {
        m_onClickCallBack = callback;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// The base callback gets id plus two, e.g. 3 becomes 5, which keeps it apart from the 0 sent
    /// by Cancel; destruction comes after both calls.
    /// </summary>
    public void OnSelectGroupClickElement(int id)
    {
        if(m_onClickCallBack != null)
        {
            m_onClickCallBack(id);
        }
       
        if(m_pfunCallback != null)
        {
            m_pfunCallback(id + 2);
        }
        
        UISystem.Instance.DestroyMessageBox(gameObject);
    }

    /// <summary>
    /// The box is destroyed first; the click callback gets the id last set by setSelectElement, or
    /// 0 if none was set, and clearing m_pfunCallback stops a later call here from reaching it.
    /// </summary>
    public override void Cancel(bool bDestroy)
    {
        UISystem.Instance.DestroyMessageBox(gameObject);
        if (m_onClickCallBack != null)
        {
            m_onClickCallBack(m_n32SelectID);
        }
        if (m_pfunCallback != null)
        {
            m_pfunCallback(0);
        }

        m_pfunCallback = null;
    }

    /// <summary>
    /// Closes without calling either callback.
    /// </summary>
    public void OnClose()
    {
        UISystem.Instance.DestroyMessageBox(gameObject);
    }
}

/// <summary>
/// Holds the id of one row; SetTxt relies on the label found in Awake.
/// </summary>
public class SelectGroupElement : MonoBehaviour
{
    private StringIDLabel m_uilabTxt;
    private int m_n32ID;
    public SelectGroup m_SelectGroup;
    public int ID
    {
        get { return m_n32ID; }
    }

    void Awake()
    {
        m_uilabTxt = gameObject.GetComponentInChildren<StringIDLabel>();
    }

    public void SetTxt(int id,string txt)
    {
        m_n32ID = id;
        m_uilabTxt.stringID = txt;
    }

    /// <summary>
    /// A press on any row re-enables the group's target behaviour.
    /// </summary>
    void OnPress(bool pressed)
    {
        if (pressed == true)
        {
            m_SelectGroup.EnableSelfReset();
        }
    }
}

/// <summary>
/// Lives on a child of a SelectGroupElement and reads the row id from that parent.
/// </summary>
public class SelectGroupElementTxt : MonoBehaviour
{
    private StringIDLabel m_uilabTxt;
    private SelectGroupElement m_SelectGroupElement;
    private int m_n32ID;
    public  SelectGroup m_SelectGroup;
    public int ID
    {
        get { return m_n32ID; }
    }

    void Awake()
    {
        m_SelectGroupElement = transform.parent.GetComponent<SelectGroupElement>();
        m_uilabTxt = gameObject.GetComponent<StringIDLabel>();
    }

    void OnClick()
    {
       
        // Assumes text, row, then centring container in the hierarchy.
        UICenterOnChild DragPanel = transform.parent.parent.GetComponent<UICenterOnChild>();
	
		// A click is ignored unless this row is the centred one.
		if (DragPanel != null && DragPanel.centeredObject == transform.parent.gameObject)
		{
            // RequireReceiver makes Unity log an error when no ancestor handles the message.
            SendMessageUpwards("OnSelectGroupClickElement", m_SelectGroupElement.ID, SendMessageOptions.RequireReceiver);
		}
    }

    void OnPress(bool pressed)
    {
        if (pressed == true)
        {
            m_SelectGroupElement.m_SelectGroup.EnableSelfReset();
        }
    }
}
