/*
 * Builds and scrolls a horizontal list of chapter buttons for the currently selected map. Init
 * sorts each stage, skipping GAME_OVER ones, into maze, unlocked or locked groups, creates one
 * button per stage in that group order, and keys each button by its stage index. Refresh repeats
 * the sorting on the existing buttons, renames them, and plays an unlock effect on the stage
 * recorded as the next to unlock. Scroll state is held in ox: the arrow buttons step it by one
 * cell, drags snap to the nearest cell, and Update keeps the arrows' visibility in line with it.
 * Init must run before Refresh, because Refresh relies on the dictionary, cell width and stage
 * count that Init sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class ChapterInstance : MonoBehaviour
{
    /// <summary>
    /// Sentinel meaning that no next stage to unlock is known.
    /// </summary>
    private const string EMPTY_NEXT_UNLOCK_ID = "-1";
    public GameObject m_pobjButtonPrefab;
    public GameObject m_pobjChapter;
    public Transform m_pobjContent;
    public UIButton m_pobjBtnLeft;
    public UIButton m_pobjBtnRight;
    public UIDraggablePanel m_pobjDragPanleScript;

    private MapUI m_pobjMap;
    /// <summary>
    /// Keys are stage indices in the map data, not display positions, because Init creates buttons
    /// grouped by maze, unlocked and locked.
    /// </summary>
    private Dictionary<int, GameObject> m_dictBtnChapter;
    private Dictionary<int, GameObject> m_dictActiveBtnChapter;
    /// <summary>
    /// Distance the list has scrolled to the left, in panel units, measured from the starting
    /// position.
    /// </summary>
    private float ox;
    /// <summary>
    /// Full StageCount of the map, including skipped GAME_OVER stages; the right-arrow edge test
    /// uses it.
    /// </summary>
    private int mapDataCount;
    private float m_f32CellWidth;
    /// <summary>
    /// Set when a drag ends and consumed by the next Update, which snaps the list to a cell.
    /// </summary>
    private bool m_bInMomentum = false;
    private bool m_bSpringMoving = false;
    /// <summary>
    /// Index of the last unlocked non-maze stage found by Init, or -1 if there is none;
    /// AttachChapter compares against it.
    /// </summary>
    private int m_n32LastCharpter = -1;
    private string m_strNextChapterID = EMPTY_NEXT_UNLOCK_ID;

    private void StopMapListMove()
    {
        StartCoroutine(StopMove());
    }

    private IEnumerator StopMove()
    {
        // Yields a single frame when a spring is running, then disables dragging in either case.
        if (m_bSpringMoving)
        {
            yield return null;
        }
        m_pobjDragPanleScript.enabled = false;
    }

    private void ResumeMapListMove()
    {
        m_pobjDragPanleScript.enabled = true;
    }

    private bool showLeftBtn()
    {
        // Uses 5 units of tolerance, so the left arrow hides once the list is within 5 units of
        // its start.
        if (Mathf.Abs(ox) <= 5)
        {
            return false;
        }
        return true;
    }

    private bool showRightBtn()
    {
        // Remaining width is the content width minus ox minus 880. For example, with 10 stages and
        // a cell width of 160, the right arrow hides when ox is about 1600 - 880 = 720.
        if (Mathf.Abs(m_f32CellWidth * mapDataCount - ox - 880) <= 5)
        {
            return false;
        }
        return true;
    }

    void Start()
    {
        ox = 0;
        m_pobjDragPanleScript.onDragFinished += OnDragFinished;
    }

    /// <summary>
    /// Delay in seconds before Update starts re-evaluating the arrow buttons; after that it
    /// re-evaluates them every frame.
    /// </summary>
    private float mTime = 0.3f;

    void CheckButtonState()
    {
        // Rereads ox from the panel's actual position, so a manual drag is reflected in the arrow
        // state.
        ox = -m_pobjChapter.transform.localPosition.x;
        if (!showLeftBtn())
        {
            m_pobjBtnLeft.gameObject.SetActive(false);
        }
        else
        {
            m_pobjBtnLeft.gameObject.SetActive(true);
        }
        if (!showRightBtn())
        {
            m_pobjBtnRight.gameObject.SetActive(false);
        }
        else
        {
            m_pobjBtnRight.gameObject.SetActive(true);
        }
    }

    public int maxCount = 5;

    public float springStrength = 8f;

    void OnDragFinished() {
        m_bInMomentum = true;
    }

    void OnSpringFinished()
    {
        m_bInMomentum = false;
        m_pobjDragPanleScript.currentMomentum = Vector3.zero;
        // Snaps to the nearest cell. For example, with a cell width of 160 and a position of -250,
        // offx is 1.5625, which rounds to 2, so the list springs to -320.
        float offx = -m_pobjDragPanleScript.transform.localPosition.x / m_f32CellWidth;
        int idx = Mathf.RoundToInt(offx);
        MoveToPanel(idx);
    }

    void MoveToPanel(int index)
    {
        float offx = GetPanelLocalOff(index);
        Vector3 pos = m_pobjDragPanleScript.transform.localPosition;
        pos.x = offx;
        SpringPanel sp = SpringPanel.Begin(m_pobjDragPanleScript.gameObject, pos, springStrength);
        // Lets the drag panel pull the content back inside its bounds, without doing so instantly,
        // if the snapped cell lies past an edge.
        m_pobjDragPanleScript.RestrictWithinBounds(false);
    }

    private float GetPanelLocalOff(int index)
    {
        // Cell index to panel x. For example, index 3 with a cell width of 160 gives -480.
        return -index * m_f32CellWidth;
    }

    // Update is called once per frame
    void Update()
    {
        if (mTime <= 0)
        {
            CheckButtonState();
        }
        else
        {
            mTime -= Time.deltaTime;
        }
        // OnSpringFinished clears the flag, so each finished drag triggers exactly one snap.
        if (m_bInMomentum)
        {
            OnSpringFinished();
        }
        
    }

    private void DestoryChapters(ref Dictionary<int, GameObject> dict)
    {
        GameObject targetObj = null;
        
        // Iterates over a copy of the keys, because removing entries while enumerating the
        // dictionary itself would throw.
        foreach (int i in new List<int>(dict.Keys))
        {
            if (dict.TryGetValue(i, out targetObj))
            {
                dict.Remove(i);
                GameObject.DestroyImmediate(targetObj);
            }
        }
    }

    public void Init(MapUI pMap) {
        m_pobjMap = pMap;
        m_strNextChapterID = EMPTY_NEXT_UNLOCK_ID;
        m_n32LastCharpter = -1;
        if (m_dictBtnChapter == null)
        {
            m_dictBtnChapter = new Dictionary<int, GameObject>();
        }
        else
        {
            // Later calls tear down the previous buttons immediately, so the grid does not lay
            // them out alongside the new ones.
            DestoryChapters(ref m_dictBtnChapter);
        }
        MapDataBase.MapData mapData = MapDataBase.Instance.GetMapData(pMap.SelectMapID);
        
        mapDataCount = mapData.StageCount;
        List<int> mazeList = new List<int>();
        List<int> unlockList = new List<int>();
        List<int> lockList = new List<int>();
        for (int i = 0; i < mapDataCount; ++i)
        {
            MapDataBase.StageData stageData = mapData.Get(i);
            if (stageData.Type == (int)MapDataBase.STAGE_TYPE.GAME_OVER)
            {
                continue;
            }
            // Locked only applies to non-maze stages; maze stages always go to the maze group,
            // whether or not they are active.
            if (!UserData.Instance.Stages.IsStageActive(stageData.ID) && !stageData.isMaze)
            {
                lockList.Add(i);
                continue;
            }
            if (stageData.isMaze)
            {
                mazeList.Add(i);
                // An active maze clears the pending next ID, but any later unlocked stage
                // overwrites it again; the last unlocked stage in index order wins.
                if (UserData.Instance.Stages.IsStageActive(stageData.ID))
                {
                    m_strNextChapterID = EMPTY_NEXT_UNLOCK_ID;
                }
                continue;
            }
            unlockList.Add(i);
            UserStage userStage = UserData.Instance.Stages.GetStage(stageData.ID);
            int starCount = userStage == null ? 0 : userStage.Star;
            if (!stageData.isBoss)
            {
                m_strNextChapterID = stageData.Next;
            }
            else if (mapData.MazeStage != null)
            {
                m_strNextChapterID = mapData.MazeStage.ID;
            }
            else
            {
                m_strNextChapterID = stageData.Next;
            }
            m_n32LastCharpter = i;
        }
        // The counter runs across all three groups, so the buttons are named in the order maze,
        // unlocked, locked.
        int nameId = 0;
        for (int i = 0; i < mazeList.Count; ++i)
        {
            int stageIndex = mazeList[i];
            MapDataBase.StageData stageData = mapData.Get(stageIndex);
            // AttachChapter runs only after the classification loop, because it needs the final
            // m_n32LastCharpter.
            AttachChapter(stageData, nameId++, stageIndex);
        }
        for (int i = 0; i < unlockList.Count; ++i) 
        {
            int stageIndex = unlockList[i];
            MapDataBase.StageData stageData = mapData.Get(stageIndex);
            AttachChapter(stageData, nameId++, stageIndex);
        }
        for (int i = 0; i < lockList.Count; ++i)
        {
            int stageIndex = lockList[i];
            MapDataBase.StageData stageData = mapData.Get(stageIndex);
            AttachChapter(stageData, nameId++, stageIndex);
        }
        m_pobjContent.GetComponent<UIGrid>().repositionNow = true;
        // The cell width is read from the grid here and used by every later scroll and snap
        // calculation.
        m_f32CellWidth = m_pobjContent.GetComponent<UIGrid>().cellWidth;
    }

    public void Refresh()
    {
        MapDataBase.MapData mapData = MapDataBase.Instance.GetMapData(m_pobjMap.SelectMapID);
        MapDataBase.StageData stageData = null;
        UserStage userStage = null;
        int starCount = 0;
        //last refresh unlock index
        int refreshCharpter = -1;
        List<int> mazeList = new List<int>();
        List<int> unlockList = new List<int>();
        List<int> lockList = new List<int>();
        for (int i = 0; i < mapDataCount; ++i)
        {
            stageData = mapData.Get(i);
            if (stageData.Type == (int)MapDataBase.STAGE_TYPE.GAME_OVER)
            {
                continue;
            }
            if (!UserData.Instance.Stages.IsStageActive(stageData.ID) && !stageData.isMaze)
            {
                lockList.Add(i);
                continue;
            }
            if (stageData.isMaze)
            {
                mazeList.Add(i);
                continue;
            }
            unlockList.Add(i);
        }

        //reset chapter's name
        int nameId = 0;
        int key = 0;
        for (int i = 0; i < mazeList.Count; ++i)
        {
            key = mazeList[i];
            GameObject mazeObject = null;
            // Stages without a button are skipped without using up a name number, which keeps the
            // numbering contiguous.
            if (!m_dictBtnChapter.TryGetValue(key, out mazeObject))
            {
                continue;
            }
            // Uses the same two-digit naming as AttachChapter.
            if (nameId >= 10)
            {
                mazeObject.name = nameId + "ChapterButton";
            }
            else
            {
                mazeObject.name = "0" + nameId + "ChapterButton";
            }
            ++nameId;
        }
        for (int i = 0; i < unlockList.Count; ++i)
        {
            key = unlockList[i];
            GameObject unlockObject = null;
            if (!m_dictBtnChapter.TryGetValue(key, out unlockObject))
            {
                continue;
            }
            if (nameId >= 10)
            {
                unlockObject.name = nameId + "ChapterButton";
            }
            else
            {
                unlockObject.name = "0" + nameId + "ChapterButton";
            }
            ++nameId;
        }
        for (int i = 0; i < lockList.Count; ++i)
        {
            key = lockList[i];
            GameObject lockObject = null;
            if (!m_dictBtnChapter.TryGetValue(key, out lockObject))
            {
                continue;
            }
            if (nameId >= 10)
            {
                lockObject.name = nameId + "ChapterButton";
            }
            else
            {
                lockObject.name = "0" + nameId + "ChapterButton";
            }
            ++nameId;
        }
        m_pobjContent.GetComponent<UIGrid>().repositionNow = true;
        // Defaults to the current next ID, so it stays unchanged when no stage matches below.
        string lastID = m_strNextChapterID;

        for (int i = 0; i < mapDataCount; ++i)
        {
            stageData = mapData.Get(i);
            if (stageData.Type == (int)MapDataBase.STAGE_TYPE.GAME_OVER)
            {
                continue;
            }
            userStage = UserData.Instance.Stages.GetStage(stageData.ID);
            starCount = userStage == null ? 0 : userStage.Star;
            GameObject button = null;
            if (!m_dictBtnChapter.TryGetValue(i, out button))
            {
                continue;
            }
            // The expected next stage counts as newly unlocked once it is active with fewer than
            // two stars. Its SetUnlock is deferred to the effect callback instead of running in
            // the else branch.
            if (m_strNextChapterID == stageData.ID && UserData.Instance.Stages.IsStageActive(stageData.ID)
                && starCount < 2)
            {
                if (stageData.isBoss)
                {
                    if (mapData.hasMaze)
                    {
                        lastID = mapData.MazeStage.ID;
                    } else
                    {
                        lastID = stageData.Next;
                    }
                }
                else if (stageData.isMaze)
                {
                    lastID = EMPTY_NEXT_UNLOCK_ID;
                }
                else 
                {
                    lastID = stageData.Next;
                }
                refreshCharpter = i;
            }
            else
            {
                ButtonChapter btnCpt = button.GetComponent<ButtonChapter>();
                btnCpt.SetUnlock(stageData, starCount, !UserData.Instance.Stages.IsStageActive(stageData.ID));
            }
        }
        m_strNextChapterID = lastID;
        if (refreshCharpter != -1)
        {
            stageData = mapData.Get(refreshCharpter);
            userStage = UserData.Instance.Stages.GetStage(stageData.ID);
            starCount = userStage == null ? 0 : userStage.Star;
            GameObject button = null;
            if (m_dictBtnChapter.TryGetValue(refreshCharpter, out button))
            {
                // Index of the leftmost visible cell.
                float curx = ox / m_f32CellWidth;
                int index = Mathf.RoundToInt(curx);
                // Scrolls only when the new stage lies to the right of the view; a maze button
                // occupies one extra leading slot. For example, with maxCount 5, no maze and
                // refreshCharpter 7, the threshold is 3, so from index 1 ox becomes 3 cells (480
                // at a width of 160).
                if (mapData.hasMaze && index < refreshCharpter - maxCount + 2 ||
                    !mapData.hasMaze && index < refreshCharpter - maxCount + 1)
                {
                    // A newly unlocked maze scrolls the list back to its start.
                    if (stageData.isMaze)
                    {
                        ox = 0;
                    } else if (mapData.hasMaze)
                    {
                        ox = m_f32CellWidth * (refreshCharpter - maxCount + 2);
                    } else
                    {
                        ox = m_f32CellWidth * (refreshCharpter - maxCount + 1);
                    }
                    Moving(ox);
                    ButtonChapter cptBtn = button.GetComponent<ButtonChapter>();
                    // The stage's unlocked look is applied only when the effect invokes its
                    // callback.
                    cptBtn.CreateEffect(delegate()
                    {
                        cptBtn.SetUnlock(stageData, starCount, false);
                    });
                }
                else
                {
                    ButtonChapter cptBtn = button.GetComponent<ButtonChapter>();
                    cptBtn.CreateEffect(delegate()
                    {
                        cptBtn.SetUnlock(stageData, starCount, false);
                    });
                }
            }


        }
    }

    private void AttachChapter(MapDataBase.StageData stageData, int nameId, int index)
    {
        UserStage userStage = UserData.Instance.Stages.GetStage(stageData.ID);
        int starCount = userStage == null ? 0 : userStage.Star;
        GameObject button = Instantiate(m_pobjButtonPrefab) as GameObject;
        button.transform.parent = m_pobjContent;
        button.transform.localScale = Vector3.one;
        button.transform.localPosition = Vector3.zero;
        // Zero-pads to two digits. For example, nameId 3 gives "03ChapterButton" and 12 gives
        // "12ChapterButton".
        if (nameId >= 10)
        {
            button.name = nameId + "ChapterButton";
        }
        else
        {
            button.name = "0" + nameId + "ChapterButton";
        }
        ButtonChapter btnCpt = button.GetComponent<ButtonChapter>();
        btnCpt.Init(m_pobjMap);
        btnCpt.SetUnlock(stageData, starCount, 
            !UserData.Instance.Stages.IsStageActive(stageData.ID));
        // Dictionary.Add throws on a duplicate index, which is why Init empties the dictionary
        // before attaching buttons.
        m_dictBtnChapter.Add(index, button);
        // int.Parse throws if the map or stage ID is not numeric. The arrow is shown only on the
        // last unlocked stage of maps 1–2, and only when that stage is not a boss and its ID is
        // above 2.
        if (index == m_n32LastCharpter && int.Parse(m_pobjMap.SelectMapID) <= 2 &&
            !stageData.isBoss && int.Parse(stageData.ID) > 2)
            btnCpt.ShowArrow();
    }

    void OnDrag(Vector2 delta)
    {
        // Marks a drag or spring as in progress; OnSpringPanelFinish clears the flag.
        m_bSpringMoving = true;
    }

    void OnLeftButton()
    {
        // Returns early only when the list is already at the left edge and a spring is still
        // running; otherwise it steps ox one cell back.
        if (!showLeftBtn() && m_bSpringMoving)
        {
            return;
        }
        ox -= m_f32CellWidth;
        Moving(ox);
    }

    void OnRightButton()
    {
        if (!showRightBtn() && m_bSpringMoving)
        {
            return;
        }
        ox += m_f32CellWidth;
        Moving(ox);
    }

    void Moving(float offset, Callback cb)
    {
        UIPanel panel = m_pobjChapter.GetComponent<UIPanel>();
        Vector4 rect = panel.clipRange;
        Vector3 pos = panel.transform.localPosition;
        // Shifts the panel by the gap between the current clip x and the target. For example, with
        // pos.x -320, clip x 320 and offset 480, the target pos.x is -480.
        pos.x += (rect.x - offset);
        SpringPanel sp = SpringPanel.Begin(m_pobjDragPanleScript.gameObject, pos, springStrength);
		sp.onFinished +=  OnSpringPanelFinish;
        // Replaces any earlier callback; OnSpringPanelFinish invokes it.
        onCallback = cb;
    }

    void Moving(float offset)
    {
        Moving(offset, null);
    }

    public delegate void Callback();

    public Callback onCallback;

    void OnSpringPanelFinish()
    {
		m_bSpringMoving = false;
        // If the spring stopped more than 5 units away from -ox, places the panel and its clip
        // range exactly at ox.
        if (Mathf.Abs(m_pobjDragPanleScript.transform.localPosition.x + ox) > 5)
        {
            UIPanel panel = m_pobjChapter.GetComponent<UIPanel>();
            Vector4 rect = panel.clipRange;
            Vector3 pos = panel.transform.localPosition;
            pos.x += (rect.x - ox);
            panel.transform.localPosition = pos;
            rect.x = ox;
            m_pobjChapter.GetComponent<UIPanel>().clipRange = rect;
        }
        if (onCallback != null)
        {
           onCallback();
        }
        // Runs after the callback, so any move the callback makes is still kept within the content
        // bounds.
        m_pobjDragPanleScript.RestrictWithinBounds(false);
    }
}
