/*
 * Runs the rune-exchange screen: it lists blue, purple and golden runes in a scrolling column,
 * shows the player's fragment counts and sends the chosen rune to the server for exchange. OnLoad
 * requests the counts, sorts the runes and builds a pool of ten row panels. Update then recycles
 * those rows as the panel scrolls. The selected rune is stored as an id string rather than as a
 * row, because rows are reused for different runes. Clicking a row calls SelectRune, and the
 * Exchange button posts the selected id; after a successful exchange the counts are requested
 * again.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class ExChangeInterface : MonoBehaviour
{
    public UIGrid m_objGrids;
    public GameObject m_objRuneInfoPanelPrefab;
    public StringIDLabel m_strLabel1;
    public StringIDLabel m_strLabel2;
    public StringIDLabel m_strLabel3;

    /// <summary>
    /// Runes in display order, grouped by Property "1" through "4" and kept in database order
    /// within each group; an Item's index points into this array.
    /// </summary>
    private RuneInfo[] m_objRunes;
    private string m_strSelect = null;
    private float m_fOrignalY;
    private float m_fLastY;
    private UIPanel m_objPanel;
    private UIDraggablePanel m_objDraggablePanel;
    /// <summary>
    /// Pooled rows in display order: first entry is the topmost row, and indices rise by one down
    /// the list.
    /// </summary>
    private List<Item> m_objRecords = new List<Item>();
    
    void Awake()
    {
        string path = "GUI/Muse/runeInfoPanel";
        if (GameClient.Instance.m_strLanguage == "ru") {
            path = "GUI/Muse/runeInfoPanel_ru";
        }
        // Loading is asynchronous, so the prefab must be assigned before OnLoad instantiates rows.
        ResourceSystem.Load (path, delegate (Object prefab) {
            m_objRuneInfoPanelPrefab = prefab as GameObject;
        });
    }

    void OnLoad(UISystem.LoadOperation op)
    {
        // The screen stays in its loading state until OnAckGetPieceList calls OnLoadOK.
        op.bInLoading = true;
        HttpClient.Instance.Request ("meditation.php?do=ExchangeList", null, OnAckGetPieceList);
        m_strLabel1.stringID = "bluechip_num$0";
        m_strLabel2.stringID = "purplechip_num$0";
        m_strLabel3.stringID = "goldenchip_num$0";
        m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();
        m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel>();

        // Reopening the screen reuses this component, so rows from the previous visit are
        // destroyed and unparented before the pool is rebuilt.
        if (m_objRecords.Count != 0) {
            for (int i = 0; i < m_objRecords.Count; i++) {
                Destroy (m_objRecords[i].m_pobjGameObject);
            }
            m_objRecords.Clear ();
            m_objGrids.gameObject.transform.DetachChildren ();
        }
        RuneInfo[] tmp = Singleton<RuneDataBase>.Instance.GetRunes (RuneMask.RuneMask_BlueAndPurpleAndGolden);
        m_objRunes = new RuneInfo[tmp.Length];
        int count = 0;
        // Four passes over the runes, one per Property value, produce the grouped order. Example:
        // properties [2,1,2] give the order [second, first, third].
        for (int j = 1; j <= 4; j++) {
            for (int i = 0; i < tmp.Length; i++) {
                if (tmp[i].Property == j.ToString()) {
                    m_objRunes[count++] = tmp[i];
                }
            }
        }

        // Only ten rows exist no matter how many runes there are; rows with no rune yet stay
        // hidden until Update repositions them.
        for (int i = 0; i < 10; i++) {
            GameObject obj = Instantiate(m_objRuneInfoPanelPrefab) as GameObject;
            obj.name = i.ToString("000");
            obj.transform.parent = m_objGrids.gameObject.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = new Vector3(0, 0, 0);
            if (i < m_objRunes.Length) {
                obj.GetComponent<runeInfoPanel>().Init(m_objRunes[i], gameObject);
            } else {
                obj.SetActive (false);
            }
            Item item = new Item ();
            item.m_n32Index = i;
            item.m_pobjGameObject = obj;
            m_objRecords.Add (item);
        }
        m_objGrids.Reposition ();

        // Scroll distance in Update is measured from this starting panel height.
        m_fOrignalY = m_objPanel.transform.localPosition.y;
        m_fLastY = m_objPanel.transform.localPosition.y;
    }

    void OnAckGetPieceList (Response res) {
        // Loading ends before the result is checked, so a failed request both clears loading and
        // closes the screen.
        UISystem.Instance.OnLoadOK (gameObject);
        if (res.NetError || res.Success == false) {
            UISystem.Instance.Backward (gameObject);
            return;
        }

        m_strLabel1.Format(res.Data["Fragment_3"].ToString());
        m_strLabel2.Format(res.Data["Fragment_4"].ToString());
        m_strLabel3.Format(res.Data["Fragment_5"].ToString());
        Singleton<GuideSystem>.Instance.OnEvent (GuideCondition.EnterExchangePieceUI);
    }

    /// <summary>
    /// m_n32Index is the row's slot in the virtual list, and its y position is -index * cellHeight.
    /// The slot can lie outside m_objRunes, in which case the row is hidden.
    /// </summary>
    private class Item {
        public int m_n32Index;
        public GameObject m_pobjGameObject;
    }
    /// <summary>
    /// Searches only the ten pooled rows, so a selected rune whose row has scrolled off and been
    /// reused is not found, and the result is null.
    /// </summary>
    GameObject findSelectGameObject (string str) {
        if (string.IsNullOrEmpty (str)) {
            return null;
        }
        for (int i = 0; i < m_objRecords.Count; i++) {
            if (m_objRecords[i] == null)
                continue;
            if (str == m_objRecords[i].m_pobjGameObject.GetComponent<runeInfoPanel> ().GetRuneId ()) {
                return m_objRecords[i].m_pobjGameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// The previous highlight is removed first. Clicking the already-selected rune then clears the
    /// selection instead of highlighting it again.
    /// </summary>
    public void SelectRune(runeInfoPanel script) {
        if (string.IsNullOrEmpty (m_strSelect) == false) {
            GameObject obj = findSelectGameObject (m_strSelect);
            if (obj != null) {
                obj.GetComponent<runeInfoPanel> ().Cancel ();
            }
        }
        if (m_strSelect == script.GetRuneId ()) {
            m_strSelect = null;
            return ;
        }
        m_strSelect = script.GetRuneId ();
        script.gameObject.GetComponent<runeInfoPanel> ().Active ();
    }

    void Update()
	{
        // Both scroll branches read the first and last records, so fewer than two rows skips
        // recycling.
        if (m_objRecords.Count < 2) {
            return ;
        }
        #region CLOCK
        if (m_fLastY < m_objPanel.transform.localPosition.y) {
            float offset = m_objPanel.transform.localPosition.y - m_fOrignalY;
            // Rows scrolled past the top, truncated. Example: cellHeight 100 and offset 550 give
            // 5, then 3 after keeping two spare rows above. Records 0..9 then move rows 0, 1 and 2
            // to slots 10, 11 and 12.
            int n = (int)(offset / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;
		    n -= 2;

            while (m_objRecords[ 0 ].m_n32Index < n) {
                Item item = m_objRecords[ 0 ];
                m_objRecords.RemoveAt (0);
                item.m_n32Index = m_objRecords[ m_objRecords.Count - 1 ].m_n32Index + 1;
                m_objRecords.Add (item);
                item.m_pobjGameObject.transform.localPosition = new Vector3 (0, -item.m_n32Index * m_objGrids.cellHeight, 0);
                if (item.m_n32Index >= m_objRunes.Length || item.m_n32Index < 0) {
                    item.m_pobjGameObject.SetActive (false);
                }
                else {
                    item.m_pobjGameObject.SetActive (true);
                    // A reused row shows a different rune, so its highlight is recomputed from
                    // m_strSelect.
                    item.m_pobjGameObject.GetComponent<runeInfoPanel>().Init(m_objRunes[ item.m_n32Index ], gameObject);
                    runeInfoPanel runeInfo = item.m_pobjGameObject.GetComponent<runeInfoPanel>();
                    if (runeInfo.GetRuneId () != m_strSelect ) {
                        runeInfo.Cancel();
                    } else {
                        runeInfo.Active();
                    }
                }
            }
        }
        #endregion
        #region ANTI_CLOCK
        else if (m_fLastY > m_objPanel.transform.localPosition.y) {
            float offset = m_objPanel.transform.localPosition.y - m_fOrignalY;
            int n = (int)(offset / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;
            n -= 2;
            // Last slot allowed below: rows scrolled past, minus two spare rows, plus the ten pool
            // rows. Example: offset 150 gives 1 - 2 + 10 = 9, so records 3..12 move 12, 11 and 10
            // back to slots 2, 1 and 0.
            n += 10;
            while (m_objRecords[ m_objRecords.Count - 1 ].m_n32Index > n) {
                Item item = m_objRecords[ m_objRecords.Count - 1 ];
                m_objRecords.RemoveAt (m_objRecords.Count - 1);
                item.m_n32Index = m_objRecords[ 0 ].m_n32Index - 1;
                m_objRecords.Insert (0, item);
                item.m_pobjGameObject.transform.localPosition = new Vector3 (0, -item.m_n32Index * m_objGrids.cellHeight, 0);
                if (item.m_n32Index >= m_objRunes.Length || item.m_n32Index < 0) {
                    item.m_pobjGameObject.SetActive (false);
                }
                else {
                    item.m_pobjGameObject.SetActive (true);
                    item.m_pobjGameObject.GetComponent<runeInfoPanel>().Init(m_objRunes[ item.m_n32Index ], gameObject);
                    runeInfoPanel runeInfo = item.m_pobjGameObject.GetComponent<runeInfoPanel>();
                    if (runeInfo.GetRuneId () != m_strSelect ) {
                        runeInfo.Cancel();
                    } else {
                        runeInfo.Active();
                    }
                }
            }
        }
        #endregion
        // Also runs when the panel did not move, so small shifts are measured from the latest
        // position.
        m_fLastY = m_objPanel.transform.localPosition.y;
    }

    void OnClickBack() {
        UISystem.Instance.Backward (gameObject);
    }

    void OnClickExchange() {
        if (string.IsNullOrEmpty (m_strSelect)) {
            return ;
        }
        // Nothing is sent without a selection. The server receives the rune id, not a row index.
        WWWForm client = new WWWForm();
        client.AddField("RuneId", m_strSelect);
        HttpClient.Instance.Request ("meditation.php?do=Exchange", client, OnAckExChange);
        UISystem.Instance.ShowLoading (gameObject);
    }

    void OnAckExChange (Response res) {
        if (res.NetError || res.Success == false) {
            // Loading is cleared directly only on failure. On success, the repeated list request's
            // callback clears it.
            UISystem.Instance.OnLoadOK(gameObject);
            return;
        }
        HttpClient.Instance.Request ("meditation.php?do=ExchangeList", null, OnAckGetPieceList);
        UISystem.Instance.CreateMessageBox ("CommonWindows/Alpha_MsgBox", delegate (GameObject resbox) {
            Alpha_MsgBox box = resbox.GetComponent<Alpha_MsgBox>();
            box.Init ("make_muse_success", "dialog_sclose");
        });
    }
}
