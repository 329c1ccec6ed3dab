/*
 * Shows one rune in the exchange list. Init fills in the name, description, a chip-cost line
 * formatted with the fragment count, a frame sprite chosen by property, a star sprite and an icon
 * loaded asynchronously. Clicking the rune passes this panel to the ExChangeInterface component on
 * the object given to Init. Active and Cancel show and hide the selection marker. Update resizes
 * the description width every frame from the background scale and the panel position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class runeInfoPanel : MonoBehaviour
{
    private string m_strRuneId;
    public UITexture m_objRuneTex;
    public UILabel m_LabelRuneName;
    public StringIDLabel m_LabelContent;
    public StringIDLabel m_strLabelCondition;
    public GameObject m_objBackground;
    public GameObject m_objSelectIcon;
	public UISprite m_usRuneBk,m_usQuality; 

    private GameObject m_objExChangeInterface;
    /// <summary>
    /// Upper bound for the star sprite. For example, a star value of 7 still uses "card_star_5".
    /// </summary>
    private int maxStarNum = 5;

	private static Dictionary<string,int> bap;

    #region Public
    public string GetRuneId()
    {
        return m_strRuneId;
    }

    /// <summary>
    /// Returns false for star values other than 3, 4 and 5. By then the name, color and description
    /// are already written, but the cost line, frame, star sprite and icon are not.
    /// </summary>
    public bool Init(RuneInfo info, GameObject exChangeInterface)
    {
        // For English, the condition label is moved and resized before its text is set.
        if(GameClient.Instance.m_strLanguage == "en")
            {
            m_strLabelCondition.transform.localPosition = new Vector3(-110.4f, -45, -4);
            m_strLabelCondition.FontSize = new Vector2(25, 25);
            }
        m_objExChangeInterface = exChangeInterface;

        m_strRuneId = info.RuneId;
        m_LabelRuneName.text = info.RuneName;
        m_LabelRuneName.color = info.StarColor;
        m_LabelContent.text = info.Condition;
        // The fragment count fills the "$0" slot of whichever cost string ID the switch picks. It
        // is applied by Format only after that ID is set.
        string[] args = new string[] { info.Fragment };
        switch (info.Star)
        {
            case 3:
                m_strLabelCondition.stringID = "need_bluechip_num$0";
                break;
            case 4:
                m_strLabelCondition.stringID = "need_purplechip_num$0";
                break;
            case 5:
                m_strLabelCondition.stringID = "need_goldenchip_num$0";
                break;
            default:
                DebugLog.Log("muse, rune star is error");
                return false;
        }
        m_strLabelCondition.Format(args);
        setProperty(info.Property);
        setQuality(info.Star);

        ResourceSystem.Load(Common.GetRuneIconPath(info.RuneId.ToString()), (asset) =>
        {
            m_objRuneTex.mainTexture = asset as Texture;
        });
        // The cost color is chosen from the sprite name that setQuality just wrote, so this block
        // must stay after that call. For example, star 4 gives "card_star_4", which matches the
        // "4" branch.
        if (m_usQuality.spriteName.Contains("3"))
        {
            m_strLabelCondition.color = new Color(0, 255, 255, 255);
        }
        else if (m_usQuality.spriteName.Contains("4"))
        {
            m_strLabelCondition.color = new Color(203, 0, 255, 255);
        }
        else if (m_usQuality.spriteName.Contains("5"))
        {
            m_strLabelCondition.color = new Color(255, 247, 0, 255);
        }
        return true;
    }
    #endregion




    #region Private
	///设置卡牌品质
    private void setQuality(int starNum)
    {
        int quality = starNum > maxStarNum ? maxStarNum : starNum;
        m_usQuality.spriteName = "card_star_"+quality;
    }
	private void setProperty(string property){
        // A property outside "1" to "4" leaves the frame sprite unchanged.
        switch (property)
        {
            case "1":
                m_usRuneBk.spriteName = "fuwen_kuang_purple";
                break;
            case "2":
                m_usRuneBk.spriteName = "fuwen_kuang_blue";
                break;
            case "3":
                m_usRuneBk.spriteName = "fuwen_kuang_green";
                break;
            case "4":
                m_usRuneBk.spriteName = "fuwen_kuang_red";
                break;
        } 
    }
	
    private void Update()
    {
        // For example, a background x scale of 800 and a panel x of 100 give a width of 800 - 100
        // - 220 = 480.
        m_LabelContent.lineWidth = (int)(m_objBackground.transform.localScale.x - gameObject.transform.localPosition.x - 220);
    }

    private void OnClickRune()
    {
        // The component is looked up on each click, so Init must have stored the interface object
        // first.
        m_objExChangeInterface.GetComponent<ExChangeInterface>().SelectRune(this);
    }

    public void Cancel()
    {
        m_objSelectIcon.SetActive(false);
    }

    public void Active()
    {
        m_objSelectIcon.SetActive(true);
    }

    public void OnClickRuneInfo()
    {
        // Uses the ID stored by Init. Before Init, it is null.
        IxleniaCardDetails.CreateBaseRuneID(m_strRuneId);
    }
    #endregion
}
