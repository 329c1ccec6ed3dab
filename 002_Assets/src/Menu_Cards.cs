/*
 * Builds a scrollable card catalogue that marks which cards the player owns. OnLoad asks the
 * server for the player's card ids. The reply handler keeps cards that pass the race range check
 * and whose id maps to a value other than "0" in the Language/cardshow resource, sorts each of the
 * four race lists by star, and merges the visible races into m_cardListArray. RefreshCardsObjs
 * builds a fixed pool of 10 rows of ROW_NUM elements, and Update recycles those rows as the panel
 * scrolls, so the pool can show lists longer than 50 cards. The four OnClick handlers toggle a
 * race filter and rebuild the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class Menu_Cards : MonoBehaviour
{
    /// <summary>
    /// Number of card elements per row, and the divisor that turns a card index into a row index.
    /// </summary>
    private const int ROW_NUM = 5;

    private List<GameObject> m_objCards = new List<GameObject>();
    /// <summary>
    /// Per-race lists filled in OnAckGetUserCardIds; the matching m_beShow flags decide which of
    /// them are merged into m_cardListArray.
    /// </summary>
    private List<CardInfo> m_objLianjun = new List<CardInfo>();
    private List<CardInfo> m_objLingjun = new List<CardInfo>();
    private List<CardInfo> m_objKuijun = new List<CardInfo>();
    private List<CardInfo> m_objPanjun = new List<CardInfo>();
    private bool m_beShowLianjun = true;
    private bool m_beShowLingjun = true;
    private bool m_beShowKuijun = true;
    private bool m_beShowPanjun = true;

    public GameObject m_objElementPrefab;
    public UIGrid m_objGrids;
    /// <summary>
    /// Pooled rows in display order; Update keeps their m_n32Index values consecutive by moving
    /// rows between the two ends of this list.
    /// </summary>
    private List<Item> m_objRecords = new List<Item>();
    /// <summary>
    /// Visible cards in race order, Lianjun first and Panjun last, each race block sorted by star;
    /// card k is drawn in row k / ROW_NUM.
    /// </summary>
    public List<CardInfo> m_cardListArray = new List<CardInfo>();
    public UISprite m_uiSpriteBackground1;
    public UISprite m_uiSpriteBackground2;
    public UISprite m_uiSpriteBackground3;
    public UISprite m_uiSpriteBackground4;
    /// <summary>
    /// True when the matching race filter is switched off; ChangeColor then tints that background
    /// grey.
    /// </summary>
    private bool m_bChangeColor1 = false;
    private bool m_bChangeColor2 = false;
    private bool m_bChangeColor3 = false;
    private bool m_bChangeColor4 = false;

    /// <summary>
    /// Used as a set of owned card ids: values are null and only ContainsKey is read.
    /// </summary>
    private Dictionary<string, string> m_userCards;

    /// <summary>
    /// Panel Y right after the last rebuild, the baseline for scroll distance in Update; m_fLastY
    /// is the Y seen on the previous frame and decides scroll direction.
    /// </summary>
    private float m_fOrignalY;
    private float m_fLastY;

    private UIPanel m_objPanel;
    private JsonData m_JsonData;
    private UIDraggablePanel m_objDraggablePanel;

    private void OnLoad(UISystem.LoadOperation op)
    {
        // Keeps the loading state open until OnAckGetUserCardIds calls OnLoadOK.
        op.bInLoading = true;

        // The grid's parent must carry both UIPanel and UIDraggablePanel, since RefreshCardsObjs
        // and Update read both.
        m_objPanel = m_objGrids.transform.parent.gameObject.GetComponent<UIPanel>();
        m_objDraggablePanel = m_objPanel.gameObject.GetComponent<UIDraggablePanel>();

        HttpClient.Instance.Request("card.php?do=GetUserCardIds", null, OnAckGetUserCardIds);
    }

    private void SortCardByStar(List<CardInfo> cardsInfo)
    {
        // Ascending star order, so lower-star cards come first within each race; List.Sort is not
        // stable, so equal-star cards may come in any order.
        cardsInfo.Sort((x, y) =>
        {
            return x.Star.CompareTo(y.Star);
        });
    }

    private void RefreshAllCardList()
    {
        m_cardListArray.Clear();

        if (m_beShowLianjun == true)
        {
            foreach( CardInfo i in m_objLianjun)
            {
                m_cardListArray.Add(i);
            }
        }
        if (m_beShowLingjun == true)
        {
            foreach (CardInfo i in m_objLingjun)
            {
                m_cardListArray.Add(i);
            }
        }
        if (m_beShowKuijun == true)
        {
            foreach (CardInfo i in m_objKuijun)
            {
                m_cardListArray.Add(i);
            }
        }
        if (m_beShowPanjun == true)
        {
            foreach (CardInfo i in m_objPanjun)
            {
                m_cardListArray.Add(i);
            }
        }
    }

    private void RefreshCardsObjs()
    {
        // Old elements are destroyed and a fresh pool is made, so any earlier recycling state is
        // dropped.
        DestroyAllCardsObj();

        m_objCards = new List<GameObject>();

        int index = 0;
        m_objRecords.Clear();

        // The pool has 10 rows whatever the card count; with 23 cards, rows 0 to 4 hold cards (row
        // 4 only its first three elements) and rows 5 to 9 are fully hidden.
        for (int i = 0; i < 10; i++)
        {
            Item item = new Item(ROW_NUM);
            item.m_n32Index = i;

            for (int j = 0; j < ROW_NUM; j++)
            {
                index = i * ROW_NUM + j;

                GameObject obj = Instantiate(m_objElementPrefab) as GameObject;
                obj.transform.parent = m_objGrids.gameObject.transform;
                obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                obj.transform.localScale = Vector3.one;
                // Zero-padded to seven digits, e.g. index 12 becomes "0000012", so alphabetical
                // name order matches index order.
                obj.name = index.ToString("0000000");

                if (index < m_cardListArray.Count)
                {
                    CardInfo cardInfo = m_cardListArray[index];

                    obj.GetComponent<CardElement>().Init(cardInfo);
                    obj.GetComponent<CardElement>().Active(cardInfo, m_userCards.ContainsKey(cardInfo.CardId));
                }
                else
                {
                    obj.gameObject.SetActive(false);
                }

                m_objCards.Add(obj);
                item.m_pobjGameObjects[j] = obj;
            }

            m_objRecords.Add(item);
        }

        m_objGrids.Reposition();

        // Scrolling is reset to the top after a rebuild, and both Y baselines for Update are taken
        // from this reset position.
        m_objDraggablePanel.transform.localPosition = Vector3.zero;
        m_objPanel.clipRange = new Vector4(0, 0, m_objPanel.clipRange.z, m_objPanel.clipRange.w);
        m_fOrignalY = m_objPanel.transform.localPosition.y;
        m_fLastY = m_objPanel.transform.localPosition.y;
    }

    private void OnAckGetUserCardIds(Response res)
    {
        // Loading ends before the result is checked, so a failed request also closes it before
        // going back.
        UISystem.Instance.OnLoadOK(gameObject);

        if (res.NetError || !res.Success)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }

        // Each id is stored only as a key; a repeated id overwrites the same entry.
        m_userCards = new Dictionary<string, string>(res.Data["CardIds"].Count);
        for (int i = 0; i < res.Data["CardIds"].Count; ++i)
        {
            m_userCards[res.Data["CardIds"][i].ToString()] = null;
        }

        m_JsonData = FileUtils.ReadResourceTextToJson("Language/cardshow");

        var cardsInfo = Singleton<CardDataBase>.Instance.GetCards(CardMask.ALL_RACE);
        for (int i = 0; i < cardsInfo.Length; ++i)
        {
            // Race strings are parsed as integers and cards outside CR_LIANJUN to CR_PAOGUN are
            // dropped; a passing race other than "1" to "4" falls to the default case and is not
            // listed.
            if (int.Parse(cardsInfo[i].Race) < (int)CARD_RACE.CR_LIANJUN || int.Parse(cardsInfo[i].Race) > (int)CARD_RACE.CR_PAOGUN)
            {
                continue;
            }

            // A card is shown only if cardshow lists its id with a value other than "0"; unlisted
            // ids are skipped as well.
            if (m_JsonData.Contains(cardsInfo[i].CardId))
            {
                if (m_JsonData[cardsInfo[i].CardId].ToString().Equals("0"))
                {
                    continue;
                }
            }
            else
            {
                continue;
            }

            switch (cardsInfo[i].Race)
            {
                case "1":
                    m_objLianjun.Add(cardsInfo[i]);
                    break;
                case "2":
                    m_objLingjun.Add(cardsInfo[i]);
                    break;
                case "3":
                    m_objKuijun.Add(cardsInfo[i]);
                    break;
                case "4":
                    m_objPanjun.Add(cardsInfo[i]);
                    break;
                default:
                    break;
            }
        }
        SortCardByStar(m_objLianjun);
        SortCardByStar(m_objLingjun);
        SortCardByStar(m_objKuijun);
        SortCardByStar(m_objPanjun);
        RefreshAllCardList();
        RefreshCardsObjs();
    }

    private void Back()
    {
        m_objGrids.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
    }

    private void ChangeColor()
    {
        // For English text the four filter backgrounds are rescaled to 80 by 58.
        if (GameClient.Instance.m_strLanguage == "en")
        {
            m_uiSpriteBackground1.transform.localScale = new Vector3(80, 58, 1);
            m_uiSpriteBackground2.transform.localScale = new Vector3(80, 58, 1);
            m_uiSpriteBackground3.transform.localScale = new Vector3(80, 58, 1);
            m_uiSpriteBackground4.transform.localScale = new Vector3(80, 58, 1);
        }

        // Called every frame from Update, so a flipped m_bChangeColor flag shows on the next
        // frame.
        if (m_bChangeColor1 == true)
        {
            m_uiSpriteBackground1.color = new Color(0.5f, 0.5f, 0.5f);
        }
        else
        {
            m_uiSpriteBackground1.color = new Color(1, 1, 1);
        }
        if (m_bChangeColor2 == true)
        {
            m_uiSpriteBackground2.color = new Color(0.5f, 0.5f, 0.5f);
        }
        else
        {
            m_uiSpriteBackground2.color = new Color(1, 1, 1);
        }
        if (m_bChangeColor3 == true)
        {
            m_uiSpriteBackground3.color = new Color(0.5f, 0.5f, 0.5f);
        }
        else
        {
            m_uiSpriteBackground3.color = new Color(1, 1, 1);
        }
        if (m_bChangeColor4 == true)
        {
            m_uiSpriteBackground4.color = new Color(0.5f, 0.5f, 0.5f);
        }
        else
        {
            m_uiSpriteBackground4.color = new Color(1, 1, 1);
        }
    }

    private void Update()
    {
        ChangeColor();

        // Recycling needs the pool; before the first rebuild the list is empty and Update only
        // recolors.
        if (m_objRecords.Count < 3)
            return;

        // Panel moved up: rows more than two rows above the current top are moved to the bottom.
        // With cellHeight 100 and the panel 450 above its start, index is 4 - 2 = 2, so rows 0 and
        // 1 become rows 10 and 11.
        if (m_fLastY < m_objPanel.transform.localPosition.y)
        {
            float dxd = m_objPanel.transform.localPosition.y - m_fOrignalY;
            int index = (int)(dxd / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;
            index -= 2;
            while (true)
            {
                if (m_objRecords[0].m_n32Index < index)
                {
                    Item it = m_objRecords[0];
                    m_objRecords.RemoveAt(0);
                    it.m_n32Index = m_objRecords[m_objRecords.Count - 1].m_n32Index + 1;
                    m_objRecords.Add(it);
                    it.SetLocalPos(new Vector3(0.0f, -it.m_n32Index * m_objGrids.cellHeight, 0.0f), m_objGrids.cellWidth);
                    // (Count + ROW_NUM - 1) / ROW_NUM is the row count rounded up: 23 cards give
                    // 27 / 5 = 5 rows, so a recycled row with index 5 or more, or below 0, is
                    // hidden instead of filled.
                    if (it.m_n32Index >= ((m_cardListArray.Count + ROW_NUM - 1) / ROW_NUM) || it.m_n32Index < 0)
                    {
                        it.Active = false;
                    }
                    else
                    {
                        it.Active = true;
                        // Active is set true first so that Init's hiding of elements in a short
                        // last row is not undone.
                        it.Init(it.m_n32Index, m_cardListArray, m_userCards);
                    }
                }
                else
                {
                    break;
                }
            }
        }
        else if (m_fLastY > m_objPanel.transform.localPosition.y)
        {
            // Panel moved down: the limit is the top row plus 8, and rows above it move to the
            // front. With cellHeight 100 and the panel 150 above its start, 1 - 2 + 10 = 9, so
            // from rows 2 to 11, rows 11 and 10 become rows 1 and 0.
            float dxd = m_objPanel.transform.localPosition.y - m_fOrignalY;
            int index = (int)(dxd / m_objGrids.cellHeight);
            m_fLastY = m_objPanel.transform.localPosition.y;
            index -= 2;
            index += 10;
            while (true)
            {
                if (m_objRecords[m_objRecords.Count - 1].m_n32Index > index)
                {
                    Item it = m_objRecords[m_objRecords.Count - 1];
                    m_objRecords.RemoveAt(m_objRecords.Count - 1);
                    it.m_n32Index = m_objRecords[0].m_n32Index - 1;
                    m_objRecords.Insert(0, it);
                    it.SetLocalPos(new Vector3(0.0f, -it.m_n32Index * m_objGrids.cellHeight, 0.0f), m_objGrids.cellWidth);
                    if (it.m_n32Index >= ((m_cardListArray.Count + ROW_NUM - 1) / ROW_NUM) || it.m_n32Index < 0)
                    {
                        it.Active = false;
                    }
                    else
                    {
                        it.Active = true;
                        it.Init(it.m_n32Index, m_cardListArray, m_userCards);
                    }
                }
                else
                {
                    break;
                }
            }
        }
        // Also refreshed when the panel did not move, keeping the direction test correct for the
        // next frame.
        m_fLastY = m_objPanel.transform.localPosition.y;
    }

    private void DestroyAllCardsObj()
    {
        for (int i = 0; i < m_objCards.Count; i++)
        {
            Destroy(m_objCards[i]);
        }
    }

    private void OnBackButton()
    {
        DestroyAllCardsObj();
        UISystem.Instance.Backward(gameObject);
    }

    /// <summary>
    /// Each filter handler flips the grey tint flag and the show flag together, rebuilds the list
    /// and pool, then schedules another grid Reposition through NextTick with 0.2f.
    /// </summary>
    private void OnClickPanjun()
    {
        if(m_bChangeColor4 == true)
        {
            m_bChangeColor4 = false;
        }
        else
        {
            m_bChangeColor4 = true;
        }

        m_beShowPanjun = !m_beShowPanjun;

        RefreshAllCardList();
        RefreshCardsObjs();
        GameClient.Instance.NextTick(delegate()
        {
            m_objGrids.Reposition();
        }, 0.2f);
    }

    private void OnClickLianjun()
    {
        if (m_bChangeColor1 == true)
        {
            m_bChangeColor1 = false;
        }
        else
        {
            m_bChangeColor1 = true;
        }

        m_beShowLianjun = !m_beShowLianjun;

        RefreshAllCardList();
        RefreshCardsObjs();
        GameClient.Instance.NextTick(delegate()
        {
            m_objGrids.Reposition();
        }, 0.2f);
    }

    private void OnClickKuijun()
    {
        if (m_bChangeColor3 == true)
        {
            m_bChangeColor3 = false;
        }
        else
        {
            m_bChangeColor3 = true;
        }

        m_beShowKuijun = !m_beShowKuijun;

        RefreshAllCardList();
        RefreshCardsObjs();
        GameClient.Instance.NextTick(delegate()
        {
            m_objGrids.Reposition();
        }, 0.2f);
    }

    private void OnClickLingjun()
    {
        if (m_bChangeColor2 == true)
        {
            m_bChangeColor2 = false;
        }
        else
        {
            m_bChangeColor2 = true;
        }

        m_beShowLingjun = !m_beShowLingjun;

        RefreshAllCardList();
        RefreshCardsObjs();
        GameClient.Instance.NextTick(delegate()
        {
            m_objGrids.Reposition();
        }, 0.2f);
    }

    /// <summary>
    /// One pooled row: ROW_NUM element objects sharing a row index, element i showing card rowIndex
    /// * ROW_NUM + i.
    /// </summary>
    public class Item
    {
        public int m_n32Index;
        public GameObject[] m_pobjGameObjects;

        public Item(int rowNM)
        {
            m_pobjGameObjects = new GameObject[rowNM];
        }

        /// <summary>
        /// Places element i at pos.x + i * space on the same y; with pos.x 0 and space 100 the
        /// elements sit at x 0, 100, 200, 300 and 400.
        /// </summary>
        public void SetLocalPos(Vector3 pos, float space)
        {
            for (int i = 0; i < m_pobjGameObjects.Length; i++)
            {
                m_pobjGameObjects[i].transform.localPosition = new Vector3(pos.x + i * space, pos.y, pos.z);
            }
        }

        public bool Active 
        {
            set
            {
                for (int i = 0; i < m_pobjGameObjects.Length; i++)
                {
                    m_pobjGameObjects[i].gameObject.SetActive(value);
                }
            }
        }

        public void Init(int rowIndex, List<CardInfo> cardsInfo, Dictionary<string, string> userCards)
        {
            for (int i = 0; i < m_pobjGameObjects.Length; i++)
            {
                int cardIndex = rowIndex * ROW_NUM + i;
                // Elements past the end of the list are hidden, which covers the partly filled
                // last row.
                if (cardIndex >= cardsInfo.Count)
                {
                    m_pobjGameObjects[i].gameObject.SetActive(false);
                    continue;
                }
                CardInfo cardInfo = cardsInfo[cardIndex];

                m_pobjGameObjects[i].GetComponent<CardElement>().Init(cardInfo);
                m_pobjGameObjects[i].GetComponent<CardElement>().Active(cardInfo, userCards.ContainsKey(cardInfo.CardId));
            }
        }
    }
}
