/*
 * Runs the rune collection screen, showing every rune whose property is 1 to 4 and marking the
 * ones the player owns. OnLoad links the four per-property lists into m_objRunes and requests the
 * owned rune ids. The reply builds one RuneElement per rune from RuneDataBase and files it by
 * property. Each of the four click handlers flips its property's flag and its rows' active state,
 * re-lays the grid and resets the scroll on the next tick. Update tints a background grey while
 * its flag is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu_Runes : MonoBehaviour
{
	public GameObject m_objElementPrefab;
    public UIGrid m_objGrids;
    public UISprite m_uiSpriteBackground1;
    public UISprite m_uiSpriteBackground2;
    public UISprite m_uiSpriteBackground3;
    public UISprite m_uiSpriteBackground4;
   
    /// <summary>
    /// Flags start false, and each click flips a flag together with its rows' active state, so a
    /// flag and its group change in step.
    /// </summary>
    private bool m_bChangeColor1 = false;
    private bool m_bChangeColor2 = false;
    private bool m_bChangeColor3 = false;
    private bool m_bChangeColor4 = false;
    
    // 1: Ground 2: Water 3: Wind 4: Hot
    private List<GameObject> m_objWater = new List<GameObject>();
    private List<GameObject> m_objHot = new List<GameObject>();
    private List<GameObject> m_objWind = new List<GameObject>();
    private List<GameObject> m_objGround = new List<GameObject>();
    /// <summary>
    /// Indexed by property minus 1, so property "1" goes to m_objGround and "4" to m_objHot; OnLoad
    /// fills it before any use.
    /// </summary>
    private List<GameObject>[] m_objRunes = new List<GameObject>[4];

	void OnLoad(UISystem.LoadOperation op)
	{
        m_objRunes[0] = m_objGround;
        m_objRunes[1] = m_objWater;
        m_objRunes[2] = m_objWind ;
        m_objRunes[3] = m_objHot;

        op.bInLoading = true;

        HttpClient.Instance.Request("rune.php?do=GetUserRuneIds", null, OnAckGetUserRuneIds);
    }

    void OnAckGetUserRuneIds(Response res)
    {
        // Loading is cleared before the result is checked, so both the failure and success paths
        // remove it.
        UISystem.Instance.OnLoadOK(gameObject);

        if (res.NetError || !res.Success)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }

        // The dictionary works as a set: only its keys matter, values stay null, and duplicate ids
        // simply overwrite.
        Dictionary<string, string> result = new Dictionary<string, string>(res.Data["RuneIds"].Count);
        for (int i = 0; i < res.Data["RuneIds"].Count; i++)
        {
            result[res.Data["RuneIds"][i].ToString()] = null;
        }

        RuneInfo[] runes = Singleton<RuneDataBase>.Instance.GetRunes(RuneMask.All);

        for (int i = 0; i < runes.Length; i++)
        {
            // runesArray只顯示條件為camp存在(有陣營者)，目前camp的range為1~4分別對應rune的property
            if ((int.Parse(runes[i].Property) < 1
                || int.Parse(runes[i].Property) > 4))
            {
                continue;
            }
            
            GameObject obj = Instantiate(m_objElementPrefab) as GameObject;
            obj.transform.parent = m_objGrids.gameObject.transform;
            obj.transform.localPosition = new Vector3(0, 0, 0);
            obj.transform.localScale = Vector3.one;

            // 將idex 改成property_star_runeId(10個0)排版，比較不會亂掉
            string id = int.Parse(runes[i].RuneId).ToString("0000000000");
            obj.name = runes[i].Property + "_" + runes[i].Star + "_" + id;

            obj.GetComponent<RuneElement>().Init(runes[i]);
            // Ownership is whether the id returned by the server is in the set built above.
            obj.GetComponent<RuneElement>().Active(runes[i], result.ContainsKey(runes[i].RuneId));

            // 依陣營分類
			m_objRunes[int.Parse(runes[i].Property) - 1].Add(obj);
		}

		// The grid is laid out once, after all rows exist.
		m_objGrids.Reposition();
    }
   
	void Back()
	{
		// Resets the draggable panel that holds the grid; the click handlers call this one tick
		// after repositioning.
		m_objGrids.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
	}

	void Update()
	{
        if (m_bChangeColor1)
        {
            // A pressed filter shows its background at half brightness and restores white when
            // released.
            m_uiSpriteBackground1.color = new Color(0.5f, 0.5f, 0.5f);
        }
        else
        {
            m_uiSpriteBackground1.color = new Color(1f, 1f, 1f);
        }


        if (m_bChangeColor2)
        {
            m_uiSpriteBackground2.color = new Color(0.5f, 0.5f, 0.5f);
        }
        else
        {
            m_uiSpriteBackground2.color = new Color(1f, 1f, 1f);
        }

        if (m_bChangeColor3)
        {
            m_uiSpriteBackground3.color = new Color(0.5f, 0.5f, 0.5f);
        }
        else
        {
            m_uiSpriteBackground3.color = new Color(1f, 1f, 1f);
        }

        if (m_bChangeColor4)
        {
            m_uiSpriteBackground4.color = new Color(0.5f, 0.5f, 0.5f);
        }
        else
        {
            m_uiSpriteBackground4.color = new Color(1f, 1f, 1f);
        }
    }

	void OnBackButton()
	{
        // Every row in the four lists is destroyed before the menu goes back.
        for (int i = 0; i < m_objRunes.Length; i++)
        {
            for (int j = 0; j < m_objRunes[i].Count; j++)
            {
                DestroyObject(m_objRunes[i][j]);
            }
        }
            
		UISystem.Instance.Backward (gameObject);
    }

 	void OnClickHot()
	{
        if (m_bChangeColor4)
        {
            m_bChangeColor4 = false;
        }
        else
        {
            m_bChangeColor4 = true;
        }

        // Each hot row's active state is flipped on its own, so the group toggles between shown
        // and hidden.
        for (int i = 0; i < m_objHot.Count; i++)
        {
            if (m_objHot[i].activeSelf)
            {
                m_objHot[i].SetActive(false);
            }
            else
            {
                m_objHot[i].SetActive(true);
            }
        }

        m_objGrids.Reposition();
        // The grid is re-laid now, and the scroll reset through Back runs on the next tick.
        GameClient.Instance.NextTick(new Callback(Back));
	}

	void OnClickGround()
	{
        if (m_bChangeColor1)
        {
            m_bChangeColor1 = false;
        }
        else
        {
            m_bChangeColor1 = true;
        }

        for (int i = 0; i < m_objGround.Count; i++)
        {
            if (m_objGround[i].activeSelf)
            {
                m_objGround[i].SetActive(false);
            }
            else
            {
                m_objGround[i].SetActive(true);
            }
        }

        m_objGrids.Reposition();
        GameClient.Instance.NextTick(new Callback(Back));
	}

	void OnClickWind()
	{
        if (m_bChangeColor3)
        {
            m_bChangeColor3 = false;
        }
        else
        {
            m_bChangeColor3 = true;
        }

        for (int i = 0; i < m_objWind.Count; i++)
        {
            if (m_objWind[i].activeSelf)
            {
                m_objWind[i].SetActive(false);
            }
            else
            {
                m_objWind[i].SetActive(true);
            }
        }

        m_objGrids.Reposition();
        GameClient.Instance.NextTick(new Callback(Back));
    }

	void OnClickWater()
	{
        if (m_bChangeColor2)
        {
            m_bChangeColor2 = false;
        }
        else
        {
            m_bChangeColor2 = true;
        }

        for (int i = 0; i < m_objWater.Count; i++)
        {
            if (m_objWater[i].activeSelf)
            {
                m_objWater[i].SetActive(false);
            }
            else
            {
                m_objWater[i].SetActive(true);
            }
        }

        m_objGrids.Reposition();
        GameClient.Instance.NextTick(new Callback(Back));
    }

}
