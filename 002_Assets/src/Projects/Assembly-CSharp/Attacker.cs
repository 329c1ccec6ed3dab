/*
 * Shows a two-sided battle panel. Up fills each side's name, portrait and health bars from JSON.
 * Battle plays race-specific weapon effects and shrinks the bars to the HP values in the battle
 * data, while Down or ReportAtkResult fade a side out or spawn a result text. Start caches the
 * scene's full bar scales and portrait positions, and every later call measures against those
 * cached vectors. Up stores each side's JSON and avatar, which Battle, ReportAtkResult and both
 * Down overloads read later, and Battle fires its callback once through a shared counter after
 * both sides' effect chains end.
 */
using System;
using UnityEngine;
using LitJson;

public class Attacker : MonoBehaviour 
{
    /// <summary>
    /// Portrait sprites for each side; Down hides their parent objects and ShowLeft/ShowRight
    /// reactivate them.
    /// </summary>
    public UISprite m_uiSpriteLeft;
    public UISprite m_uiSpriteRight;
    public UILabel m_labelNameLeft;
    public UILabel m_labelNameRight;
    //------------------------------------
    private LitJson. JsonData m_JsdataLeft;
    private LitJson. JsonData m_JsdataRight;
    /// <summary>
    /// Avatar id per side as text; Battle picks the weapon effect from this id's card race, with
    /// "0" or an id that has no card falling back to the sword.
    /// </summary>
    private string            m_strAvatarLeft;
    private string            m_strAvatarRight;
    //-------------------------------------
    public UISprite m_uiSpriteLeftRedBlood;
    public UISprite m_uiSpriteRightRedBlood;
    public UISprite m_uiSpriteLeftGreenBlood;
    public UISprite m_uiSpriteRightGreenBlood;
    /// <summary>
    /// Totals come from "HP" and "CARDHP" in Up and divide every bar width; LastHp starts equal to
    /// the total and is overwritten with each Battle result, so the next round can tell whether HP
    /// dropped.
    /// </summary>
    private int m_n32TatalHpLeft;
    private int m_n32TatalCardHpLeft;
    private int m_n32LastHpLeft;

    private int m_n32TatalHpRight;
    private int m_n32TatalCardHpRight;
    private int m_n32LastHpRight;

    /// <summary>
    /// Parents for the hit effect on each side.
    /// </summary>
    public GameObject m_objEffectL;
    public GameObject m_objEffectR;

    /// <summary>
    /// Full-length bar scales captured in Start; a bar's x scale is this x times current value over
    /// total.
    /// </summary>
    private Vector3 m_V3RedBloodLengthLeft;
    private Vector3 m_V3GreenBloodLengthLeft;

    private Vector3 m_V3RedBloodLengthRight;
    private Vector3 m_V3GreenBloodLengthRight;

    /// <summary>
    /// Portrait base positions from Start; ShowLeft and ShowRight offset x from these, so repeated
    /// calls never add up offsets.
    /// </summary>
    private Vector3 m_V3L;
    private Vector3 m_V3R;

    /// <summary>
    /// Callbacks invoked when both of Battle's effect chains have finished, and when Down's fade
    /// ends.
    /// </summary>
    public delegate void OnBattle ();
    public delegate void OnDown ();

    /// <summary>
    /// Captures the full bar scales and base portrait positions as set in the scene; ShowLeft and
    /// ShowRight reset the bars to these, so this must run before the first Up.
    /// </summary>
    void Start()
    {
        m_V3RedBloodLengthLeft = m_uiSpriteLeftRedBlood.transform.localScale;
        m_V3GreenBloodLengthLeft = m_uiSpriteLeftGreenBlood.transform.localScale;

        m_V3RedBloodLengthRight = m_uiSpriteRightRedBlood.transform.localScale;
        m_V3GreenBloodLengthRight = m_uiSpriteRightGreenBlood.transform.localScale;

        m_V3L = m_uiSpriteLeft.transform.localPosition;
        m_V3R = m_uiSpriteRight.transform.localPosition;    
    }

    /// <summary>
    /// A null side is skipped and keeps its previous data and display, so one side can be refreshed
    /// alone.
    /// </summary>
    public void Up(LitJson.JsonData left, LitJson.JsonData right)
    {
        //左右居然会有一個没有资讯，表示没战斗过，故无法取得资讯，此处需要判断防止挂掉
        if (left != null)
        {
            m_JsdataLeft = left;
            // Saved for Battle, which looks up this id's card race to choose the weapon effect.
            m_strAvatarLeft = left["Avatar"].ToString();
            ShowLeft(left);
            DebugLog.Log("Up " + m_JsdataLeft["Uid"].ToString() + " " + m_JsdataLeft["NickName"].ToString());
        }

        if (right != null)
        {
            m_JsdataRight = right;
            m_strAvatarRight = right["Avatar"].ToString();
            ShowRight(right);
            DebugLog.Log("Up " + m_JsdataRight["Uid"].ToString() + " " + m_JsdataRight["NickName"].ToString());
        }
        
    }

    //初始化左边
    private void ShowLeft(JsonData data)
    {
        // Resets the left side to full health and picks its portrait: a visible VIP of level 4 or
        // more shows a VIP badge; otherwise the avatar's card race chooses "person" plus race,
        // with "person0" for avatar "0" or an unknown card.
        m_labelNameLeft.text = data["NickName"].ToString();
        //blood
        m_n32TatalHpLeft = int.Parse(data["HP"].ToString());
        // Last HP starts at the total, so the first Battle takes the hit-effect path whenever the
        // new HP is at most the total.
        m_n32LastHpLeft = m_n32TatalHpLeft;
        m_n32TatalCardHpLeft = int.Parse(data["CARDHP"].ToString());
        // Restores full bar length, undoing a previous Battle or Down on this side.
        m_uiSpriteLeftGreenBlood.transform.localScale = m_V3GreenBloodLengthLeft;
        m_uiSpriteLeftRedBlood.transform.localScale = m_V3RedBloodLengthLeft;
        //picture
        if (data["HideVip"].ToString() == "0" && int.Parse(data["VipLevel"].ToString()) >= 4)//vip可见
        {
            // The outer test already requires level 4, so this always runs and the later tests
            // overwrite it: level 8 ends as "VIP7", level 9 stays "VIP7", level 10 becomes
            // "VIP10".
            if (int.Parse(data["VipLevel"].ToString()) >= 4)
            {
                m_uiSpriteLeft.spriteName = "VIP4";
                m_uiSpriteLeft.transform.localPosition = new Vector3(m_V3L.x -6, m_V3L.y, m_V3L.z);
            }
            if (int.Parse(data["VipLevel"].ToString()) >= 7)
            {
                m_uiSpriteLeft.spriteName = "VIP7";
                m_uiSpriteLeft.transform.localPosition = new Vector3(m_V3L.x - 6, m_V3L.y, m_V3L.z);
            }
            if (int.Parse(data["VipLevel"].ToString()) == 10)
            {
                m_uiSpriteLeft.spriteName = "VIP10";
                m_uiSpriteLeft.transform.localPosition = new Vector3(m_V3L.x - 6, m_V3L.y, m_V3L.z);
            }

            // Reactivates the portrait's parent and restores alpha, both of which Down changes.
            m_uiSpriteLeft.transform.parent.gameObject.SetActive(true);
            m_uiSpriteLeft.alpha = 1;
        }
        else
        {
            // Non-VIP path, also taken when HideVip is anything but "0" or the level is below 4.
            if (data["Avatar"].ToString() == "0")
            {
                m_uiSpriteLeft.spriteName = "person0";
                m_uiSpriteLeft.transform.localPosition = new Vector3(m_V3L.x - 6, m_V3L.y, m_V3L.z);
            }
            else
            {
                
                //for ingame picture
                CardInfo sCardInfo = Singleton<CardDataBase>.Instance.GetCardForID(data["Avatar"].ToString());
                if (sCardInfo == null) 
                {
                    m_uiSpriteLeft.spriteName = "person0";
                    m_uiSpriteLeft.transform.localPosition = new Vector3(m_V3L.x - 6, m_V3L.y, m_V3L.z);

                }
                else
                {
                    m_uiSpriteLeft.spriteName = "person" + sCardInfo.Race;
                    // Each race gets its own x offset from the cached base: 1 → -4, 2 → -2, 3 →
                    // -7, 4 → -10; any other race keeps the previous position.
                    if (sCardInfo.Race == "1")
                    {
                        m_uiSpriteLeft.transform.localPosition = new Vector3(m_V3L.x - 4, m_V3L.y, m_V3L.z);
                    }
                    else if (sCardInfo.Race == "2")
                    {
                        m_uiSpriteLeft.transform.localPosition = new Vector3(m_V3L.x - 2, m_V3L.y, m_V3L.z);
                    }
                    else if (sCardInfo.Race == "3")
                    {
                        m_uiSpriteLeft.transform.localPosition = new Vector3(m_V3L.x - 7, m_V3L.y, m_V3L.z);
                    }
                    else if (sCardInfo.Race == "4")
                    {
                        m_uiSpriteLeft.transform.localPosition = new Vector3(m_V3L.x - 10, m_V3L.y, m_V3L.z);
                    }
                }
            }
            m_uiSpriteLeft.transform.parent.gameObject.SetActive(true);
            m_uiSpriteLeft.alpha = 1;
        }
        
    }

    //初始化右边
    private void ShowRight(JsonData data)
    {
        // Mirrors ShowLeft for the right side, with its own offsets: -2 for VIP and default
        // portraits.
        m_labelNameRight.text = data["NickName"].ToString();
        //blood
        m_n32TatalHpRight = int.Parse(data["HP"].ToString());
        m_n32LastHpRight = m_n32TatalHpRight;
        m_n32TatalCardHpRight = int.Parse(data["CARDHP"].ToString());
        m_uiSpriteRightRedBlood.transform.localScale = m_V3RedBloodLengthRight;
        m_uiSpriteRightGreenBlood.transform.localScale = m_V3GreenBloodLengthRight;
        //picture
        if (data["HideVip"].ToString() == "0" && int.Parse(data["VipLevel"].ToString()) >= 4)//vip可见
        {
            // Same overwrite chain as the left side: the last matching level check decides the
            // sprite.
            if (int.Parse(data["VipLevel"].ToString()) >= 4)
            {
                m_uiSpriteRight.spriteName = "VIP4";
                m_uiSpriteRight.transform.localPosition = new Vector3(m_V3R.x - 2, m_V3R.y, m_V3R.z);
            }
            if (int.Parse(data["VipLevel"].ToString()) >= 7)
            {
                m_uiSpriteRight.spriteName = "VIP7";
                m_uiSpriteRight.transform.localPosition = new Vector3(m_V3R.x - 2, m_V3R.y, m_V3R.z);
            }
            if (int.Parse(data["VipLevel"].ToString()) == 10)
            {
                m_uiSpriteRight.spriteName = "VIP10";
                m_uiSpriteRight.transform.localPosition = new Vector3(m_V3R.x - 2, m_V3R.y, m_V3R.z);
            }

            m_uiSpriteRight.transform.parent.gameObject.SetActive(true);
            m_uiSpriteRight.alpha = 1;
        }
        else
        {
            if (data["Avatar"].ToString() == "0")
            {
                m_uiSpriteRight.spriteName = "person0";
                m_uiSpriteRight.transform.localPosition = new Vector3(m_V3R.x - 2, m_V3R.y, m_V3R.z);
            }
            else
            {
                
                CardInfo sCardInfo = Singleton<CardDataBase>.Instance.GetCardForID(data["Avatar"].ToString());
                if (sCardInfo == null) 
                {
                    m_uiSpriteRight.spriteName = "person0";
                    m_uiSpriteRight.transform.localPosition = new Vector3(m_V3R.x - 2, m_V3R.y, m_V3R.z);
                }
                else
                {
                    m_uiSpriteRight.spriteName = "person" + sCardInfo.Race;

                    // Right-side race offsets: 1 → -2, 2 → 0, 3 → -7, 4 → -9.
                    if (sCardInfo.Race == "1")
                    {
                        m_uiSpriteRight.transform.localPosition = new Vector3(m_V3R.x - 2, m_V3R.y, m_V3R.z);
                    }
                    else if (sCardInfo.Race == "2")
                    {
                        m_uiSpriteRight.transform.localPosition = new Vector3(m_V3R.x, m_V3R.y, m_V3R.z);
                    }
                    else if (sCardInfo.Race == "3")
                    {
                        m_uiSpriteRight.transform.localPosition = new Vector3(m_V3R.x - 7, m_V3R.y, m_V3R.z);
                    }
                    else if (sCardInfo.Race == "4")
                    {
                        m_uiSpriteRight.transform.localPosition = new Vector3(m_V3R.x - 9, m_V3R.y, m_V3R.z);
                    }
                }
            }
            m_uiSpriteRight.transform.parent.gameObject.SetActive(true);
            m_uiSpriteRight.alpha = 1;
        }
        
    }

    /// <summary>
    /// side 1 is the left, 2 the right; any other value does nothing. The bars collapse at once,
    /// then the portrait fades through its TweenAlpha, and callback runs only when the fade
    /// finishes.
    /// </summary>
    public void Down(int side, OnDown callback)
    {
        if (side == 1)
        {
            m_uiSpriteLeftRedBlood.transform.localScale = new Vector3(0, m_V3RedBloodLengthLeft.y, m_V3RedBloodLengthLeft.z);
            m_uiSpriteLeftGreenBlood.transform.localScale = new Vector3(0, m_V3GreenBloodLengthLeft.y, m_V3GreenBloodLengthLeft.z);
            // Reset rewinds the tween so it replays from the start when the same side goes down
            // again.
            m_uiSpriteLeft.GetComponent<TweenAlpha>().Reset();
            m_uiSpriteLeft.GetComponent<TweenAlpha>().Play(true);
            m_uiSpriteLeft.GetComponent<TweenAlpha>().onFinished =
                delegate (UITweener tween)
                {
                    // Hides the whole portrait group; ShowLeft reactivates it and sets alpha back
                    // to 1.
                    m_uiSpriteLeft.transform.parent.gameObject.SetActive(false);
                    m_uiSpriteLeft.GetComponent<TweenAlpha>().enabled = false;
                    if (callback != null)
                    {
                        callback();
                    }

                    // This null check guards only the log; the hiding and callback above run
                    // either way.
                    if (m_JsdataLeft != null)
                    {
                        DebugLog.Log("Down " + m_JsdataLeft["Uid"].ToString() + " " + m_JsdataLeft["NickName"].ToString());
                    }
                };
        }
        if (side == 2)
        {
            m_uiSpriteRightRedBlood.transform.localScale = new Vector3(0, m_V3RedBloodLengthRight.y, m_V3RedBloodLengthRight.z);
            m_uiSpriteRightGreenBlood.transform.localScale = new Vector3(0, m_V3GreenBloodLengthRight.y, m_V3GreenBloodLengthRight.z);
            m_uiSpriteRight.GetComponent<TweenAlpha>().Reset();
            m_uiSpriteRight.GetComponent<TweenAlpha>().Play(true);
            m_uiSpriteRight.GetComponent<TweenAlpha>().onFinished =
                delegate (UITweener tween)
                {
                    m_uiSpriteRight.transform.parent.gameObject.SetActive(false);

                    m_uiSpriteRight.GetComponent<TweenAlpha>().enabled = false;
                    if (callback != null)
                    {
                        callback();
                    }

                    if (m_JsdataRight != null)
                    {
                        DebugLog.Log("Down " + m_JsdataRight["Uid"].ToString() + " " + m_JsdataRight["NickName"].ToString());
                    }
                };
        }
    }

    /// <summary>
    /// data["atk"] holds the left side's results and data["def"] the right's; index 1 is the new HP
    /// and index 2 the new card HP. Both sides play a weapon effect in parallel, and each
    /// decrements the shared count when its chain ends, so callback runs once, after the second
    /// side finishes.
    /// </summary>
    public void Battle(JsonData data, OnBattle callback)
    {
        // Shared by the closures below; each side decrements it exactly once.
        int count = 2;

        string upgradeEffect = string.Empty;

        // Weapon effect from the left avatar's card race: 1 sword, 2 lance, 3 axe, 4 scythe, and
        // sword for avatar "0" or no card.
        if (m_strAvatarLeft == "0")
        {
            upgradeEffect = "LegionBattle/fx_legionbattle_sword_L";
        }
        else
        {
            CardInfo sCardInfo = Singleton<CardDataBase>.Instance.GetCardForID(m_strAvatarLeft);
            if (sCardInfo == null)
            {
                upgradeEffect = "LegionBattle/fx_legionbattle_sword_L";
            }
            else if (sCardInfo.Race == "1")
            {
                upgradeEffect = "LegionBattle/fx_legionbattle_sword_L";
            }
            else if (sCardInfo.Race == "2")
            {
                upgradeEffect = "LegionBattle/fx_legionbattle_lance_L";
            }
            else if (sCardInfo.Race == "3")
            {
                upgradeEffect = "LegionBattle/fx_legionbattle_axe_L";
            }
            else if (sCardInfo.Race == "4")
            {
                upgradeEffect = "LegionBattle/fx_legionbattle_scythe_L";
            }
        }


        string upgradeEffect2 = string.Empty;

        // Same race mapping for the right side, using the _R effect variants.
        if (m_strAvatarRight == "0")
        {
            upgradeEffect2 = "LegionBattle/fx_legionbattle_sword_R";
        }
        else
        {
            CardInfo sCardInfo = Singleton<CardDataBase>.Instance.GetCardForID(m_strAvatarRight);
            if (sCardInfo == null)
            {
                upgradeEffect2 = "LegionBattle/fx_legionbattle_sword_R";
            }
            else if (sCardInfo.Race == "1")
            {
                upgradeEffect2 = "LegionBattle/fx_legionbattle_sword_R";
            }
            else if (sCardInfo.Race == "2")
            {
                upgradeEffect2 = "LegionBattle/fx_legionbattle_lance_R";
            }
            else if (sCardInfo.Race == "3")
            {
                upgradeEffect2 = "LegionBattle/fx_legionbattle_axe_R";
            }
            else if (sCardInfo.Race == "4")
            {
                upgradeEffect2 = "LegionBattle/fx_legionbattle_scythe_R";
            }
        }
     
        // left
        Effect.Create(upgradeEffect, delegate(Effect effect)
        {
            // The weapon effect is parented to the panel root at its origin with unit scale.
            effect.transform.parent = gameObject.transform;
            effect.transform.localScale = Vector3.one;
            effect.transform.localPosition = new Vector3(0, 0, 0);
            // Runs when the weapon effect ends.
            effect.SetCallback(delegate
            {
                // If HP did not rise, a hit effect plays first and the bars update once it is
                // created; otherwise the bars update at once with no hit effect.
                if (m_n32LastHpLeft >= int.Parse(data["atk"][1].ToString())) //攻击者血量没有被打死
                {
                    Effect.Create("LegionBattle/fx_legionbattle_hit", delegate(Effect effect1)
                    {
                        effect1.transform.parent = m_objEffectL.transform;
                        effect1.transform.localScale = Vector3.one;
                        effect1.transform.localPosition = new Vector3(0, 0, 0);
                        // Width = newHp * fullX / totalHp, and any result below 0.1 becomes 0.01.
                        // Example: fullX 1 and total 200 with new HP 50 gives 0.25; new HP 10
                        // gives 0.05, shown as 0.01.
                        m_uiSpriteLeftRedBlood.transform.localScale = new Vector3((int.Parse(data["atk"][1].ToString()) * m_V3RedBloodLengthLeft.x / m_n32TatalHpLeft) < 0.1f ? 0.01f : (int.Parse(data["atk"][1].ToString()) * m_V3RedBloodLengthLeft.x / m_n32TatalHpLeft), m_V3RedBloodLengthLeft.y, m_V3RedBloodLengthLeft.z);
                        // Saved so the next Battle compares against this value.
                        m_n32LastHpLeft = int.Parse(data["atk"][1].ToString());
                        m_uiSpriteLeftGreenBlood.transform.localScale = new Vector3((int.Parse(data["atk"][2].ToString()) * m_V3GreenBloodLengthLeft.x / m_n32TatalCardHpLeft) < 0.1f ? 0.01f : (int.Parse(data["atk"][2].ToString()) * m_V3GreenBloodLengthLeft.x / m_n32TatalCardHpLeft), m_V3GreenBloodLengthLeft.y, m_V3GreenBloodLengthLeft.z);
                        // The count drops when the hit effect ends, not when it starts.
                        effect1.SetCallback(delegate
                        {
                            count--;
                            if (count == 0 && callback != null)
                            {
                                callback();
                            }
                        });
                    });
                }
                else
                {
                    // Bars jump straight to the new values, and the count drops here since no hit
                    // effect runs.
                    m_uiSpriteLeftRedBlood.transform.localScale = new Vector3((int.Parse(data["atk"][1].ToString()) * m_V3RedBloodLengthLeft.x / m_n32TatalHpLeft) < 0.1f ? 0.01f : (int.Parse(data["atk"][1].ToString()) * m_V3RedBloodLengthLeft.x / m_n32TatalHpLeft), m_V3RedBloodLengthLeft.y, m_V3RedBloodLengthLeft.z);
                    m_n32LastHpLeft = int.Parse(data["atk"][1].ToString());
                    m_uiSpriteLeftGreenBlood.transform.localScale = new Vector3((int.Parse(data["atk"][2].ToString()) * m_V3GreenBloodLengthLeft.x / m_n32TatalCardHpLeft) < 0.1f ? 0.01f : (int.Parse(data["atk"][2].ToString()) * m_V3GreenBloodLengthLeft.x / m_n32TatalCardHpLeft), m_V3GreenBloodLengthLeft.y, m_V3GreenBloodLengthLeft.z);
                    count--;
                    if (count == 0 && callback != null)
                    {
                        callback();
                    } 
                }

            });
        });

        // right
        Effect.Create(upgradeEffect2, delegate(Effect effect)
        {
            effect.transform.parent = gameObject.transform;
            effect.transform.localScale = Vector3.one;
            effect.transform.localPosition = new Vector3(0, 0, 0);
            effect.SetCallback(delegate
            {
                // Same flow as the left side, using data["def"] and the right bars.
                if (m_n32LastHpRight >= int.Parse(data["def"][1].ToString()))
                {
                    Effect.Create("LegionBattle/fx_legionbattle_hit", delegate(Effect effect1)
                    {
                        // The right hit effect sits under m_objEffectR.
                        effect1.transform.parent = m_objEffectR.transform;
                        effect1.transform.localScale = Vector3.one;
                        effect1.transform.localPosition = new Vector3(0, 0, 0);
                        m_uiSpriteRightRedBlood.transform.localScale = new Vector3((int.Parse(data["def"][1].ToString()) * m_V3RedBloodLengthRight.x / m_n32TatalHpRight) < 0.1f ? 0.01f : (int.Parse(data["def"][1].ToString()) * m_V3RedBloodLengthRight.x / m_n32TatalHpRight), m_V3RedBloodLengthRight.y, m_V3RedBloodLengthRight.z);
                        m_n32LastHpRight = int.Parse(data["def"][1].ToString());
                        m_uiSpriteRightGreenBlood.transform.localScale = new Vector3((int.Parse(data["def"][2].ToString()) * m_V3GreenBloodLengthRight.x / m_n32TatalCardHpRight) < 0.1f ? 0.01f : (int.Parse(data["def"][2].ToString()) * m_V3GreenBloodLengthRight.x / m_n32TatalCardHpRight), m_V3GreenBloodLengthRight.y, m_V3GreenBloodLengthRight.z);
                        effect1.SetCallback(delegate
                        {
                            count--;
                            if (count == 0 && callback != null)
                            {
                                callback();
                            }
                        });
                    });
                    
                }
                else
                {
                    m_uiSpriteRightRedBlood.transform.localScale = new Vector3((int.Parse(data["def"][1].ToString()) * m_V3RedBloodLengthRight.x / m_n32TatalHpRight) < 0.1f ? 0.01f : (int.Parse(data["def"][1].ToString()) * m_V3RedBloodLengthRight.x / m_n32TatalHpRight), m_V3RedBloodLengthRight.y, m_V3RedBloodLengthRight.z);
                    m_n32LastHpRight = int.Parse(data["def"][1].ToString());
                    m_uiSpriteRightGreenBlood.transform.localScale = new Vector3((int.Parse(data["def"][2].ToString()) * m_V3GreenBloodLengthRight.x / m_n32TatalCardHpRight) < 0.1f ? 0.01f : (int.Parse(data["def"][2].ToString()) * m_V3GreenBloodLengthRight.x / m_n32TatalCardHpRight), m_V3GreenBloodLengthRight.y, m_V3GreenBloodLengthRight.z);
                    // Second side to reach zero triggers the callback, whichever side that is.
                    count--;
                    if (count == 0 && callback != null)
                    {
                        callback();
                    } 
                }
            });
        });
    }

    /// <summary>
    /// Each argument is compared only with "0". Both non-zero gives mode 3 with both names; only
    /// left non-zero gives mode 0, or mode 2 with just the left name when op is "6"; only right
    /// non-zero gives mode 1, or mode 2 with just the right name when op is "6". Both "0" shows
    /// nothing.
    /// </summary>
    public void ReportAtkResult(string left, string right,string op)
    {
        if (left !="0" && right != "0")//都不是
        {
            string effect1 = "GUI/Arena/LegionsBattle/AttackResultPrefab";
            // The prefab loads through a callback, and the text is set inside it, so names are
            // read from the stored JSON at that moment.
            ResourceSystem.Load(effect1, delegate(UnityEngine.Object prefab)
            {
                GameObject pObj = Instantiate(prefab) as GameObject;
                pObj.transform.parent = gameObject.transform;
                pObj.transform.localScale = Vector3.one;
                pObj.transform.localPosition = new Vector3(0, 0, -20);
                pObj.GetComponent<TextResult>().SetText(m_JsdataLeft["NickName"].ToString(), m_JsdataRight["NickName"].ToString(),3);
            });
        }
        else if (left != "0" && right == "0")
        {
            string effect2 = "GUI/Arena/LegionsBattle/AttackResultPrefab";
            ResourceSystem.Load(effect2, delegate(UnityEngine.Object prefab)
            {
                GameObject pObj = Instantiate(prefab) as GameObject;
                pObj.transform.parent = gameObject.transform;
                pObj.transform.localScale = Vector3.one;
                pObj.transform.localPosition = new Vector3(0, 0, -20);
                if (op == "6")
                {
                    pObj.GetComponent<TextResult>().SetText(m_JsdataLeft["NickName"].ToString(),null,2);
                }
                else
                {
                    pObj.GetComponent<TextResult>().SetText(m_JsdataLeft["NickName"].ToString(), m_JsdataRight["NickName"].ToString(),0);
                }
            });
        }
        else if(left == "0" && right != "0")
        {
            string effect3 = "GUI/Arena/LegionsBattle/AttackResultPrefab";
            ResourceSystem.Load(effect3, delegate(UnityEngine.Object prefab)
            {
                GameObject pObj = Instantiate(prefab) as GameObject;
                pObj.transform.parent = gameObject.transform;
                pObj.transform.localScale = Vector3.one;
                pObj.transform.localPosition = new Vector3(0, 0, -20);
                if (op == "6")
                {
                    pObj.GetComponent<TextResult>().SetText(null, m_JsdataRight["NickName"].ToString(),2);
                }
                else
                {
                    pObj.GetComponent<TextResult>().SetText(m_JsdataLeft["NickName"].ToString(), m_JsdataRight["NickName"].ToString(),1);
                }
            });
        }
        
    }

    //防止报层错误
    public void Down(string uid)
    {
        // Hides, with no fade, each side whose stored Uid equals uid; both sides hide if both
        // match. A side with no data or no "Uid" key is only logged.
        if (m_JsdataLeft != null)
        {
            DebugLog.Log("m_JsdataLeft = " + m_JsdataLeft.ToJson());
            // Contains keeps the lookup from indexing a key that the stored data lacks.
            if (m_JsdataLeft.Contains("Uid")) 
            {
                if (m_JsdataLeft["Uid"].ToString() == uid)
                {
                    m_uiSpriteLeft.transform.parent.gameObject.SetActive(false);
                }  
            }
            else
            {
                DebugLog.Log("m_JsdataLeft not contain Uid");
            }
        }
        else
        {
            DebugLog.Log("m_JsdataLeft is null");
        }

        if (m_JsdataRight != null)
        {
            DebugLog.Log("m_JsdataRight = " + m_JsdataRight.ToJson());
            if (m_JsdataRight.Contains("Uid"))
            {
                if (m_JsdataRight["Uid"].ToString() == uid)
                {
                    m_uiSpriteRight.transform.parent.gameObject.SetActive(false);
                } 
            }
            else
            {
                DebugLog.Log("m_JsdataRight not contain Uid");
            }
        }
        else
        {
            DebugLog.Log("m_JsdataRight is null");
        }
    }
}
