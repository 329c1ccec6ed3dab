/*
 * Shows one chosen card or rune, looked up by the user's own id. SetCard and SetRune fill the same
 * name, level, star and icon widgets from the user's card or rune record. Both also set m_bIsCard,
 * which decides the message sent on click. Clicking notifies ancestors with OnRemoveCard or
 * OnRemoveRune and the id, then detaches and destroys the entry.
 */
using UnityEngine;
using LitJson;

public class PreyCardRune : MonoBehaviour
{
    public StringIDLabel	m_labelName;
    public UILabel			m_labelLevel;
    public StarNumManager	m_StarNumManager;
    public UITexture		m_texIcon;
    private string			m_strID;

    public GameObject[] buttonTag = new GameObject[4];

    /// <summary>
    /// True after SetCard and false after SetRune; OnClick picks the removal message from it.
    /// </summary>
    private bool			m_bIsCard = true;
    
    void Awake()
    {
        // With its own UIPanel removed, this object's widgets are drawn by the nearest parent
        // panel.
        UIPanel panel = transform.GetComponent<UIPanel>();
        if(panel != null)
        {
            Destroy(panel);
        }
    }

    /// <summary>
    /// Init the specified id.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void Init(JsonData id)
    {
        // The JSON value is converted to its string form and treated as a card id; runes have to
        // go through SetRune.
        SetCard(id.ToString());
    }

    /// <summary>
    /// 设置卡牌图标和信息
    /// </summary>
    /// <param name="id">ID.</param>
    public void SetCard(string id)
    {
        // m_bIsCard is set before the lookup, so an unknown id still switches the click message
        // while m_strID and the widgets keep their old values.
        m_bIsCard = true;
        UserCardInfo userCard = UserData.Instance.Cards.GetUserCardInfo(id);
        if (userCard != null)
        {
            m_strID = id;
            CardInfo cardInfo = CardDataBase.Instance.GetCardForID(userCard.CardId);
            m_labelName.text = cardInfo.CardName;
            // set star
            m_labelName.color = cardInfo.StarColor;
            m_labelLevel.text = userCard.Level.ToString();
            m_StarNumManager.setStarNum(cardInfo.Star);

            // The English layout moves the three tag labels to y 32, -2 and -33 with 28-size
            // fonts. It also repositions and rescales buttonTag[3], which SetRune leaves alone.
            if (GameClient.Instance.m_strLanguage == "en")
            {
                buttonTag[0].GetComponent<StringIDLabel>().FontSize = new Vector2(28, 28);
                buttonTag[0].GetComponent<StringIDLabel>().transform.localPosition = new Vector3(-45f, 32f, 0f);
                buttonTag[2].GetComponent<StringIDLabel>().FontSize = new Vector2(28, 28);
                buttonTag[2].GetComponent<StringIDLabel>().transform.localPosition = new Vector3(-45f, -2f, 0f);
                buttonTag[1].GetComponent<StringIDLabel>().FontSize = new Vector2(28, 28);
                buttonTag[1].GetComponent<StringIDLabel>().transform.localPosition = new Vector3(-45f, -33f, 0f);
                buttonTag[3].transform.localPosition = new Vector3(43.61f, -6.44f, -1f);
                buttonTag[3].transform.localScale = new Vector2(30f, 30f);
                m_labelLevel.transform.localPosition = new Vector3(135f, -34f, -1.7f);
            }

            // The icon arrives through a callback, which checks for a null asset and for a texture
            // reference that has become null before assigning.
            ResourceSystem.Load(Common.GetCardHeadPath(userCard.CardId),
            delegate(Object asset)
            {
                if (asset != null && m_texIcon != null)
                {
                    m_texIcon.mainTexture = asset as Texture;
                }
            });
        }
    }

    public void SetRune(string id)
    {
        m_bIsCard = false;
        // Runes are looked up in UserData.Instance.Runes and RuneDataBase, and the icon path comes
        // from GetRuneImgPath instead of the card head path.
        UserRuneInfo userRune = UserData.Instance.Runes.GetUserRuneInfo(id);
        if (userRune != null)
        {
            m_strID = id;
            RuneInfo runeInfo = RuneDataBase.Instance.GetRuneForID(userRune.RuneId);
            m_labelName.text = runeInfo.RuneName;
            // set star
            m_labelName.color = runeInfo.StarColor;
            m_labelLevel.text = userRune.Level.ToString();
            m_StarNumManager.setStarNum(runeInfo.Star);

            if (GameClient.Instance.m_strLanguage == "en")
            {
                buttonTag[0].GetComponent<StringIDLabel>().FontSize = new Vector2(28, 28);
                buttonTag[0].GetComponent<StringIDLabel>().transform.localPosition = new Vector3(-45f, 32f, 0f);
                buttonTag[2].GetComponent<StringIDLabel>().FontSize = new Vector2(28, 28);
                buttonTag[2].GetComponent<StringIDLabel>().transform.localPosition = new Vector3(-45f, -2f, 0f);
                buttonTag[1].GetComponent<StringIDLabel>().FontSize = new Vector2(28, 28);
                buttonTag[1].GetComponent<StringIDLabel>().transform.localPosition = new Vector3(-45f, -33f, 0f);
                m_labelLevel.transform.localPosition = new Vector3(135f, -34f, -1.7f);
            }

            ResourceSystem.Load(Common.GetRuneImgPath(userRune.RuneId),
            delegate(Object asset)
            {
                if (asset != null && m_texIcon != null)
                {
                    m_texIcon.mainTexture = asset as Texture;
                }
            });
        }
    }
    /// <summary>
    /// 点击头像
    /// </summary>
    private void OnClick()
    {
        if (m_bIsCard)
        {
            gameObject.SendMessageUpwards("OnRemoveCard", m_strID, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            gameObject.SendMessageUpwards("OnRemoveRune", m_strID, SendMessageOptions.DontRequireReceiver);
        }

        // The entry is detached first so that it leaves its parent's hierarchy at once, because
        // Destroy only takes effect at the end of the frame.
        transform.parent = null;
        Destroy(gameObject);
    }
}
