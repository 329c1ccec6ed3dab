/*
 * Invite code entry window: Start resizes the ui_text sprites to pixel size and clears the loading
 * indicator, and OnReturn destroys the window.
 */
using UnityEngine;
using Renbemex;

public class InviteCodePrefab : MonoBehaviour
{
  public UIInput m_objInviteCode;

  public void Init(GameObject obj)
  {

  }

  void Start()
  {
    var uiSprites = gameObject.transform.GetComponentsInChildren<UISprite>();
    foreach (var uiSprite in uiSprites)
    {
      if (uiSprite.atlas.name != "ui_text") continue;

      uiSprite.MakePixelPerfect();
    }

    UISystem.Instance.OnLoadOK(this.gameObject);
  }

  void OnClickOk()
  {
    string code = m_objInviteCode.text;

    UISystem.Instance.ShowLoading(this.gameObject);

  }

  void OnReturn()
  {
    GameObject.Destroy(this.gameObject);
  }
}
