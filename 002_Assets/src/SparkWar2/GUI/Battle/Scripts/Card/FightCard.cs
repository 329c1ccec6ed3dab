/*
 * A battle-screen card view that mirrors one Fighter.Card: Init fills its sprites, labels and
 * textures from the card and its CardInfo, and caches the child TweenPosition and TweenRotation
 * that movement, rotation, collider toggles and effect parenting all go through, so Init has to
 * run before the other methods. Moves start through SpringMove, SpringMoveTo or SpringRotTo, which
 * restart the tweens; OnArrived then re-enables the collider, flattens z, runs the callbacks
 * gathered by SetCallback on the next tick and clears them. Waiting cards are lifted, ejected and
 * pulled back through the card's m_pobjWaitingCard view. WaitingToBattle and BattleToWaiting
 * create or remove the matching local battle card through the owning Fighter and re-spring both
 * sides' rows. Buff effects are kept one per buff id in a dictionary.
 */
using UnityEngine;

public class FightCard : MonoBehaviour
{
    public enum Type
    {
        Waiting,
        Battle,
        Dead,
        Support,

        /// <summary>
        /// Card shares Waiting's value, so a card marked Card compares equal to Type.Waiting
        /// everywhere, including HideInfo and the waiting-card checks.
        /// </summary>
        Card = Waiting,
    }

    public UISprite m_pobjSpriteFrame;
    public UITexture m_pobjTextureImg;
    public UITexture m_pobjTextureHeadImg;
    public UISprite m_pobjHalo;
    public UISprite m_pobjSpriteRace;
    public CardQualityManager m_cardQualityManager;
    public TweenNumber m_pobjLabelATK;
    public TweenNumber m_pobjLabelHP;
    public UILabel m_pobjLabelWait;
    public UILabel m_pobjLabelLevel;
    public StringIDLabel m_pobjLabelName;
    public Transform m_pobjWaitUI;
    public Transform m_pobjInfoUI;
    public UITexture m_pobjRenderTexture;
    public Type m_eType;
    private Vector3 m_vecTweenerPos;

    /// <summary>
    /// Set by OnPress and read by OnClick and UpdownWaitingCard with a 0.2 s threshold: a shorter
    /// press counts as a click, a longer one as a hold that lifts the card. The starting -1 makes
    /// the elapsed time large, so a card never pressed behaves as if held.
    /// </summary>
    public float m_fPressTime = -1;

    /// <summary>
    /// Trans and Rot read the tweeners cached by Init and are unusable before it.
    /// </summary>
    public Transform Trans { get { return m_pobjTweener.transform; } }

    public Quaternion Rot { get { return m_pobjRotTweener.rotation; } }

    public Fighter.Card m_pobjCard;
    protected Callback m_pfunCallback;
    protected TweenPosition m_pobjTweener;
    protected TweenRotation m_pobjRotTweener;
    protected bool m_bInAttack;
    protected Shader m_pobjShaderOrigin;
    protected Effect m_pobjActiveEffect;
    protected UIAtlas m_pobjSpriteFrameAtlas;

    /// <summary>
    /// Counts outstanding row-spring callbacks in WaitingToBattle so the battle card is created
    /// only after the last one reports back.
    /// </summary>
    private int m_n32CallbackCount = 0;

    public Effect ActiveEffect { get{ return this.m_pobjActiveEffect; } set { this.m_pobjActiveEffect = value; } }
    private System.Collections.Generic.Dictionary<int, Effect> m_dictBuffs;

    private bool m_bTemp;
    public bool IsTemp
    {
        get { return m_bTemp; }
        // Setting either value turns off the tweener's collider, so it needs Init to have run;
        // temp cards ignore clicks and holds and are destroyed in OnArrived.
        set {
            m_bTemp = value;
            m_pobjTweener.collider.enabled = false;
        }
    }
    public Vector3 From
    {
        get { return m_pobjTweener.from; }
        // Writing From also snaps the tweener to that start point, so the next tween begins there
        // without a visible jump.
        set
        {
            this.m_pobjTweener.from = value;
            this.m_pobjTweener.transform.localPosition = this.m_pobjTweener.from;
        }
    }
    public Vector3 To
    {
        get { return m_pobjTweener.to; }
        set { m_pobjTweener.to = value; }
    }
    public Vector3 RotTo
    {
        get { return m_pobjRotTweener.to; }
        set { m_pobjRotTweener.to = value; }
    }

    /// <summary>
    /// Cleared on the waiting card by BattleToWaiting and set again by the removed battle card's
    /// callback, which blocks lifting while that card is leaving.
    /// </summary>
    private bool m_bCanUpDown = true;

    public bool HideInfo
    {
        // True only for a waiting-type card with no wait label; then Init skips loading images and
        // UpdateWait does nothing.
        get { return m_eType == Type.Waiting && m_pobjLabelWait == null; }
    }

    public void Init(Fighter.Card pobjCard)
    {
        this.m_pobjCard = pobjCard;

        CardInfo pobjInfo = CardDataBase.Instance.GetCardForID(pobjCard.Prototype);
        // A missing CardInfo is only logged; Init carries on and skips the frame, race, quality
        // and name setup that needs it.
        if (pobjInfo == null)
        {
            DebugLog.LogError("Card " + pobjCard.Prototype + " not found");
        }
        if (m_pobjSpriteFrame != null && pobjInfo != null)
        {
            m_pobjSpriteFrame.spriteName = CardDataBase.GetCardFrameSmall(pobjInfo.Star);
            m_pobjSpriteFrameAtlas = m_pobjSpriteFrame.atlas;
        }
        if (m_pobjSpriteRace != null && pobjInfo != null)
        {
            m_pobjSpriteRace.spriteName = CardDataBase.GetCardRace(pobjInfo.Race, pobjCard.IsEvolution);
        }
		if (null != m_cardQualityManager && null != pobjInfo)
			m_cardQualityManager.setCardQuality(pobjInfo.Star, CardQualityManager.IconSize.Middle);
        if (m_pobjLabelHP != null)
        {
            m_pobjLabelHP.SetMax(this.m_pobjCard.HP);
            m_pobjLabelHP.SetCurrent(this.m_pobjCard.currHP);
        }
        if (m_pobjLabelATK != null)
        {
            m_pobjLabelATK.SetMax(this.m_pobjCard.ATK);
            m_pobjLabelATK.SetCurrent(this.m_pobjCard.currATK);
        }
        if(m_pobjLabelWait != null)
        {
            m_pobjLabelWait.text = this.m_pobjCard.currWait.ToString();
        }

        if(!HideInfo)
        {
            if (m_pobjTextureImg != null)
            {
                // Loads are asynchronous, so the texture may arrive after Init returns; only
                // non-default images queue this card for FightCardRender, and when both images
                // load the card is queued twice.
                ResourceSystem.Load(Common.GetCardImgPath(pobjCard.Prototype), delegate(UnityEngine.Object texture)
                {
                    if (texture != null && this.m_pobjTextureImg != null)
                    {
                        this.m_pobjTextureImg.mainTexture = texture as Texture2D;
                        if (texture.name != null && texture.name.IndexOf("Card_default") == -1)
                        {
                            Singleton<FightCardRender>.Instance.Enqueue(this);
                        }
                    }
                });
            }
            if (m_pobjTextureHeadImg != null)
            {
                 ResourceSystem.Load(Common.GetCardHeadPath(pobjCard.Prototype), delegate(UnityEngine.Object texture)
                 {
                     if (texture != null && this.m_pobjTextureHeadImg != null)
                     {
                         this.m_pobjTextureHeadImg.mainTexture = texture as Texture2D;
                         if (texture.name != null && texture.name.IndexOf("Card_default") == -1)
                         {
                            Singleton<FightCardRender>.Instance.Enqueue(this);
                         }
                     }
                 });
            }
        }       
        if (m_pobjLabelName != null && pobjInfo != null)
        {
            m_pobjLabelName.text = pobjInfo.CardName;
			m_pobjLabelName.color = pobjInfo.StarColor;
        }
        if (m_pobjLabelLevel != null)
        {
            m_pobjLabelLevel.text = pobjCard.Level.ToString();
        }
        
        // The prefab is expected to hold a TweenPosition and a TweenRotation among its children,
        // each with a collider; the colliders stay off until an arrival turns them back on.
        this.m_pobjTweener = this.GetComponentInChildren<TweenPosition>();
        this.m_pobjTweener.collider.enabled = false;
        this.m_pobjRotTweener = this.GetComponentInChildren<TweenRotation>();
        this.m_pobjRotTweener.collider.enabled = false;
        // The original shader is kept so SetMonochrome(false) can restore it; this reads the head
        // image when there is no main image, so one of the two must be set.
        this.m_pobjShaderOrigin = (this.m_pobjTextureImg != null ? this.m_pobjTextureImg.shader : this.m_pobjTextureHeadImg.shader);

        this.m_dictBuffs = new System.Collections.Generic.Dictionary<int, Effect>();

        UIEventListener.Get(m_pobjTweener.gameObject).onDrag = OnDrag;
        UIEventListener.Get(m_pobjTweener.gameObject).onDrop = OnDrop;

        // A battle card whose data is still Waiting gets the active glow, but only when no glow
        // exists and the card is not temporary.
        if (this.m_eType == Type.Battle && !this.IsTemp && this.m_pobjCard.m_eStatus == Fighter.Card.Status.Waiting && this.m_pobjActiveEffect == null)
        {
            this.CreateEffect("fx_card_active2", delegate(Effect effect)
            {
                this.m_pobjActiveEffect = effect;
            });
        }

    }
    
    public void SetCallback(Callback cb)
    {
        // Callbacks pile up through +=, and OnArrived runs the whole set once and then clears it.
        this.m_pfunCallback += cb;
    }

    /// <summary>
    /// Starts from the current local position instead of the old from value, so a move can safely
    /// interrupt one that is still running; Reset restarts the tween.
    /// </summary>
    public void SpringMoveTo(Vector3 to)
    {
        this.m_pobjTweener.collider.enabled = false;
        this.m_pobjTweener.enabled = true;
        this.m_pobjTweener.from = this.m_pobjTweener.transform.localPosition;
        this.m_pobjTweener.to = to;
        this.m_pobjTweener.Reset();
    }
    /// <summary>
    /// Relative version: a tweener at (0,10,0) given delta (5,0,0) springs to (5,10,0).
    /// </summary>
    public void SpringMove(Vector3 delta)
    {
        this.m_pobjTweener.collider.enabled = false;
        this.m_pobjTweener.enabled = true;
        this.m_pobjTweener.from = this.m_pobjTweener.transform.localPosition;
        this.m_pobjTweener.to = this.m_pobjTweener.from + delta;
        this.m_pobjTweener.Reset();
    }

    public void SpringRotTo(Vector3 to)
    {
        this.m_pobjRotTweener.collider.enabled = false;
        this.m_pobjRotTweener.enabled = true;
        // The start angle is read from the current rotation as Euler angles, so the tween runs
        // from the present pose to the given angles.
        this.m_pobjRotTweener.from = this.m_pobjRotTweener.transform.localRotation.eulerAngles;
        this.m_pobjRotTweener.to = to;
        this.m_pobjRotTweener.Reset();
    }

    public void Stop()
    {
        this.m_pobjTweener.enabled = false;
        this.m_pobjRotTweener.collider.enabled = false;
    }

    /// <summary>
    /// Refreshes the countdown text and, once the card is active in a manual battle on the
    /// attacking side, raises the guide event and adds the ready glow if none is present.
    /// </summary>
    public void UpdateWait()
    {
		if(HideInfo)
			return;
		m_pobjLabelWait.text = this.m_pobjCard.currWait.ToString();
        BattleGround pobjBG = this.m_pobjCard.m_pobjOwner.m_pobjBattleGround;
        if (m_pobjCard.IsActive == true && pobjBG.IsManual && m_pobjCard.m_pobjOwner.m_bIsAttacker)
        {
            Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.AttackerCardWaitReady, pobjBG.Wrapper);
            if (this.m_pobjActiveEffect == null)
            {
                CreateEffect("fx_card_active3", delegate(Effect effect)
                {
                    this.m_pobjActiveEffect = effect;
                });
            }
        }
    }

    /// <summary>
    /// Fans out the waiting card to its slot among count cards: index is clamped, so count 3 with
    /// index 5 uses slot 2. Only x and y come from the slot; its z becomes the roll angle passed to
    /// SpringRotTo.
    /// </summary>
    public void EjectWaitingCard(int count,int index)
    {
        BattleGround pobjBG = this.m_pobjCard.m_pobjOwner.m_pobjBattleGround;
        if (this.m_eType == Type.Waiting && m_pobjCard.IsActive && pobjBG.IsWaitingManualControl && m_pobjCard.m_pobjOwner.m_bIsAttacker)
        {
            this.m_pobjWaitUI.gameObject.SetActive(false);
            Vector3 p1 = m_pobjCard.m_pobjWaitingCard.Trans.localPosition;

            System.Collections.Generic.List<Vector3> vecList = m_pobjCard.m_pobjOwner.GetEjectCardsPosition(count);
            index = Mathf.Clamp(index, 0, vecList.Count-1);
            Vector3 p4 = new Vector3(vecList[index].x, vecList[index].y, p1.z);
            Vector3 delta = p4 - p1;

			if(delta != Vector3.zero)
			{
                Vector3 backPos = m_pobjCard.m_pobjWaitingCard.transform.localPosition;

                // The root is pushed back 50 in z if it is in front of -50 (z 0 becomes -50, z -60
                // stays), while the tweener child springs by delta in x and y.
                if (backPos.z > -50f)
                {
                    backPos.z -= 50f;
                }
                m_pobjCard.m_pobjWaitingCard.transform.localPosition = backPos;
	            // EjectCallback belongs to this card, so when the waiting card lands this card
	            // plays its animation and raises the guide event.
	            m_pobjCard.m_pobjWaitingCard.SetCallback(EjectCallback);
                m_pobjCard.m_pobjWaitingCard.SpringMove(delta);
                m_pobjCard.m_pobjWaitingCard.SpringRotTo(new Vector3(0, 0, vecList[index].z));
			} 
        }
    }

    void EjectCallback()
    {
        BattleGround pobjBG = this.m_pobjCard.m_pobjOwner.m_pobjBattleGround;
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.AttackerCardWaitReady, pobjBG.Wrapper);
        PlayAnimation();

    }
    /// <summary>
    /// Reverses an eject by stopping the waiting card's animation and showing the wait UI again; no
    /// manual-control check is made here.
    /// </summary>
    public void PullWaitingCard()
    {
        BattleGround pobjBG = this.m_pobjCard.m_pobjOwner.m_pobjBattleGround;
        if (this.m_eType == Type.Waiting && m_pobjCard.IsActive  && m_pobjCard.m_pobjOwner.m_bIsAttacker)
        {
            m_pobjCard.m_pobjWaitingCard.StopAnimation();
            this.m_pobjWaitUI.gameObject.SetActive(true);
        }
    }

    public void PlayAnimation()
    {
        if (this.m_pobjTweener.animation != null)
        {
            this.m_pobjTweener.animation.Play();
        }
    }

    public void StopAnimation()
    {
        if (this.m_pobjTweener.animation != null && this.m_pobjTweener.animation.isPlaying)
        {
            this.m_pobjTweener.animation.Stop();
            // Stopping can leave the animated first child mid-pose, so its local position and
            // rotation are reset to rest.
            this.m_pobjTweener.transform.GetChild(0).transform.localPosition = Vector3.zero;
            this.m_pobjTweener.transform.GetChild(0).transform.localRotation = Quaternion.identity;

        }
    }

    private void OnClick()
    {
        if(IsTemp)
            return ;

        if (Singleton<GuideSystem>.Instance.InAnyGuide)
            return;
		
        BattleGround pobjBG = this.m_pobjCard.m_pobjOwner.m_pobjBattleGround;
        // On an ejected manual waiting card, only a press shorter than 0.2 s opens the details;
        // longer presses are holds used by UpdownWaitingCard.
        if (this.m_eType == FightCard.Type.Waiting && m_pobjCard.IsActive && pobjBG.IsWaitingManualControl && m_pobjCard.m_pobjOwner.m_bIsAttacker)
        {
            if(Time.realtimeSinceStartup - m_fPressTime > 0.2f)
                return;
        }

        // The battle stays paused while the details panel is open and resumes in the panel's close
        // callback.
        pobjBG.Wrapper.Pause();
        IxleniaCardDetails.CreateBaseCardID(this.m_pobjCard.Prototype, this.m_pobjCard.Level,ShopFormType.TF_NO_BTN_TYPE, null, null, false, this.m_pobjCard.IsEvolution, this.m_pobjCard.WashTime,m_pobjCard.SkillNew, (string id, int btnid) =>
        {
            pobjBG.Wrapper.Resume();
        });
    }
    /// <summary>
    /// true greys the card, stops its animation, shrinks it into battle layout and hides the info
    /// and frame; false hides the wait UI and shows the info and frame again.
    /// </summary>
    private void ChangeEjectCardStatus(bool inBattle)
    {
        SetMonochrome(inBattle);
        if (inBattle)
        {
            StopAnimation();
            AdjustEjectPosition(true);
        }
        else if (m_pobjWaitUI != null)
        {
            m_pobjWaitUI.gameObject.SetActive(false);            
        }
        if (m_pobjInfoUI != null)
        {
            m_pobjInfoUI.gameObject.SetActive(!inBattle);            
        }
        if (m_pobjSpriteFrame != null)
        {
            m_pobjSpriteFrame.gameObject.SetActive(!inBattle);            
        }
    }

    /// <summary>
    /// Entering battle saves the tweener offset, scales the waiting card to 0.667, moves it by that
    /// offset and 35 down, and moves the tweener to the origin keeping its z. Example: tweener
    /// (40,20,-5) and card (0,0,0) give card (40,-15,0) and tweener (0,0,-5). Leaving undoes this
    /// with the saved offset, so a true call must come first.
    /// </summary>
    void AdjustEjectPosition(bool inBattle)
    {
        Vector3 scale = Vector3.one;
        if (inBattle)
        {
            scale = new Vector3(0.667f, 0.667f, 1f);
            m_vecTweenerPos = Trans.localPosition;
        }
        m_pobjCard.m_pobjWaitingCard.transform.localScale = scale;
        Vector3 localPos = m_pobjCard.m_pobjWaitingCard.transform.localPosition;
        localPos.y += (inBattle ? -35 : 35);
        localPos.x += (inBattle ? m_vecTweenerPos.x : -m_vecTweenerPos.x);
        localPos.y += (inBattle ? m_vecTweenerPos.y : -m_vecTweenerPos.y);
        m_pobjCard.m_pobjWaitingCard.transform.localPosition = localPos;
        Trans.localPosition = (inBattle ? new Vector3(0, 0, m_vecTweenerPos.z) : m_vecTweenerPos); 
    }

    /// <summary>
    /// Registered on the new battle card by WaitingToBattle: re-enables the collider and, once the
    /// battle card exists, raises the guide event and checks whether to remind the player to
    /// attack.
    /// </summary>
    void OnFakeCardArrived()
    {
        this.m_pobjTweener.collider.enabled = true;
		if(m_pobjCard.m_pobjBattleCard == null) { return; }
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.CardManualEnterBattleArea, m_pobjCard.m_pobjOwner.m_pobjBattleGround.Wrapper);
        this.RemindAttack();
    }

    /// <summary>
    /// Returns on the first active waiting card with a view but no battle card yet, so the reminder
    /// fires only when every such card has been placed; null entries and cards without a waiting
    /// view are skipped.
    /// </summary>
    private void RemindAttack()
    {
        var list = this.m_pobjCard.m_pobjOwner.m_listWaitingCards;
        FightCard card = null;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == null || list[i].m_pobjWaitingCard == null)
            {
                continue;
            }
            card = list[i].m_pobjBattleCard;
            if (list[i].IsActive && card == null)
            {
                return;
            }
        }
        BattleGround pobjBG = this.m_pobjCard.m_pobjOwner.m_pobjBattleGround;
        pobjBG.RemindAttack();
    }

    void GuideFinish(bool complete)
    {
        if (!complete)
            return;
    }
    void OnArrived()
    {
        this.m_pobjTweener.collider.enabled = true;
		// z is zeroed on landing to undo depth offsets used during moves, such as the -50 push in
		// EjectWaitingCard.
		Vector3 c_vec3CaracterPos = m_pobjTweener.transform.localPosition;
		c_vec3CaracterPos.z = 0.0f;
		m_pobjTweener.transform.localPosition = c_vec3CaracterPos;
		
        if (this.m_pfunCallback != null)
        {
            // Callbacks run on the next tick and the field is cleared right after, so each
            // registered callback fires once per arrival; temporary cards then destroy themselves.
            GameClient.Instance.NextTick(this.m_pfunCallback);
        }
        this.m_pfunCallback = null;
        if (this.IsTemp)
        {
            Destroy(this.gameObject);
        }
    }

    public void SetOnAttack()
    {
        this.PlayAnimation();
    }

    // 进入攻击阵型之后，会上去一块
    public void SetInAttack(bool bAttack)
    {
        if (this.m_bInAttack == bAttack)
        {
            return;
        }
        this.m_bInAttack = bAttack;
        this.m_pobjHalo.gameObject.SetActive(bAttack);

        // The XOR flips direction by side: an attacker entering attack moves up 10 and a defender
        // moves down 10, and leaving reverses it. The early return above keeps repeated calls from
        // stacking the offset.
        if (bAttack ^ this.m_pobjCard.IsAttacker)
        {
            Vector3 pos = this.m_pobjTweener.transform.localPosition;
            pos.y -= 10f;
            this.m_pobjTweener.transform.localPosition = pos;
        }
        else
        {
            Vector3 pos = this.m_pobjTweener.transform.localPosition;
            pos.y += 10f;
            this.m_pobjTweener.transform.localPosition = pos;
        }
    }

    public void CreateEffect(string effectName, Effect.OnEffectCreate cb)
    {
        Effect.Create(effectName, delegate(Effect effect)
        {
            if (effect == null)
            {
                cb(null);
                return;
            }
            // Effects are parented to the tweener's first child so they follow its animation and
            // moves; a failed create passes null straight to cb.
            effect.transform.parent = this.m_pobjTweener.transform.GetChild(0);
            effect.transform.localPosition = Vector3.zero;

            cb(effect);
        });
    }

    public void CreateBuff(int buffID, Effect.OnEffectCreate cb)
    {
        // Buff id 12 loads "fx_buff_12"; a buff already shown with the same id is destroyed and
        // replaced, so each id has at most one effect.
        string name = "fx_buff_" + buffID.ToString();
        this.CreateEffect(name, delegate(Effect effect)
        {
            if (effect == null)
            {
                cb(null);
                return;
            }
            Effect oldEffect;
            if (m_dictBuffs.TryGetValue(buffID, out oldEffect))
            {
                GameObject.Destroy(oldEffect.gameObject);
                this.m_dictBuffs.Remove(buffID);
            }
            this.m_dictBuffs.Add(buffID, effect);

            cb(effect);
        });
    }

    /// <summary>
    /// Removing an id that has no effect does nothing.
    /// </summary>
    public void RemoveBuff(int buffID)
    {
        Effect oldEffect;
        if (m_dictBuffs.TryGetValue(buffID, out oldEffect))
        {
            GameObject.Destroy(oldEffect.gameObject);
            this.m_dictBuffs.Remove(buffID);
        }
    }

    public void SetMonochrome(bool bMono)
    {
        // A TweenColor on the image takes priority: it is switched on or off and the shader is
        // left alone. Otherwise greying swaps in a gray shader and gray frame atlas once they
        // load, and un-greying restores the saved shader and atlas.
        UITexture t = (this.m_pobjTextureImg != null ? this.m_pobjTextureImg : this.m_pobjTextureHeadImg);
        TweenColor fh = t.GetComponentInChildren<TweenColor>();
        if (fh != null)
        {
            t.color = Color.white;
            fh.enabled = bMono;
            return;
        }
        if (bMono)
        {
            ResourceSystem.Load("Shaders/Unlit - ColorGrayedAlpha", delegate(UnityEngine.Object shader)
            {
                t.shader = (shader as Shader);
                if (m_pobjSpriteFrame != null)
                {
                    ResourceSystem.Load("GUI/Battle/Prefabs/frame_small_gray", typeof(UIAtlas), delegate(UnityEngine.Object atlas)
                    {
                        m_pobjSpriteFrame.atlas = (atlas as UIAtlas);
                    });
                }
            });
        }
        else
        {
            t.shader = m_pobjShaderOrigin;
            if (m_pobjSpriteFrame != null)
            {
                m_pobjSpriteFrame.atlas = m_pobjSpriteFrameAtlas;
            }
        }
    }
    void OnPress()
    {
        m_fPressTime = Time.realtimeSinceStartup;
    }
    void OnRelease()
    {
    }
    void OnDrag(GameObject obj, Vector2 delta)
    {
    }
    void OnDrop(GameObject obj, GameObject go)
    {
    }
    /// <summary>
    /// Called with a frame delta, it eases the waiting card toward y 95 when up or y 0 when down,
    /// using a lerp factor of delta * 15, so a 0.02 s frame covers 30 percent of the gap. It is
    /// skipped within 0.2 s of a press so clicks do not lift the card.
    /// </summary>
    public void UpdownWaitingCard(bool up,float delta)
    {
        if (!m_bCanUpDown || IsTemp)
            return;

        if (this.m_eType == FightCard.Type.Waiting && m_pobjCard.IsActive)
        {
            if(Time.realtimeSinceStartup - m_fPressTime <= 0.2f)
                return ;

            Vector3 p1 = m_pobjCard.m_pobjWaitingCard.transform.localPosition;
            Vector3 p2 = new Vector3(p1.x, 0, p1.z);
            float targetZ = p1.z ;
            if (up)
            {
                p2.y = 95f;

                if (p1.z > -20f)
                {
                    targetZ = p1.z - 20f;
                }
            }
            else
            {
                if (p1.y < 20f)
                {
                    if (p1.z <= -20f)
                    {
                        targetZ = p1.z + 20f;
                    }
                }
            }
            p1 = Vector3.Lerp(p1, p2, delta * 15f);
            m_pobjCard.m_pobjWaitingCard.transform.localPosition = p1;
        }
    }

    /// <summary>
    /// The slide sound loads and plays asynchronously.
    /// </summary>
    public void WaitingToBattle()
    {

        BattleGround pobjBG = this.m_pobjCard.m_pobjOwner.m_pobjBattleGround;
        ResourceSystem.Load("Sound/sfx_cardslide", delegate(UnityEngine.Object asset)
        {
            NGUITools.PlaySound(asset as AudioClip);
        });
        Fighter player = m_pobjCard.m_pobjOwner;
        m_n32CallbackCount = 0;
        // When the row is full (count plus Offset at least the maximum shown), existing battle
        // cards are sprung first, and the local battle card is created when the last spring
        // callback counts down to zero. Example: maximum 5, 4 cards, Offset 1 gives 5 >= 5 and c =
        // 0.
        if (player.m_listBattleCards.Count + player.Offset >= player.GetBattleCardMaxShow())
        {
            int c = player.GetBattleCardMaxShow() - player.m_listBattleCards.Count - 1;
            m_n32CallbackCount = player.SpringBattleCard(c, delegate()
            {
                m_n32CallbackCount--;
                if (m_n32CallbackCount <= 0)
                {
                    m_pobjCard.m_pobjOwner.CreateLocalBattleCard(m_pobjCard.UUID, delegate(FightCard card)
                    {
                        this.m_pobjCard.m_pobjWaitingCard.gameObject.SetActive(false);
                        m_pobjCard.m_pobjBattleCard.SetCallback(this.OnFakeCardArrived);
                    });
                }
            });
        }
        // Covers the case where nothing had to move, or SpringBattleCard reported no callbacks;
        // the card is then created right away. Either way the waiting view is hidden and
        // OnFakeCardArrived waits for the new card to land.
        if (m_n32CallbackCount <= 0)
        {
            m_pobjCard.m_pobjOwner.CreateLocalBattleCard(m_pobjCard.UUID, delegate(FightCard card)
            {
                this.m_pobjCard.m_pobjWaitingCard.gameObject.SetActive(false);
                m_pobjCard.m_pobjBattleCard.SetCallback(this.OnFakeCardArrived);
            });
        }

        // The defender's row is re-sprung using the player's Offset so both sides stay lined up.
        pobjBG.m_pobjDefender.SpringBattleCard(player.Offset, null);
        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.ClickWaitingCard);
    }
    
    public void BattleToWaiting()
    {
        BattleGround pobjBG = this.m_pobjCard.m_pobjOwner.m_pobjBattleGround;
        ResourceSystem.Load("Sound/sfx_cardslide", delegate(UnityEngine.Object asset)
        {
            NGUITools.PlaySound(asset as AudioClip);
        });
        // Lifting is blocked and the waiting view is dropped to y 0 and shown again before the
        // battle card is removed; the removed card's arrival callback lifts the block.
        m_pobjCard.m_pobjWaitingCard.m_bCanUpDown = false;
        Vector3 p1 = m_pobjCard.m_pobjWaitingCard.transform.localPosition;
        p1.y = 0;
        m_pobjCard.m_pobjWaitingCard.transform.localPosition = p1;
        m_pobjCard.m_pobjWaitingCard.gameObject.SetActive(true);
            m_pobjCard.m_pobjOwner.RemoveLocalBattleCard(m_pobjCard.UUID, delegate(FightCard card)
            {
                 pobjBG.m_pobjDefender.SpringBattleCard(m_pobjCard.m_pobjOwner.Offset, null);

                 card.SetCallback(() => { m_pobjCard.m_pobjWaitingCard.m_bCanUpDown = true; });
            });

        Fighter player = m_pobjCard.m_pobjOwner;


        int n32CardMove = 0;
        // Only with a manual card is the row shifted back. Example: maximum 5, 4 cards, Offset 0
        // gives 3 != 5, so the shift is 5 - 4 = 1; with Offset 2 the sum is 5, so the shift is the
        // Offset, 2.
        if (m_pobjCard.m_pobjOwner.hasManualCard)
        {
            if (player.m_listBattleCards.Count - 1 + player.Offset != player.GetBattleCardMaxShow())
            {
                n32CardMove = player.GetBattleCardMaxShow() - player.m_listBattleCards.Count;
            }
            else
            {
                n32CardMove = player.Offset;
            }
        }
        player.TidyCard(null, n32CardMove, 0);
    }

    public void SetVisible(bool isVisible)
    {
        var pos = this.transform.localPosition;
        // Hidden means z at or above 1000; hiding adds 10000 and showing subtracts it, so z 0 goes
        // to 10000 and back, and repeated calls with the same value change nothing.
        bool v = pos.z < 1000f;
        if (isVisible)
        {
            if (!v)
            {
                pos.z -= 10000f;
            }
        }
        else
        {
            if (v)
            {
                pos.z += 10000f;
            }
        }
        this.transform.localPosition = pos;
    }
}
