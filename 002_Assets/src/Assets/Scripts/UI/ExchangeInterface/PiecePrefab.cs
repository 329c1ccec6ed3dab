/*
 * Fills one reward entry from a JSON object with "Type" and "Value" fields: type "1" shows a chip
 * sprite and a localized chip name, type "2" loads a rune icon and labels it from the rune
 * database, and type "3" shows a waste sprite and a localized waste name. Init only turns the
 * matching widget on and never hides the other one. Clear turns both widgets off and empties the
 * label, so a reused instance should be cleared before each Init to avoid showing leftovers.
 */
using UnityEngine;
using LitJson;

public class piecePrefab : MonoBehaviour
{
    public UISprite m_objWaste;
    public UITexture m_objRune;
    public StringIDLabel m_strLabelName;

    private MuseMainInterface m_objScript;

    /// <summary>
    /// Every field is matched by its ToString text. A "Type" outside "1" to "3" changes nothing
    /// except the label width and the stored script.
    /// </summary>
    public void Init(JsonData data, MuseMainInterface script)
        {
            m_objScript = script;

            m_strLabelName.lineWidth = 150;
            // A chip "Value" other than "3", "4" or "5" still activates the sprite, which keeps
            // whatever spriteName it had before.
            if(data["Type"].ToString() == "1")
                {
                    if(data["Value"].ToString() == "3")		//蓝币
					{
                        m_objWaste.spriteName = "piece_3";
                        m_strLabelName.stringID = "bluechip";
                    }else if(data["Value"].ToString() == "4")	//紫币
					{
                        m_objWaste.spriteName = "piece_4";
                        m_strLabelName.stringID = "purplechip";
                    }else if(data["Value"].ToString() == "5")	//皇冠币
					{
                        m_objWaste.spriteName = "piece_5";
                        m_strLabelName.stringID = "goldenchip";
                    }

                    m_objWaste.gameObject.SetActive(true);
                    // Only chip entries raise this guide event, and it reads m_objWrapper from the
                    // script passed to Init.
                    Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.GetPiece, m_objScript.m_objWrapper);
                }else if(data["Type"].ToString() == "2")	//卡牌
				{
                    // The texture is assigned in the load callback, which may run after Init
                    // returns, while the widget is shown right away.
                    ResourceSystem.Load(Common.GetRuneIconPath(data["Value"].ToString()), (asset) =>
                    {
                        m_objRune.mainTexture = asset as Texture;
                    });
                    m_objRune.gameObject.SetActive(true);

                    // Only rune IDs 1 through 53 get a name and star color. Other IDs show the
                    // icon with the label left as it was. A non-numeric value throws here, after
                    // the icon load has already started.
                    if (int.Parse(data["Value"].ToString()) > 0
                        && int.Parse(data["Value"].ToString()) < 54)
					{
                        RuneInfo tempInfo = Singleton<RuneDataBase>.Instance.GetRuneForID(data["Value"].ToString());
                        m_strLabelName.text = tempInfo.RuneName;
                        m_strLabelName.color = tempInfo.StarColor;
                        print(data["Value"].ToString());
                    }
                    
                    
                }else if(data["Type"].ToString() == "3")	//废品
				{
                    // Waste values "1" to "5" map to sprites "waste_1" to "waste_5". An unknown
                    // value still activates the sprite with its old name.
                    if(data["Value"].ToString() == "1")		//破损的缪斯
					{
                        m_objWaste.spriteName = "waste_1";
                        m_strLabelName.stringID = "broken_muse";
                    }else if(data["Value"].ToString() == "2")	//没填词缪斯
					{
                        m_objWaste.spriteName = "waste_2";
                        m_strLabelName.stringID = "blank_muse";
                    }else if(data["Value"].ToString() == "3")	//卖不出去的缪斯
					{
                        m_objWaste.spriteName = "waste_3";
                        m_strLabelName.stringID = "weird_muse";
                    }else if(data["Value"].ToString() == "4")	//凌乱的缪斯
					{
                        m_objWaste.spriteName = "waste_4";
                        m_strLabelName.stringID = "fracture_muse";
                    }else if(data["Value"].ToString() == "5")	//涂鸦的缪斯
					{
                        m_objWaste.spriteName = "waste_5";
                        m_strLabelName.stringID = "graffiti_muse";
                    }
                    m_objWaste.gameObject.SetActive(true);
                }
                
        }
    //隐藏当前的Texture和UISprite类控件，防止使用预制体时被复用时界面错乱
    public void Clear()
    {
        m_objWaste.gameObject.SetActive(false);
        m_objRune.gameObject.SetActive(false);
        // Both fields are reset because rune entries write text directly while chip and waste
        // entries set stringID.
        m_strLabelName.stringID = string.Empty;
        m_strLabelName.text = string.Empty;
    }
}
