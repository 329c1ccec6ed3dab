/*
 * Fills one row of a friend list from a JSON record and reports clicks back to the screen that
 * created it. Init_ stores the uid, the source screen name and the parent object. OnClick uses
 * these to choose between friendSearchInterface and FriendApplyInterface and to pass the selection
 * on. PrimaryColor puts back the grey background, and Update keeps both colliders sized to the
 * background every frame.
 */
using UnityEngine;
using LitJson;

public class friendPanelControl_black : MonoBehaviour
{
  public GameObject m_objHeaderPic;
  public GameObject m_objWinRate;
  public GameObject m_objRank;
  public GameObject m_objLevel;
  public GameObject m_objName;
  public GameObject m_objButtonBackground;
  public BoxCollider m_objBigCollider;
  public BoxCollider m_objSmallCollider;

  public GameObject[] buttonTag = new GameObject[2];

  private GameObject m_Parent = null;
  private string m_strUid = "";
  private string m_Src = "";
  
  /// <summary>
  /// Returns the row's own object after filling it. The head path includes Sex only when the record
  /// has that key. Win rate is an integer percent of wins over games: 3 wins and 1 loss give 300 /
  /// 4 = 75%, and no games give 0% without a division by zero. A rank of 0 shows as a dash.
  /// </summary>
  public GameObject Init_(int n32Pos, JsonData data, string src, GameObject parent)
  {
    // For English text, the win rate and rank labels are moved and the button text is made larger.
    if (GameClient.Instance.m_strLanguage == "en")
    {
      m_objWinRate.transform.localPosition = new Vector3(246.9f,-33,0f);
      m_objRank.transform.localPosition = new Vector3(473.7f, -33, 0f);
      buttonTag[0].GetComponent<StringIDLabel>().FontSize = new Vector2(40, 40);
      buttonTag[1].GetComponent<StringIDLabel>().FontSize = new Vector2(40, 40);
    }


    m_Src = src;
    m_Parent = parent;

    // The position number makes each row's name different, for example friendPanel_black_3.
    base.gameObject.name = "friendPanel_black_" + (n32Pos).ToString();

    m_strUid = data["Uid"].ToString();

    UITexture objTexture = m_objHeaderPic.GetComponent<UITexture>();
    string path = "";
    if (data.Contains("Sex"))
      path = Common.GetCardHeadPath(data["Avatar"].ToString(), data["Sex"].ToString());
    else
      path = Common.GetCardHeadPath(data["Avatar"].ToString());
    ResourceSystem.Load(path, delegate (Object asset)
    {
      if (asset != null)
      {
        if (objTexture != null)
        {
          objTexture.mainTexture = asset as Texture;
        }
      }
    });

    UILabel objUILabel = m_objWinRate.GetComponent<UILabel>();
    int wins = int.Parse(data["Win"].ToString());
    int lose = int.Parse(data["Lose"].ToString());
    if (wins == 0 && lose == 0)
    {
      objUILabel.text = "0%";
    }
    else
    {
      objUILabel.text = (wins * 100 / (wins + lose)).ToString() + "%";
    }

    objUILabel = m_objRank.GetComponent<UILabel>();
    objUILabel.text = data["Rank"].ToString();
    if (objUILabel.text == "0")
    {
      objUILabel.text = "-";
    }

    objUILabel = m_objLevel.GetComponent<UILabel>();
    objUILabel.text = "Lv " + data["Level"].ToString();

    UILabel lable = m_objName.GetComponent<UILabel>();
    lable.text = data["NickName"].ToString();

    // Only sprites from the ui_text atlas are set to their pixel size.
    UISprite[] SpriteArray = base.gameObject.transform.GetComponentsInChildren<UISprite>();
    foreach (UISprite iter in SpriteArray)
    {
      if (iter.atlas.name != "ui_text")
        continue;
      iter.MakePixelPerfect();
    }

    return base.gameObject;
  }

  /// <summary>
  /// Switches the background to the reel sprite, then passes this row's uid and object to the
  /// parent screen named by m_Src. Any other m_Src only changes the sprite.
  /// </summary>
  void OnClick()
  {
    UISprite objUISprite = m_objButtonBackground.GetComponent<UISprite>();
    objUISprite.spriteName = "reel";

    if (m_Src == "friendSearchInterface")
    {
      friendSearchInterface friendSearchI =
          m_Parent.GetComponent<friendSearchInterface>();
      friendSearchI.SetSelectFriend(m_strUid, gameObject);
    }
    else if (m_Src == "FriendApplyInterface")
    {
      FriendApplyInterface friendApplyI =
          m_Parent.GetComponent<FriendApplyInterface>();
      friendApplyI.SetSelectFriend(m_strUid, gameObject);

    }
  }

  /// <summary>
  /// Puts the background back to the reel_grey sprite.
  /// </summary>
  public void PrimaryColor()
  {
    UISprite objUISprite = m_objButtonBackground.GetComponent<UISprite>();
    objUISprite.spriteName = "reel_grey";
  }

  /// <summary>
  /// Recomputed every frame so the colliders follow any scaling of the background. The big collider
  /// is 20 taller and centred 10 up; the small one matches the background. Both are centred at half
  /// width, so a 600 by 120 background gives a big collider of 600 by 140 centred at (300, 10).
  /// </summary>
  void Update()
  {
    m_objBigCollider.size = new Vector3(m_objButtonBackground.transform.localScale.x,
        m_objButtonBackground.transform.localScale.y + 20,
        m_objBigCollider.size.z);
    m_objBigCollider.center = new Vector3(m_objButtonBackground.transform.localScale.x / 2,
        10,
        m_objBigCollider.center.z);



    m_objSmallCollider.size = new Vector3(m_objButtonBackground.transform.localScale.x,
        m_objButtonBackground.transform.localScale.y,
        m_objSmallCollider.size.z);

    m_objSmallCollider.center = new Vector3(m_objSmallCollider.size.x / 2,
        m_objSmallCollider.center.y,
        m_objSmallCollider.center.z);
  }

}
