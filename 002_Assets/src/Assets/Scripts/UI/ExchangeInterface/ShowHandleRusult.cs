/*
 * Builds a result list in a UIGrid from JSON with "Rewards", "Sells" and "Coins". It adds a red
 * header row and one row per reward, then the same for sells, then a coin row when coins went up,
 * then filler rows, and lays the grid out. Each row is an instance of m_objItemPrefab whose
 * StringIDLabel is filled in. Its ShowItem is pointed back at this object, so clicking any row
 * runs OnClick here. OnClick raises a guide event and destroys the whole panel. Row names are
 * prefixed "0_" for rewards, "1_" for sells, "3_" for coins and "4_" for fillers.
 */
using UnityEngine;
using LitJson;

// 扫荡完成后显示结果性质的预制体
public class ShowHandleRusult : MonoBehaviour
{
    public GameObject m_objItemPrefab;
    public UIGrid m_objGrid;

    private MuseMainInterface m_objScript;

    #region Public

    /// <summary>
    /// The script is kept only for the guide event raised in OnClick. "Rewards" and "Sells" must
    /// both be arrays, since their Count is read without checks.
    /// </summary>
    public void Init(JsonData data, MuseMainInterface script)
    {
        m_objScript = script;

        if (data["Rewards"].Count > 0)
        {
            // Header rows use a scale of 45 and item rows use 40.
            GameObject obj = (GameObject)Instantiate(m_objItemPrefab);

            StringIDLabel temp = obj.GetComponent<StringIDLabel>();

            obj.name = "0_0";
            obj.transform.parent = m_objGrid.transform;
            obj.transform.localScale = new Vector3(45, 45, 0);
            obj.transform.localPosition = new Vector3(0, 0, -2);
            // Setting stringID makes the label produce localized text. That text is read back,
            // wrapped in NGUI color tags, and written as plain text with stringID cleared, so the
            // colored string stays on the label.
            temp.stringID = "congratulationtoyou";//"恭喜获得:";
            string tempStr = "[ff0000]" + temp.text + "[-]";
            temp.stringID = string.Empty;
            temp.text = tempStr;

            obj.GetComponent<ShowItem>().Init(this.gameObject);
        }
		for (int i = 0; i < data["Rewards"].Count; i++)
		{
			GameObject obj = (GameObject)Instantiate(m_objItemPrefab);

            // Item rows are named "0_1", "0_2" and so on, after the "0_0" header.
            obj.name = "0_" + (i + 1);
			obj.transform.parent = m_objGrid.transform;
			obj.transform.localScale = new Vector3(40,40,0);
			obj.transform.localPosition = new Vector3(0,0,-2);

			StringIDLabel temp = obj.GetComponent<StringIDLabel>();

            obj.GetComponent<ShowItem>().Init(this.gameObject);

            // Chip rewards get the chip name in its color plus a red count. For example, Value "4"
            // and Num 2 give "[ff00ff]name[-] [ff0000]* 2[-]". Other chip values leave the
            // prefab's default label.
            if (data["Rewards"][i]["Type"].ToString() == "1")
            {
                if (data["Rewards"][i]["Value"].ToString() == "3")
                {
                    temp.stringID = "bluechip";
                    string tempStr = "[0000ff]" + temp.text + "[-]";
                    temp.stringID = string.Empty;
                    temp.text = tempStr + " [ff0000]* " + data["Rewards"][i]["Num"] + "[-]";
                }
                else if (data["Rewards"][i]["Value"].ToString() == "4")
                {
                    temp.stringID = "purplechip";
                    string tempStr = "[ff00ff]" + temp.text + "[-]";
                    temp.stringID = string.Empty;
                    temp.text = tempStr + " [ff0000]* " + data["Rewards"][i]["Num"] + "[-]";
                }
                else if (data["Rewards"][i]["Value"].ToString() == "5")
                {
                    temp.stringID = "goldenchip";
                    string tempStr = "[ffff11]" + temp.text + "[-]";
                    temp.stringID = string.Empty;
                    temp.text = tempStr + " [ff0000]* " + data["Rewards"][i]["Num"] + "[-]";
                }
            }
            else if (data["Rewards"][i]["Type"].ToString() == "2")
            {
                // The name color follows the rune's star value, 1 to 5. Any other star value keeps
                // black. The rune is looked up again for each comparison and for the name.
                string colorStr = "[000000]";
                if (Singleton<RuneDataBase>.Instance.GetRuneForID(data["Rewards"][i]["Value"].ToString()).Star == 1)
                {
                    colorStr = "[000000]";
                }
                else if (Singleton<RuneDataBase>.Instance.GetRuneForID(data["Rewards"][i]["Value"].ToString()).Star == 2)
                {
                    colorStr = "[1d2088]";
                }
                else if (Singleton<RuneDataBase>.Instance.GetRuneForID(data["Rewards"][i]["Value"].ToString()).Star == 3)
                {
                    colorStr = "[007130]";
                }
                else if (Singleton<RuneDataBase>.Instance.GetRuneForID(data["Rewards"][i]["Value"].ToString()).Star == 4)
                {
                    colorStr = "[eb6100]";
                }
                else if (Singleton<RuneDataBase>.Instance.GetRuneForID(data["Rewards"][i]["Value"].ToString()).Star == 5)
                {
                    colorStr = "[f39700]";
                }
                temp.text = colorStr + Singleton<RuneDataBase>.Instance.GetRuneForID(data["Rewards"][i]["Value"].ToString()).RuneName + "[-]" + " [ff0000]* " + data["Rewards"][i]["Num"] + "[-]";
            }
        }

        if (data["Sells"].Count > 0)
        {
            GameObject obj = (GameObject)Instantiate(m_objItemPrefab);

            StringIDLabel temp = obj.GetComponent<StringIDLabel>();

            obj.name = "1_0";
            obj.transform.parent = m_objGrid.transform;
            obj.transform.localScale = new Vector3(45, 45, 0);
            obj.transform.localPosition = new Vector3(0, 0, -2);
            temp.stringID = "you_sold";
            string tempStr = "[ff0000]" + temp.text + "[-]";
            temp.stringID = string.Empty;
            temp.text = tempStr;

            obj.GetComponent<ShowItem>().Init(this.gameObject);
        }
        for (int i = 0; i < data["Sells"].Count; i++)
        {
            GameObject obj = (GameObject)Instantiate(m_objItemPrefab);

            obj.name = "1_" + (i + 1);
            obj.transform.parent = m_objGrid.transform;
            obj.transform.localScale = new Vector3(40, 40, 0);
            obj.transform.localPosition = new Vector3(0, 0, -2);

            StringIDLabel temp = obj.GetComponent<StringIDLabel>();

            obj.GetComponent<ShowItem>().Init(this.gameObject);

            // An unknown sell value sets no stringID, so the row wraps whatever text the prefab
            // label already had.
            if (data["Sells"][i]["Value"].ToString() == "1")
            {
                temp.stringID = "broken_muse";
            }
            else if (data["Sells"][i]["Value"].ToString() == "2")
            {
                temp.stringID = "blank_muse";
            }
            else if (data["Sells"][i]["Value"].ToString() == "3")
            {
                temp.stringID = "weird_muse";
            }
            else if (data["Sells"][i]["Value"].ToString() == "4")
            {
                temp.stringID = "fracture_muse";
            }
            else if (data["Sells"][i]["Value"].ToString() == "5")
            {
                temp.stringID = "graffiti_muse";
            }
            string tempStr = "[000000]" + temp.text + "[-]";
            temp.stringID = string.Empty;
            temp.text = tempStr + " [ff0000]* " + data["Sells"][i]["Num"] + "[-]";
        }
		// The coin gain is the response total minus the stored coin count. For example, 1500 -
		// 1200 gives a row showing 300. This only works while UserData still holds the old count,
		// and a gain of zero or less adds no row.
		int num = int.Parse (data["Coins"].ToString()) - UserData.Instance.Info.Coins;
		if (num > 0) {
			GameObject obj = (GameObject)Instantiate (m_objItemPrefab);
			
			StringIDLabel temp = obj.GetComponent<StringIDLabel> ();

            obj.name = "3_0";
			obj.transform.parent = m_objGrid.transform;
			obj.transform.localScale = new Vector3 (45, 45, 0);
			obj.transform.localPosition = new Vector3 (0, 0, -2);
            temp.stringID = "total_get_coins";//"获得金币";
            string tempStr = "[ff0000]" + temp.text;
            temp.stringID = string.Empty;
            temp.text = tempStr + "  " + num.ToString() + "[-]";

            obj.GetComponent<ShowItem>().Init(this.gameObject);
		}

        // 在界面上添加一些空物体，改变界面的Y值
		for(int i = data["Rewards"].Count + data["Sells"].Count + 2; i <= 8; i++)
			{
				GameObject obj = (GameObject)Instantiate (m_objItemPrefab);
				
				StringIDLabel temp = obj.GetComponent<StringIDLabel> ();
				
				obj.name = "4_" + i;
				obj.transform.parent = m_objGrid.transform;
				obj.transform.localScale = new Vector3 (40, 40, 0);
				obj.transform.localPosition = new Vector3 (0, 0, -2);

            obj.GetComponent<ShowItem>().Init(this.gameObject);
		    }
        

        // Called once, after every row is parented, so the grid lays out the full list.
        m_objGrid.Reposition();
    }

    private void OnClick()
    {
        // Raised before Destroy, using the script stored by Init.
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.ClickMuseHandleResult, m_objScript.m_objWrapper);
        Destroy(this.gameObject);
    }
    #endregion
}
