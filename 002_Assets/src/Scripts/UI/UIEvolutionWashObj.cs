/*
 * Fills one row of the wash result panel from a user card id, two skill ids, a level string and a
 * wash count. Init first looks the card up in UserData; if no card is found it logs and returns
 * before any label is touched. Otherwise it sets the count, level and old and new skill name
 * labels, and hides the preview object when isPreview is false. It then resizes ui_text sprites to
 * their pixel size and, for English, restyles the skill labels.
 */
using UnityEngine;
/*
 洗炼模块 - 服务器数据
 */
public class EvolutionWashObj : MonoBehaviour
{
    public UILabel m_labelWashTime;		//탱錦늴鑒(呵겨槨珂쇌닸넨탱錦)
    public UILabel m_labelMaxLevel;		//槨탱錦병빳륜늪걸섬
    public UILabel m_labelSkilEl;		//錦맣품생직콰
    public UILabel m_labelSkilE2;		//樞생직콰
    public GameObject m_LabelPreview;	//無崗槨显빌
    
    /// <summary>
    /// Init UI元素
    /// </summary>
    /// <param name="id">사신돨ID</param>
    /// <param name="strSkillNew">脣탱槨왠齡돨세콰</param>
    public void Init(string id, string strSkillNew, string strSkillLevel, string strSkillOld, int washTime, bool isPreview)
    {
        // For English, only StringIDLabel children whose GameObject is named "name" get a 30x30
        // font size; all others are skipped.
        if (GameClient.Instance.m_strLanguage == "en")
        {
            StringIDLabel[] strLabel = transform.gameObject.GetComponentsInChildren<StringIDLabel>();
            foreach (StringIDLabel obj in strLabel)
            {
                if (obj.gameObject.name != "name")
                {
                    continue;
                }
                obj.FontSize = new Vector2(30, 30);
            }
        }

        // Cards takes priority. CardGroup is used only when Cards itself is null, not when Cards
        // lacks the id.
        UserCardInfo userCard = null;
        if (UserData.Instance.Cards != null)
        {
            userCard = UserData.Instance.Cards.GetUserCardInfo(id);
        }
        else if (UserData.Instance.CardGroup != null)
        {
            userCard = UserData.Instance.CardGroup.GetUserCardInfo(id);
        }
        if (userCard == null)
        {
            DebugLog.LogError("userCard == null");
            return;
        }

        CardInfo card = CardDataBase.Instance.GetCardForID(userCard.CardId);

        // The shown count is washTime when there is no old skill and washTime + 1 otherwise; e.g.
        // washTime 3 with an old skill shows 4.
        if (string.IsNullOrEmpty(strSkillOld))
        {
            m_labelWashTime.text = washTime.ToString();
        }
        else
        {
            m_labelWashTime.text = (washTime + 1).ToString();
        }
        m_labelMaxLevel.text = strSkillLevel;
        // The old skill label is cleared both when no old id is given and when SkillDataBase has
        // no entry for it.
        if (string.IsNullOrEmpty(strSkillOld))
        {
            m_labelSkilEl.text = null;
        }
        else if (SkillDataBase.Instance.GetSkillData(strSkillOld) == null)
        {
            m_labelSkilEl.text = null;
        }
        else
        {
            m_labelSkilEl.text = SkillDataBase.Instance.GetSkillData(strSkillOld).Name;
        }
        // With no new skill id, the second label keeps whatever text it already had.
        if (!string.IsNullOrEmpty(strSkillNew))
        {
            m_labelSkilE2.text = SkillDataBase.Instance.GetSkillData(strSkillNew).Name;
        }
        // The preview object is only ever hidden here, never re-shown, so a reused row stays
        // hidden after one non-preview call.
        if (isPreview == false)
        {
            m_LabelPreview.SetActive(false);
        }

        // Only sprites from the atlas named ui_text are snapped to their native pixel size; all
        // other sprites keep their layout size.
        UISprite[] spriteArray = transform.gameObject.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in spriteArray)
        {
            if (sprite.atlas.name != "ui_text")
            {
                continue;
            }
            sprite.MakePixelPerfect();
        }

        // English text gets a top-left pivot and a fixed 550 line width so that longer skill names
        // wrap inside the row; the two labels differ only in vertical offset.
        if (GameClient.Instance.m_strLanguage == "en")
        {
            m_labelSkilEl.pivot = UIWidget.Pivot.TopLeft;
            m_labelSkilEl.transform.localPosition = new Vector3(16.71f, -13.8f, -3f);
            m_labelSkilEl.transform.localScale = new Vector2(28, 28);
            m_labelSkilEl.lineWidth = 550;

            m_labelSkilE2.pivot = UIWidget.Pivot.TopLeft;
            m_labelSkilE2.transform.localPosition = new Vector3(16.71f, -27.1f, -3f);
            m_labelSkilE2.transform.localScale = new Vector2(28, 28);
            m_labelSkilE2.lineWidth = 550;
        }
    }
}
