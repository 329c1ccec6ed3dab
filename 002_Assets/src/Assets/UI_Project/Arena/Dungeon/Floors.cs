/*
 * Draws one floor row in the dungeon battle list. Each row shows the floor number, its condition
 * and whether it is finished. The floor right after the player's current layer is greyed and, the
 * first time, selected. A click reports the floor through the callback passed to Init. Then Cancel
 * is broadcast under the list parent, so only this row stays highlighted.
 */
using UnityEngine;
using LitJson;

public class Floors : MonoBehaviour {

    public StringIDLabel m_IDlabelFloor;

    public StringIDLabel m_IDlabelCondition;
    public UILabel m_labelCondition;

    public UISprite m_sprite0;
    public UISprite m_sprite1;

    public StringIDLabel m_labelFinish;
    public StringIDLabel m_labelNotFinish;

    int m_n32Index = 0;

    public UISprite m_spriteSelect;

    public delegate void Select(int layer);
    /// <summary>
    /// Called with this row's floor number on click; DungeonBattle passes its SetLayer.
    /// </summary>
    Select m_select;

    /// <summary>
    /// The auto-selection of the next floor happens only once for this row object.
    /// </summary>
    bool m_first = true;

    /// <summary>
    /// Rows with condition data show the server's Content text; the other overload shows the
    /// localized condition label.
    /// </summary>
    public void Init(JsonData d,int i,bool flag, Select callback, int maxLayer)
    {
        m_select = callback;
        m_n32Index = i;
        m_IDlabelCondition.gameObject.SetActive(false);
        m_labelCondition.gameObject.SetActive(true);

        m_labelCondition.text = d["Content"].ToString();

        m_spriteSelect.gameObject.SetActive(false);
        inner(i, flag, maxLayer);
    }

    public void Init(int i, bool flag, Select callback, int maxLayer)
    {
        m_select = callback;
        m_n32Index = i;
        m_IDlabelCondition.gameObject.SetActive(true);
        m_labelCondition.gameObject.SetActive(false);
        m_spriteSelect.gameObject.SetActive(false);
        inner(i, flag, maxLayer);
    }

    
    void inner(int i, bool flag, int maxLayer)
    {
        string[] strs = new string[1];
        strs[0] = i.ToString();
        m_IDlabelFloor.Format(strs);

        if (flag)
        {
            m_sprite0.spriteName = "yellow_short";
            m_sprite1.spriteName = "green_scroll";
            m_labelFinish.gameObject.SetActive(true);
            m_labelNotFinish.gameObject.SetActive(false);
        }
        else
        {
            m_sprite0.spriteName = "gray_short";
            m_sprite1.spriteName = "gray_scroll";
            m_labelFinish.gameObject.SetActive(false);
            m_labelNotFinish.gameObject.SetActive(true);
        }

        // At layer 100 no floor is next. Otherwise, with layer 41, floor 42 is greyed and has its
        // finished label hidden whatever the flag says.
        if(maxLayer == 100)
        {

        }
        else if(m_n32Index == maxLayer + 1)
        {
            if (m_first)
            {
                m_first = false;
                m_spriteSelect.gameObject.SetActive(true);
            }
            
            m_labelFinish.gameObject.SetActive(false);
            m_sprite0.spriteName = "gray_short";
            m_sprite1.spriteName = "gray_scroll";
        }
    }

    void OnClickFloor()
    {
        m_select(m_n32Index);

        // Cancel reaches this row too, so the highlight must be turned on after the broadcast.
        transform.parent.gameObject.BroadcastMessage("Cancel", SendMessageOptions.DontRequireReceiver);

        m_spriteSelect.gameObject.SetActive(true);
    }
    /// <summary>
    /// Highlights this row without calling the callback; used to restore a target that has already
    /// been chosen.
    /// </summary>
    public void Setlayer()
    {
        transform.parent.gameObject.BroadcastMessage("Cancel", SendMessageOptions.DontRequireReceiver);

        m_spriteSelect.gameObject.SetActive(true);
    }

    void Cancel()
    {

        m_spriteSelect.gameObject.SetActive(false);
    }
}
