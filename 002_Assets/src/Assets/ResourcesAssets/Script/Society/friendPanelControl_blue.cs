/*
 * Fills one row of the main friend list from the cached Friend record for a uid, and opens that
 * friend's detail screen on click. Init can run again on the same row with a different uid, as the
 * list's scroll recycling does, so both energy buttons are set in each of their two states. The
 * stored list object is handed on to the detail screen.
 */
using UnityEngine;
using LitJson;

public class friendPanelControl_blue : MonoBehaviour
{
  public GameObject m_objHeaderPic;
  public GameObject m_objHeaderBgPic;
  public GameObject m_objWinRate;
  public GameObject m_objRank;
  public GameObject m_objLevel;
  public GameObject m_objName;
  public GameObject m_objEnergySurplusBackground;
  public GameObject m_objEnergySendBackground;
  public GameObject m_objUIBackground;
  public BoxCollider m_objBigCollider;
  public BoxCollider m_objSmallCollider;

  public GameObject[] buttonTag = new GameObject[2];

  private string m_strFriendId;
  private GameObject m_objInterface;
  /// <summary>
  /// Uid most recently bound by Init.
  /// </summary>
  public string GetFriendId() { return m_strFriendId; }

  /// <summary>
  /// Looks up the uid in UserData's friend cache and fills the avatar, win rate, rank (0 shown as a
  /// dash), level and name from that record.
  /// </summary>
  public void Init(string id, GameObject obj)
  {
    m_objInterface = obj;
    m_strFriendId = id;

    Friend friend = UserData.Instance.Friends.GetFriend(id);

    UITexture objTexture = m_objHeaderPic.GetComponent<UITexture>();
    string path = "";
    path = Common.GetCardHeadPath(friend.Avatar, friend.Sex);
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
    objUILabel.text = friend.WinRate + "%";

    objUILabel = m_objRank.GetComponent<UILabel>();
    objUILabel.text = friend.Rank.ToString();
    if (objUILabel.text == "0")
    {
      objUILabel.text = "-";
    }

    objUILabel = m_objLevel.GetComponent<UILabel>();
    objUILabel.text = "Lv " + friend.Level;

    UILabel lable = m_objName.GetComponent<UILabel>();
    lable.text = friend.Name;
    // For English text, the win rate label is moved, both stat labels are rescaled and the button
    // text is made larger.
    if (GameClient.Instance.m_strLanguage == "en")
    {
      m_objWinRate.transform.localPosition = new Vector3(246.9f, -33, 0f);
      m_objWinRate.transform.localScale = new Vector2(35, 35);
      m_objRank.transform.localScale = new Vector2(35, 35);
      buttonTag[0].GetComponent<StringIDLabel>().FontSize = new Vector2(40, 40);
      buttonTag[1].GetComponent<StringIDLabel>().FontSize = new Vector2(40, 40);
    }


    // A VIP head frame shows only when isHideVip is set, the VIP level is above 3 and the effect
    // number is positive. Effect 2 selects the sprite head2.
    if (friend.isHideVip && friend.VipLevel > 3 && int.Parse(friend.VipEffect) > 0)
    {
      string head = "head" + friend.VipEffect;
      UISprite objUISprite = m_objHeaderBgPic.GetComponent<UISprite>();
      objUISprite.spriteName = head;
    }

    // With EnergySurplus false, the button is greyed and disabled and its label turns orange.
    // Otherwise it is restored with a green label. Both branches are needed because a recycled row
    // may still hold another friend's state.
    if (friend.EnergySurplus == false)
    {
      UISprite objUISprite = m_objEnergySurplusBackground.GetComponent<UISprite>();
      objUISprite.spriteName = "button_0_gray";

      UIButton objUIImageButton = m_objEnergySurplusBackground.transform.parent.GetComponent<UIButton>();
      objUIImageButton.enabled = false;

      StringIDLabel objDesc = m_objEnergySurplusBackground.transform.parent.GetComponentInChildren<StringIDLabel>();
      objDesc.color = new Color32(254, 176, 42, 255);
    }
    else
    {
      UISprite objUISprite = m_objEnergySurplusBackground.GetComponent<UISprite>();
      objUISprite.spriteName = "button_0";

      UIButton objUIImageButton = m_objEnergySurplusBackground.transform.parent.GetComponent<UIButton>();
      objUIImageButton.enabled = true;

      StringIDLabel objDesc = m_objEnergySurplusBackground.transform.parent.GetComponentInChildren<StringIDLabel>();
      objDesc.color = new Color(83 / 255f, 251 / 255f, 83 / 255f);
    }

    // The send button follows EnergySend in the same way, with no label colour change.
    if (friend.EnergySend == false)
    {
      UISprite objUISprite = m_objEnergySendBackground.GetComponent<UISprite>();
      objUISprite.spriteName = "button_0_gray";

      UIButton objUIImageButton = m_objEnergySendBackground.transform.parent.GetComponent<UIButton>();
      objUIImageButton.enabled = false;
    }
    else
    {
      UISprite objUISprite = m_objEnergySendBackground.GetComponent<UISprite>();
      objUISprite.spriteName = "button_0";

      UIButton objUIImageButton = m_objEnergySendBackground.transform.parent.GetComponent<UIButton>();
      objUIImageButton.enabled = true;
    }
  }

  /// <summary>
  /// Opens the detail screen and hands it the list screen and this row's uid.
  /// </summary>
  void OnClickFriend()
  {
    UISystem.Instance.CreateLayer("Society/friend/FriendDetailInterface",
    delegate (GameObject layer)
    {
      FriendDetailInfo obj = layer.GetComponent<FriendDetailInfo>();
      obj.Init(m_objInterface, m_strFriendId);
    });
  }

}
