/*
 * Drives the muse (meditation) main screen. It shows coins, four NPC portraits and up to ten
 * collected pieces. Each crafting click asks the server for a piece from the selected NPC, and
 * "handle" trades all pieces in at once. NPCs the server lists are drawn with their original
 * shader and the others with a white shader, and that shader comparison is what ChangeSelect uses
 * to tell which NPCs can be chosen. m_n32AwardItemCnt is both the number of filled piece slots and
 * the slot index the next award goes into. When the wrapper is paused, crafting and handling build
 * fixed local results instead of calling the server.
 */
using LitJson;
using UnityEngine;

public class MuseMainInterface : MonoBehaviour
{
	public UIGrid m_objPiecesGrid;
    public UILabel m_labelCoins;
    public GameObject[] buttonTag = new GameObject[4];
	public Shader m_objShaderWhite;
	private Shader m_objShaderOrigin;
	public UITexture[] m_objNpc = new UITexture[4];
    public GameObject[] m_objPieces = new GameObject[ 10 ];
    public UIGrid m_objPieceGrids;
    public GameObject m_objShowHandleRusultPrefab;
    public GameObject m_objPiecePrefab;
    private Effect m_objSelectNpcEffect;
	/// <summary>
	/// Zero-based NPC index; -1 until RefreshShow or a click chooses one. It is sent to the server
	/// as index + 1.
	/// </summary>
	private int m_n32SelectNpcIndex = -1;

    public UITexture m_texBlackPlane;
    public MuseIUIWrapper m_objWrapper = new MuseIUIWrapper();

	/// <summary>
	/// IsPaused is checked after guide events. While paused, ClickMuse and OnClickHandle use fixed
	/// data, and Exchange and Back are ignored.
	/// </summary>
	public class MuseIUIWrapper : IUIWrapper {
		private bool m_bStop = false;
		public void Pause() {
			m_bStop = true;
		}
		public void Resume() {
			m_bStop = false;
		}
		public bool IsPaused() {
			return m_bStop;
		}
		public void Control(string param) {
		}
	}

    void OnLoad (UISystem.LoadOperation op) {
        // The black plane fades from opaque to transparent over one second; OnBlackAlphaFinish
        // hides it.
        if (UserSettings.D3CameraMoving == false) {
            m_texBlackPlane.gameObject.SetActive(true);
            TweenAlpha t = m_texBlackPlane.GetComponent<TweenAlpha>();
            t.from = 1; t.to = 0; t.duration = 1;
            t.enabled = true;
        }
        op.bInLoading = true;
        HttpClient.Instance.Request ("meditation.php?do=Info", null, OnAckGetMuseInfo);
		// Reads NPC 0's shader before anything whitens it, so m_objShaderOrigin keeps the unlocked
		// look that RefreshShow restores.
		m_objShaderOrigin = m_objNpc [0].shader;
		m_objNpc [0].shader = m_objShaderWhite;
        if (GameClient.Instance.m_strLanguage == "en") {
            for (int i = 0; i < buttonTag.Length; i++) {
                StringIDLabel t = buttonTag[i].GetComponent<StringIDLabel>();
                t.FontSize = new Vector2 (40, 40);
            }
        }
	}

    private int m_n32AwardItemCnt;
    private JsonData m_JsFresh1;
    private JsonData m_JsFresh2;
    void OnAckGetMuseInfo(Response res) {
        UISystem.Instance.OnLoadOK (gameObject);
        if (res.NetError || res.Success == false) {
            UISystem.Instance.Backward (gameObject);
            return;
        }
        RefreshShow (res);
        // Awards are placed from slot 0, and the count then becomes the next free slot.
        for (int i = 0; i < res.Data["AwardList"].Count; i++) {
            m_objPieces[i].GetComponent<piecePrefab>().Init (res.Data["AwardList"][i], this);
        }
        m_n32AwardItemCnt = res.Data["AwardList"].Count;
        m_objPiecesGrid.Reposition ();
		Singleton<GuideSystem>.Instance.OnEvent (GuideCondition.EnterMuse, m_objWrapper);
    }

    private void RefreshShow (Response res) {
        // Coins are parsed back from the label text, so the stored value matches what is
        // displayed.
        m_labelCoins.text = res.Data["Coins"].ToString();
        UserData.Instance.Info.Coins = int.Parse (m_labelCoins.text);
        int max = -1;
        for (int i = 0; i < m_objNpc.Length; i++) {
			m_objNpc[i].shader = m_objShaderWhite;
        }
        for (int i = 0; i < res.Data["NpcList"].Count; i++) {
            // NpcList ids are one-based. Example: ["1","3"] restores NPCs 0 and 2, and the
            // highest, 2, becomes the selection.
            int index = int.Parse (res.Data["NpcList"][i].ToString ()) - 1;
			m_objNpc[index].shader = m_objShaderOrigin;
            if (index > max) {
                max = index;
            }
        }

        if (max != -1) {
			m_n32SelectNpcIndex = max;
            if (m_objSelectNpcEffect != null) {
                Destroy (m_objSelectNpcEffect.gameObject);
            }
            // The effect is created asynchronously; the callback parents it beside the portrait of
            // the captured max index.
            Effect.Create("fx_card_active", delegate (Effect effect) {
                m_objSelectNpcEffect = effect;
                m_objSelectNpcEffect.transform.parent = m_objNpc[max].transform.parent;
                m_objSelectNpcEffect.transform.localScale = Vector3.one;
                m_objSelectNpcEffect.transform.localPosition = new Vector3(0, 0, 0);
            });
        }
    }

    // 点击打造
	void OnClickMuse() {
		// Below step 16 of fresh step "5", crafting runs directly; otherwise a three-choice box is
		// shown.
		if (UserData.Instance.Info.GetFreshStep("5") < 16) {
			ClickMuse ();
		} else {
			UISystem.Instance.CreateMessageBox ("CommonWindows/MuseMsgBox", delegate (GameObject layer) {
				MessageBox box = layer.GetComponent<MessageBox>();
				box.SetCallback (delegate (int ret) {
					if (ret == 0) { // 取消
						return ;
					} else if (ret == 1) { // 打造一次
						ClickMuse ();
						UISystem.Instance.ShowLoading (gameObject);
					} else if (ret == 2) {	// 清理画板
						if (UserData.Instance.Info.isCardUser == false) {
							UISystem.Instance.CreateMessageBox ("CommonWindows/Alpha_MsgBox", delegate (GameObject layer1) {
								Alpha_MsgBox msg = layer1.GetComponent<Alpha_MsgBox>();
								msg.Init ("notOpenAutoClearMaze", "dialog_sclose");
							});
							return ;
						}
                        // Auto-crafting is refused while pieces are held; otherwise ten crafts are
                        // queued with delay arguments i/3, which are 0, 0.33 and so on up to 3.
                        if (m_n32AwardItemCnt != 0) {
                            UISystem.Instance.CreateMessageBox ("CommonWindows/Alpha_MsgBox", delegate (GameObject resbox) {
                                Alpha_MsgBox box = resbox.GetComponent<Alpha_MsgBox>();
                                box.Init ("chulijuanzhou", "dialog_sclose");
                            });
                        } else {
                            for (int i = 0; i < 10; ++i) {
                                GameClient.Instance.NextTick(delegate() {
                                    ClickMuse();
                                }, ((float)(i)) / 3);
                            }
                        }
					}
				});
			});
		}
	}

    void ClickMuse() {
        // The guide event comes first because it may pause the wrapper, which changes what this
        // call does.
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.GetMuseResult, m_objWrapper);
        if (m_objWrapper.IsPaused()) {
            // While paused, the first call adds a fixed Type 3 piece. The second adds a Type 2
            // piece and selects NPC 1. Later calls do nothing.
            if (m_JsFresh1 == null && m_JsFresh2 == null) {
                m_JsFresh1 = new JsonData();
                m_JsFresh1["Type"] = "3";
                m_JsFresh1["Value"] = "1";
                
                m_objPieces[m_n32AwardItemCnt].GetComponent<piecePrefab>().Init (m_JsFresh1, this);
                m_n32AwardItemCnt++;
                return ;
            } else if (m_JsFresh1 != null && m_JsFresh2 == null) {
                m_JsFresh2 = new JsonData();
                m_JsFresh2["Type"] = "2";
                m_JsFresh2["Value"] = "3";
                m_objPieces[m_n32AwardItemCnt].GetComponent<piecePrefab>().Init(m_JsFresh2, this);
                m_n32AwardItemCnt++;
                m_n32SelectNpcIndex = 1;
                if (m_objSelectNpcEffect != null) {
                    Destroy (m_objSelectNpcEffect.gameObject);
                }
                Effect.Create("fx_card_active", delegate (Effect effect) {
                    m_objSelectNpcEffect = effect;
                    m_objSelectNpcEffect.transform.parent = m_objNpc[m_n32SelectNpcIndex].transform.parent;
                    m_objSelectNpcEffect.transform.localScale = Vector3.one;
                    m_objSelectNpcEffect.transform.localPosition = new Vector3(0, 0, 0);
                });
            }
            return ;
        }
        WWWForm client = new WWWForm();
        // If no NPC has been selected, the index -1 is sent as "0".
        client.AddField("NpcId", (m_n32SelectNpcIndex + 1).ToString());
        HttpClient.Instance.Request ("meditation.php?do=Npc", client, OnAckMuse);
        UISystem.Instance.ShowLoading (gameObject);
    }

    private void OnAckMuse(Response res) {
        UISystem.Instance.OnLoadOK (gameObject);
        if (res.NetError || res.Success == false) {
            return;
        }
        RefreshShow (res);
        // show award
        m_objPieces[m_n32AwardItemCnt].GetComponent<piecePrefab>().Init (res.Data["AwardItem"], this);
        m_n32AwardItemCnt++;
    }

    // 点击整理
    private void OnClickHandle () {
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.ClickButtonMuseHandle, m_objWrapper);
        if (m_objWrapper.IsPaused()) {
            // The fixed result adds 1200 coins, sells the Type 3 piece and rewards the Type 2
            // piece, mirroring the two pieces ClickMuse adds while paused.
            string str = "{\"Coins\":" + (UserData.Instance.Info.Coins + 1200).ToString() + ",\"Sells\":[{\"Type\":3,\"Value\":1,\"Num\":1}],\"Rewards\":[{\"Type\":2,\"Value\":3,\"Num\":1}]}";
            JsonData js = JsonMapper.ToObject(str);
            GameObject prefab = Instantiate(m_objShowHandleRusultPrefab) as GameObject;
            prefab.transform.parent = gameObject.transform;
            prefab.transform.localScale = Vector3.one;
            prefab.transform.localPosition = new Vector3(0, 0, -25);
            prefab.GetComponent<ShowHandleRusult>().Init(js, this);
            // Selection and piece count are reset locally, because no Info request follows in this
            // path.
            m_n32SelectNpcIndex = 0;
            m_n32AwardItemCnt = 0;
            if (m_objSelectNpcEffect != null) {
                Destroy (m_objSelectNpcEffect.gameObject);
            }
            Effect.Create("fx_card_active", delegate (Effect effect) {
                m_objSelectNpcEffect = effect;
                m_objSelectNpcEffect.transform.parent = m_objNpc[m_n32SelectNpcIndex].transform.parent;
                m_objSelectNpcEffect.transform.localScale = Vector3.one;
                m_objSelectNpcEffect.transform.localPosition = new Vector3(0, 0, 0);
            });
            for (int i = 0; i < m_objPieces.Length; i++) {
                m_objPieces[i].GetComponent<piecePrefab>().Clear();
            }
            return ;
        }
        // With no pieces held, nothing is sent to the server.
        if (m_n32AwardItemCnt == 0) {
            return ;
        }
        HttpClient.Instance.Request ("meditation.php?do=Deal", null, OnAckHandle);
        UISystem.Instance.ShowLoading (gameObject);
    }

    private void OnAckHandle(Response res) {
        if (res.NetError || res.Success == false) {
            UISystem.Instance.OnLoadOK (gameObject);
            return;
        }
        // The result popup sits at z -25, in front of the screen's own widgets.
        GameObject prefab = Instantiate(m_objShowHandleRusultPrefab) as GameObject;
        prefab.transform.parent = gameObject.transform;
        prefab.transform.localScale = Vector3.one;
        prefab.transform.localPosition = new Vector3(0, 0, -25);

        prefab.GetComponent<ShowHandleRusult>().Init(res.Data, this);
        for (int i = 0; i < m_objPieces.Length; i++) {
            m_objPieces[i].GetComponent<piecePrefab>().Clear();
        }
        // 刷新
        HttpClient.Instance.Request ("meditation.php?do=Info", null, OnAckGetMuseInfo);
    }

    void OnClickNpc1 () {
		ChangeSelect (0);
    }

    void OnClickNpc2 () {
		ChangeSelect (1);
    }

    void OnClickNpc3 () {
		ChangeSelect (2);
    }

    void OnClickNpc4 () {
		ChangeSelect (3);
    }

    void ChangeSelect (int i) {
		// The effect moves only to an NPC with the original shader, meaning one the server listed,
		// and only when that NPC is not already selected; the index itself is updated in every
		// case.
		if (m_objNpc[i].shader == m_objShaderOrigin && i != m_n32SelectNpcIndex) {
			if (m_objSelectNpcEffect != null) {
				Destroy (m_objSelectNpcEffect.gameObject);
			}
			Effect.Create("fx_card_active", delegate (Effect effect) {
				m_objSelectNpcEffect = effect;
				m_objSelectNpcEffect.transform.parent = m_objNpc[i].transform.parent;
				m_objSelectNpcEffect.transform.localScale = Vector3.one;
				m_objSelectNpcEffect.transform.localPosition = new Vector3(0, 0, 0);
			});
		}
        m_n32SelectNpcIndex = i;
    }

	private void OnClickExchange() {
		if (m_objWrapper.IsPaused()) {
		    return;
		}
		// Ignored while the wrapper is paused.
		UISystem.Instance.CreateLayer ("Muse/ExChange");
	}

    void OnClickBack() {
		if (m_objWrapper.IsPaused()) {
			return ;
		}
        UISystem.Instance.Backward (gameObject);
        // The screen is closed first, and then the main interface's back handling runs.
        MainInterface.OnBackButton();
    }

    void OnClickHelp() {
        ResourceSystem.Load ("GUI/CommonWindows/HelpInfoUI", delegate (Object prefab) {
            GameObject obj = Instantiate (prefab) as GameObject;
            // The help window is placed at z -500, ahead of this screen.
            obj.GetComponent<HelpInfoUI>().Init (5);
            obj.transform.parent = gameObject.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = new Vector3(0, 0, -500);
        });
    }

    void OnBlackAlphaFinish() {
        m_texBlackPlane.gameObject.SetActive(false);
    }
}
