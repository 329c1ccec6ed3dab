/*
 * Runs the dungeon entry screen. Each GetUserDungeon reply resets the buttons and shows the
 * current and next floors. It also moves the avatar and paints a ten-segment progress bar of floor
 * groups. Sweep asks the server for a raid, stores the reply, hides the floor view and starts the
 * AniFloor prefab with the buttons locked. When that animation calls AniOver, the stored sweep
 * result is shown and dungeon state is fetched again. The stored floor string goes to the ranking
 * screen.
 */
using UnityEngine;
using System;
using LitJson;

public class DungeonMain : MonoBehaviour
{
    public UIButton m_objBtnSweep;
    public UIButton m_objBtnBattle;
    public UIButton m_objBtnHistory;

    public UILabel m_labelCurFloor;

    public UISprite[] m_objFloors = new UISprite[10];

    public StringIDLabel m_strlabel1;
    public StringIDLabel m_strlabel2;

    public UITexture m_uiTexBK;

    public UISprite m_spritePerson;

    public GameObject m_PersonParent1;
    public GameObject m_PersonParent2;

    /// <summary>
    /// Floor shown to the ranking screen: the stored layer, with 100 and 99 kept as is.
    /// </summary>
    string m_strFloor;

    public UISprite m_spriteIndex;
    /// <summary>
    /// Running sweep animation. OnUserDungeon destroys it if one is still present, and AniOver
    /// drops the reference after the animation has destroyed itself.
    /// </summary>
    GameObject m_AniFloor;
    public GameObject m_objFloorInfo;
    public UITexture m_texFloor;

    public GameObject m_AniFloorPrefab;
    public GameObject m_objShowSweepRusultPrefab;

    /// <summary>
    /// Sweep reply kept until AniOver passes it to ShowSweepResult.
    /// </summary>
    JsonData m_JsSweep;

    void OnLoad(UISystem.LoadOperation op)
    {
        op.bInLoading = true;
        HttpClient.Instance.Request("dungeon.php?do=GetUserDungeon", null, OnUserDungeon);
    }



    void OnUserDungeon(Response res)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);

        if (res.NetError || !res.Success)
        {
			
            UISystem.Instance.Backward(this.gameObject);
            return;
        }

        // Any reply brings back the floor view and unlocks the buttons that a sweep had locked.
        if(m_AniFloor!=null)
        {
            GameObject.Destroy(m_AniFloor);
            m_AniFloor = null;
        }
        m_objFloorInfo.SetActive(true);
        m_texFloor.gameObject.SetActive(true);

        m_objBtnBattle.GetComponent<BoxCollider>().enabled = true;
        m_objBtnHistory.GetComponent<BoxCollider>().enabled = true;
        m_objBtnSweep.GetComponent<BoxCollider>().enabled = true;

        // Sweep replaces Battle only when RaidsLayer is above 0 and RaidsStatus is "0".
        if (Int32.Parse(res.Data["UserDungeon"]["RaidsLayer"].ToString()) > 0 && res.Data["UserDungeon"]["RaidsStatus"].ToString()=="0")
        {
            m_objBtnSweep.gameObject.SetActive(true);
            m_objBtnBattle.gameObject.SetActive(false);
        }
        else
        {
            m_objBtnSweep.gameObject.SetActive(false);
            m_objBtnBattle.gameObject.SetActive(true);
        }
        int n32layer = Int32.Parse(res.Data["UserDungeon"]["CurrentLayer"].ToString());



        // Later checks override earlier ones. VIP 5 gets VIP4, VIP 8 gets VIP7, VIP 10 gets VIP10,
        // and VIP 3 or lower keeps the current sprite.
        if (UserSettings.ShowVIPAvatar)
        {
            if (Int32.Parse(UserData.Instance.Info.VipLevel) > 3)
            {
                m_spritePerson.spriteName = "VIP4";
            }

            if (Int32.Parse(UserData.Instance.Info.VipLevel) > 6)
            {
                m_spritePerson.spriteName = "VIP7";
            }

            if (Int32.Parse(UserData.Instance.Info.VipLevel) == 10)
            {
                m_spritePerson.spriteName = "VIP10";
            }
        }


        if (n32layer == 100)
        {
            m_labelCurFloor.text = "100";
            string[] str = new string[1];
            str[0] = "100";
            m_strlabel1.Format(str);
            m_strlabel2.transform.parent.gameObject.SetActive(false);
            m_strFloor = "100";
        }
        else if(n32layer == 99)
        {
            n32layer++;
            m_labelCurFloor.text = n32layer.ToString();
            string[] str = new string[1];
            str[0] = m_labelCurFloor.text;
            m_strlabel1.Format(str);
            m_strlabel2.transform.parent.gameObject.SetActive(false);

            m_spritePerson.transform.parent = m_PersonParent1.transform;
            m_spritePerson.transform.localPosition = new Vector3(0f,0f,-2f);

            n32layer--;
            m_strFloor = "99";
        }
        else
        {
            // For example, stored 42 gives m_strFloor "42", a current label of 43 and a next label
            // of 44.
            m_strFloor = n32layer.ToString();
            n32layer++;
            m_labelCurFloor.text = n32layer.ToString();
            string[] str = new string[1];
            str[0] = m_labelCurFloor.text;
            m_strlabel1.Format(str);
            str[0] = (n32layer+1).ToString();
            m_strlabel2.Format(str);

            m_spritePerson.transform.parent = m_PersonParent1.transform;
            m_spritePerson.transform.localPosition = new Vector3(0f,0f,-2f);
        }
        // Each bar segment covers ten floors. With 43, n32Index is 4: segments 0 to 4 get "002",
        // the marker sits on segment 4, and 5 to 9 get "004". With 100, n32Index is 10 and fills
        // the ten entries, so the marker stays hidden.
        int n32Index = (n32layer) / 10;

        m_spriteIndex.gameObject.SetActive(false);
        for (int i = 0; i < n32Index; i++)
        {
            m_objFloors[i].spriteName = "002";
        }

        if (n32Index != m_objFloors.Length)
        {
            m_objFloors[n32Index].spriteName = "002";
            m_spriteIndex.gameObject.SetActive(true);
            m_spriteIndex.transform.localPosition = new Vector3(m_spriteIndex.transform.localPosition.x, m_objFloors[n32Index].transform.localPosition.y);
        }
        for (int i = n32Index+1; i < 10; i++)
        {
            m_objFloors[i].spriteName = "004";
        }
    }

    void OnRefresh()
    {
        UISystem.Instance.ShowLoading(this.gameObject);
        HttpClient.Instance.Request("dungeon.php?do=GetUserDungeon", null, OnUserDungeon);
    }

    void OnClickBattle()
    {
        // English players get a separate battle layout.
        if (GameClient.Instance.m_strLanguage == "en")
        {
            UISystem.Instance.CreateLayer("Arena/Dungeon/BattleMain_en", null);
        }
        else
        {
            UISystem.Instance.CreateLayer("Arena/Dungeon/BattleMain", null);
        }
    }

    void OnClickSweep()
    {
        HttpClient.Instance.Request("dungeon.php?do=Sweep", null, OnGetSweep);
        UISystem.Instance.ShowLoading(this.gameObject);
    }

    void OnGetSweep(Response res)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);

        if (res.NetError || !res.Success)
        {
            return;
        }

        m_JsSweep = res.Data;

        m_objFloorInfo.SetActive(false);
        m_texFloor.gameObject.SetActive(false);
        // The animation is placed under the floor texture's parent. AniFloor looks two levels up
        // from itself for this component.
        m_AniFloor = GameObject.Instantiate(m_AniFloorPrefab) as GameObject;
        m_AniFloor.transform.parent = m_texFloor.transform.parent;
        m_AniFloor.transform.localScale = Vector3.one;
        m_AniFloor.transform.localPosition = new Vector3(0f,0f,0f);

        // The buttons stay locked until OnUserDungeon runs after AniOver or after a refresh.
        m_objBtnBattle.GetComponent<BoxCollider>().enabled = false;
        m_objBtnHistory.GetComponent<BoxCollider>().enabled = false;
        m_objBtnSweep.GetComponent<BoxCollider>().enabled = false;
    }

    public void AniOver()
    {
        if (m_AniFloor != null)
        {
            m_AniFloor = null;
        }
        
        m_objFloorInfo.SetActive(true);
        m_texFloor.gameObject.SetActive(true);

        GameObject obj = GameObject.Instantiate(m_objShowSweepRusultPrefab) as GameObject;
        obj.transform.parent = this.gameObject.transform;
        obj.transform.localScale = Vector3.one;
        // The result panel is placed at z -100 so it draws in front of the floor view.
        obj.transform.localPosition = new Vector3(0f, 0f, -100f);
        obj.GetComponent<ShowSweepResult>().Init(m_JsSweep);

        HttpClient.Instance.Request("dungeon.php?do=GetUserDungeon", null, OnUserDungeon);
        UISystem.Instance.ShowLoading(this.gameObject);
    }

    void OnClickReturn()
    {
        UISystem.Instance.Backward(this.gameObject);
    }

    void OnClickRank()
    {

        UISystem.Instance.CreateLayer("Arena/Dungeon/TodayRank",
            layer =>
            {
                layer.GetComponent<DungeonTodayRank>().SetFloor(m_strFloor);
            });
        
    }
    void OnClickHelp()
    {
        ResourceSystem.Load("GUI/CommonWindows/HelpInfoUI", (UnityEngine.Object prefab) =>
        {
            GameObject obj = GameObject.Instantiate(prefab) as GameObject;

            // 29 selects the help page for this screen.
            obj.GetComponent<HelpInfoUI>().Init(29);

            obj.transform.parent = this.gameObject.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = new Vector3(0f, 0f, -500f);
        });
    }
}
