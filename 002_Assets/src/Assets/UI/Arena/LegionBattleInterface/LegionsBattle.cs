/*
 * Drives the legion battle map screen. It loads the map list from the server, hands each entry to
 * a LegionBattleInterface_MapData child, fills the upcoming-battle labels, and turns presses on
 * the map picture into clicks on the matching region. Hit testing reads the pixel under the
 * pointer from m_tex2D and compares its colour with each region's MapArea colour, so the texture
 * has to line up with the map's widget bounds. A magnify toggle switches between scale 1 and 2 and
 * unlocks dragging, with correctPos keeping the dragged map covering the screen. Playback mode
 * swaps the playback button for per-map play buttons until the back button leaves it.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class LegionsBattle : MonoBehaviour
{
    /// <summary>
    /// Colour-coded lookup image of the map; each region is found by its pixel colour, and pure
    /// black selects nothing.
    /// </summary>
    public Texture2D m_tex2D;

    public UILabel[] m_labelBattle;

    public LegionBattleInterface_MapData[] m_objMapData;    

    public Transform m_targetTran;

    /// <summary>
    /// Upper limit for the scale computed in correctPos; OnMagnifyButton also passes it to
    /// setScale, which only tests it against zero.
    /// </summary>
    public float m_f32MaxSizeScale = 2.0f;

    /// <summary>
    /// Multiplier applied to drag deltas before they are clamped.
    /// </summary>
    public float m_f32DragValue = 1.0f;

    public UISprite m_ScalebtnSpr;
    /// <summary>
    /// While true, OnDrag does not move the map; both setScale and correctPos write it.
    /// </summary>
    public bool m_lockDrag = true;

    private Vector2 m_BaseTexSize = Vector2.zero;

    /// <summary>
    /// Current scale of m_targetTran; correctPos divides bounds by it to get the unscaled size.
    /// </summary>
    private float m_sizeScale = 1.0f;

    private UICamera m_Camera;

    public Color m_OutLineColor = Color.blue;
    
    /// <summary>
    /// Set by any drag and cleared on release, so a press that became a drag does not open the
    /// region's click handler.
    /// </summary>
    private bool m_bDrag;

    /// <summary>
    /// Region matched on press and opened on release.
    /// </summary>
    private MapArea m_objSelectMap;

    private bool m_isMagnify;

    /// <summary>
    /// Maps each map Id to its map name. It is filled from each server response and read when
    /// building the upcoming-battle lines.
    /// </summary>
    System.Collections.Generic.Dictionary<string, string> m_dicMapInfo = new System.Collections.Generic.Dictionary<string, string>();

    /// <summary>
    /// Last info response; IsOccupited scans its "info" list.
    /// </summary>
    JsonData m_JsData;
    
    public GameObject m_buttonPlayback;
    
    private bool m_isPlayback = false;

    /// <summary>
    /// Used when FunctionCtlSystem has no legion battle entry. Maps with an Id above mapOpenCount
    /// are skipped, and only the first mapOpenCount regions are hit tested.
    /// </summary>
    public int defaultMapOpenCount = 8;
    public int mapOpenCount;

    /// <summary>
    /// Finds the UI camera for this layer when none is set, and copies the outline colour to every
    /// region's MapArea, so each map entry needs a MapArea.
    /// </summary>
    private void Awake()
    {
        if (m_Camera == null)
        {
            Camera cam = NGUITools.FindCameraForLayer(gameObject.layer);
            m_Camera = cam.GetComponent<UICamera>();

        }

        for (int i = 0; i < m_objMapData.Length; i++)
        {
            MapArea mapArea = m_objMapData[i].gameObject.GetComponent<MapArea>();
            mapArea.m_OutLineColor = m_OutLineColor;
        }
    }
    
    public string FindMapName(string id)
    {
        return Singleton<MapDataBase>.Instance.GetMapData(id).Name;
    }

    public void OnRefresh()
    {
        HttpClient.Instance.Request("legionattack.php?do=info", null, OnAckLegionAttackInfo);
        UISystem.Instance.ShowLoading(gameObject);
    }
   
    /// <summary>
    /// Reads the open map count from the "map" key when "legion_battle" is present. It then marks
    /// the operation as loading and requests the map list; OnAckLegionAttackInfo calls OnLoadOK.
    /// </summary>
    private void OnLoad(UISystem.LoadOperation op)
    {
		
		if(FunctionCtlSystem.m_objLanguageTable.Contains("legion_battle"))
		{
			if(FunctionCtlSystem.m_objLanguageTable != null)
			{
	           mapOpenCount = int.Parse(FunctionCtlSystem.m_objLanguageTable["map"].ToString());
			}
		}
		else
		{
			mapOpenCount = defaultMapOpenCount;
			Debug.LogError("Can't find key: legion_battle in FunctionCtlSystem");
		}
        
        op.bInLoading = true;
        HttpClient.Instance.Request("legionattack.php?do=info", null, OnAckLegionAttackInfo);
    }
    
    /// <summary>
    /// On failure the screen steps back. Entries are matched to m_objMapData by their position in
    /// "info", not by Id, and slots from info.Count onward are closed.
    /// </summary>
    private void OnAckLegionAttackInfo( Response res )
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if(!res.Success || res.NetError)
        {
			UISystem.Instance.Backward(gameObject);
            return;
        }
        
        // The cache is cleared only when it holds exactly 10 names; otherwise new ids overwrite or
        // add keys.
        if (m_dicMapInfo.Count == 10)
        {
            m_dicMapInfo.Clear();    
        }
        m_JsData = res.Data;
        
        if (res.Data.Contains("info") && res.Data["info"].IsArray)
        {
            for (int i = 0; i < res.Data["info"].Count; i++)
            { 
                if (int.Parse(res.Data["info"][i]["Id"].ToString()) <= mapOpenCount)
                {
                    m_dicMapInfo[res.Data["info"][i]["Id"].ToString()] = Singleton<MapDataBase>.Instance.GetMapData(res.Data["info"][i]["Id"].ToString()).Name;
                    m_objMapData[i].Init(res.Data["info"][i], res.Data["uinfo"]);
                }
            }
        }
        
        for(int i = res.Data["info"].Count ; i < m_objMapData.Length ; i++)
        {
            m_objMapData[i].SetOpenFlag(false);
        }
        
        for(int i = 0 ; i < m_labelBattle.Length ; i ++)
        {
            m_labelBattle[i].text = string.Empty;
        }
        
        var tempValue = string.Empty;
        // Each upcoming battle becomes "<Mapping label> - <map name>  <Time>". Its id must already
        // be a key in m_dicMapInfo, or the dictionary indexer throws. For "en" all lines are
        // joined with newlines into the first label; otherwise line i goes to label i.
        if (res.Data.Contains("next") && res.Data["next"].IsArray)
        {
            var tmp = string.Empty;
            for (int i = 0; i < res.Data["next"].Count; i++)
            {
                if (int.Parse(res.Data["next"][i]["Id"].ToString()) <= mapOpenCount)
                {
                    tmp = res.Data["next"][i]["Id"].ToString();
                
                    if (GameClient.Instance.m_strLanguage == "en")
                    {
                        tempValue = tempValue + Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Mapping" + tmp) + " - " + m_dicMapInfo[tmp] + "  " + res.Data["next"][i]["Time"].ToString() + "\n";
                    }
                    else
                    {
                        m_labelBattle[i].text = Singleton<LanguageSystem>.Instance.IDTable.GetUIString("Mapping" + tmp) + " - " + m_dicMapInfo[tmp] + "  " + res.Data["next"][i]["Time"].ToString();
                    }
                }
            }
        }
        
        if (GameClient.Instance.m_strLanguage == "en")
        {
            m_labelBattle[0].text = tempValue;
        }
    }

    /// <summary>
    /// On press, converts the pointer to a position within the map's widget bounds, samples m_tex2D
    /// there and selects the region whose colour matches. On release, unless a drag happened, opens
    /// that region's OnClickArea.
    /// </summary>
    private void OnPress(bool IsPressed)
    {
        if (IsPressed)
        {
            if ( Input.GetMouseButtonDown(0) && m_tex2D != null)
            {
                Camera currentCamera = m_Camera.cachedCamera;
                Vector3 mousePos = currentCamera.ScreenToViewportPoint(Input.mousePosition);

                Vector3 locPos = m_targetTran.localPosition;
                float localScale = m_targetTran.localScale.x;


                Vector3 newPos = new Vector3(Input.mousePosition.x,
                                             Input.mousePosition.y,
                                             Vector3.Distance(m_targetTran.position, currentCamera.transform.position));
                Vector3 worldPos = currentCamera.ScreenToWorldPoint(newPos);

                Vector3 obLocPos = m_targetTran.InverseTransformPoint(worldPos);
                
                Bounds tLocBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, m_targetTran);


                // localCnt is half the bounds size and locv2 is the scaled offset from the map
                // origin, so cntv2 = 0.5 + offset / size. For example, bounds of 1000x800 at scale
                // 1 and a point at (100, -40) give (0.6, 0.45), which is pixel (307, 230) of a
                // 512x512 texture.
                Vector2 localCnt = new Vector2();
                localCnt.x = tLocBounds.center.x - tLocBounds.min.x;
                localCnt.y = tLocBounds.center.y - tLocBounds.min.y;

                Vector2 locv2 = new Vector2();
                locv2.x = (obLocPos.x) * localScale;
                locv2.y = (obLocPos.y) * localScale;

                Vector2 cntv2 = new Vector2();
                cntv2.x = (localCnt + locv2).x / tLocBounds.size.x;
                cntv2.y = (localCnt + locv2).y / tLocBounds.size.y;


                // Presses outside the map bounds are ignored.
                if (cntv2.x < 0 || cntv2.x > 1 || cntv2.y < 0 || cntv2.y > 1)
                {
                    Debug.Log("------------");
                    return;
                }

                Color c = m_tex2D.GetPixel((int)(cntv2.x * m_tex2D.width), (int)(cntv2.y * m_tex2D.height));

                {
                    // A pure black (0,0,0) pixel selects nothing.
                    if (c.r == c.g && c.g == c.b && c.r == 0)
                    {
                        return;
                    }
                }




                // Each matching open region gets MapArea.OnClickArea with the world point. The
                // last match among the first mapOpenCount entries is kept even if it is closed,
                // and the release handler then shows the closed message for it.
                for (int i = 0; i < mapOpenCount; i++)
                {
                    MapArea mapArea = m_objMapData[i].gameObject.GetComponent<MapArea>();
                    if( mapArea != null && comparisonColor(mapArea.m_PiexlColor , c ) )
                    {
                        m_objSelectMap = mapArea;
                        if( m_objSelectMap.gameObject.GetComponent<LegionBattleInterface_MapData>().GetOpenFlag() )
                        {
                            mapArea.OnClickArea( worldPos );
                        }
                    }
                }
            }
        }
        else
        {
            // Release clears region highlights on all children, whether or not a region was
            // chosen.
            gameObject.BroadcastMessage("OnMapAreaUnSelect", false, SendMessageOptions.DontRequireReceiver);  
            if(!m_bDrag && m_objSelectMap != null && m_objSelectMap != null)
            {
                m_objSelectMap.gameObject.GetComponent<LegionBattleInterface_MapData>().OnClickArea();
                m_objSelectMap = null ;
            }
            m_bDrag = false;
        }
    }

    /// <summary>
    /// Only x and y of the corrected offset are applied, and the drag flag is set even when the map
    /// is locked.
    /// </summary>
    private void OnDrag(Vector2 delta)
    {
        if( !m_lockDrag )
        {
            Vector3 v = correctPos(new Vector3(delta.x * m_f32DragValue, delta.y * m_f32DragValue, m_sizeScale));
            

            Vector3 loc = m_targetTran.localPosition;
            loc.x += v.x;
            loc.y += v.y;

            m_targetTran.localPosition = loc;
        }
        m_bDrag = true;
    }
    
    /// <summary>
    /// Linear scan of the last response's map list; OnAckLegionAttackInfo must have stored m_JsData
    /// first.
    /// </summary>
    public bool IsOccupited(string legionId)
    {
        for(int i = 0 ; i < m_JsData["info"].Count ; i++)
        {
            if(legionId == m_JsData["info"][i]["LegionId"].ToString())
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// The back button first leaves playback mode, and goes back a screen only when playback was
    /// not active.
    /// </summary>
    private void OnBackButton()
    {
        if (!ClickReturn())
        {
            UISystem.Instance.Backward(gameObject);
        }
    }
   
    /// <summary>
    /// The help popup is parented to this screen at z -500, in front of it.
    /// </summary>
    private void OnClickHelp()
    {
        ResourceSystem.Load("GUI/CommonWindows/HelpInfoUI",
                          (prefab)=>{
            GameObject go = GameObject.Instantiate(prefab) as GameObject;
            HelpInfoUI helpinfo = go.GetComponent<HelpInfoUI>();
            helpinfo.Init(23);
            go.transform.parent = gameObject.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = new Vector3(0, 0, -500);
        });
    }

    #region fangda
    /// <summary>
    /// Toggles between scale 1 with dragging locked and scale 2 with dragging unlocked, swapping
    /// the button sprite to match.
    /// </summary>
    private void OnMagnifyButton()
    {
        if (m_isMagnify)
        {
            setScale(0f);
            m_ScalebtnSpr.spriteName = "round_fangda";
        }
        else
        {
            setScale(m_f32MaxSizeScale);
            m_ScalebtnSpr.spriteName = "round_suoxiao";
        }

        m_isMagnify = !m_isMagnify;
    }

    private void OnContractionButton()
    {

    }

    /// <summary>
    /// Any non-zero argument gives scale 2 and zero gives scale 1; for example, m_f32MaxSizeScale 3
    /// still yields 2. The map is recentred at the origin each time.
    /// </summary>
    public void setScale(float scale)
    {
        if (m_targetTran == null)
        {
            return;
        }

        float fs = scale;

        if (fs == 0)
        {
            fs = 1;
            m_lockDrag = true;
        }
        else
        {
            fs = 2;
            m_lockDrag = false;
        }

        Vector3 v = new Vector3(0, 0, fs);


        m_targetTran.localPosition = Vector3.zero;

        m_sizeScale = v.z;
        m_targetTran.localScale = new Vector3(v.z, v.z, 1);
    }

    /// <summary>
    /// Returns the drag offset in x and y, adjusted so the map's edges stay beyond the screen
    /// edges. In z it returns the scale, clamped between the fill-height minimum and
    /// m_f32MaxSizeScale.
    /// </summary>
    public Vector3 correctPos(Vector3 off)
    {
        Vector3 arv3 = off;

        Bounds tLocBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, m_targetTran);

        m_lockDrag = false;

        float ars = off.z;

        UIRoot tUiRoot = NGUITools.FindInParents<UIRoot>(gameObject);
        // sw is the screen width in UI units: manualHeight 640 on a 1136x640 camera with
        // orthographicSize 1 gives 1136.
        float sw = tUiRoot.manualHeight * m_Camera.camera.pixelWidth / m_Camera.camera.pixelHeight * m_Camera.camera.orthographicSize;

        // If the map at the requested scale would be shorter than the screen, the scale is raised
        // to fill it and dragging is locked. For example, an unscaled height of 320 with
        // manualHeight 640 gives a minimum scale of 2.
        if ((tLocBounds.size.y / m_sizeScale * off.z) < tUiRoot.manualHeight)
        {

            float mvv = tUiRoot.manualHeight / (tLocBounds.size.y / m_sizeScale);

            if (ars < mvv)
            {
                ars = mvv;
            }

            m_lockDrag = true;
        }

        if (ars > m_f32MaxSizeScale)
        {
            ars = m_f32MaxSizeScale;
        }


        arv3.z = ars;
        if (arv3.z < 1)
        {
            Debug.Log("ree");
        }

        // Projected map bounds at the clamped scale, shifted by the offset.
        Vector3 lmin = tLocBounds.center - tLocBounds.size / m_sizeScale * arv3.z * 0.5f + off;

        Vector3 lmax = tLocBounds.center + tLocBounds.size / m_sizeScale * arv3.z * 0.5f + off;

        // If the left edge would come inside the screen, x is pulled back by the gap: lmin.x -500
        // with sw 1136 moves it by 68. Otherwise the right edge is checked the same way, and y
        // does the same against manualHeight.
        if (lmin.x > (-sw * 0.5f))
        {
            arv3.x = arv3.x - (lmin.x + (sw * 0.5f));

        }
        else if (lmax.x < (sw * 0.5f))
        {
            arv3.x = arv3.x + (sw * 0.5f - (lmax.x));
        }

        if (lmin.y > (-tUiRoot.manualHeight * 0.5f))
        {
            arv3.y = arv3.y - (lmin.y + (tUiRoot.manualHeight * 0.5f));
        }
        else if (lmax.y < (tUiRoot.manualHeight * 0.5f))
        {
            arv3.y = arv3.y + (tUiRoot.manualHeight * 0.5f - (lmax.y));
        }


        return arv3;

    }
    #endregion

    /// <summary>
    /// Each channel must differ by less than 0.01, and alpha is ignored. So (0.5, 0.2, 0.1) matches
    /// (0.505, 0.2, 0.1) but not (0.52, 0.2, 0.1).
    /// </summary>
    private bool comparisonColor(Color c1 , Color c2)
    {
        float l = 0.01f;
        if(Mathf.Abs(c1.r - c2.r) < l && Mathf.Abs(c1.g - c2.g) < l && Mathf.Abs(c1.b - c2.b) < l)
        {
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Enters playback mode: hides the playback button and shows each map's play button only where
    /// the emblem frame's parent is active, which Init turns off for status "3" and "4" maps.
    /// </summary>
    public void OnClickBattle()
    {
        m_isPlayback = true;
        m_buttonPlayback.SetActive(false);
        
        int count = m_objMapData.Length;
        for( int i = 0 ; i < count ; i ++ )
        {
            if(m_objMapData[i].m_playButton != null)
            {
                m_objMapData[i].m_playButton.SetActive( 
                    m_objMapData[i].m_spriteFrame.transform.parent.gameObject.activeInHierarchy);
            }
        }
    }
    
    /// <summary>
    /// When playback was active, restores the normal view and returns true, so OnBackButton stops
    /// there.
    /// </summary>
    public bool ClickReturn()
    {
        if( !m_isPlayback )
        {
            return false;
        }
        else
        {
            m_isPlayback = false;
            m_buttonPlayback.SetActive(true);
            
            int count = m_objMapData.Length;
            for( int i = 0 ; i < count ; i ++ )
            {
                if(m_objMapData[i].m_playButton != null)
                {
                    m_objMapData[i].m_playButton.SetActive(false);
                }
            }
            return true;
        }
    }
}
