/*
 * Plays one step of a recorded battle on the scene. Begin reads the op code from the step's "Opp"
 * field, and Play changes the fighters' cards, runes, hero HP or effects for that code, returning
 * how long the step lasts. A non-negative duration schedules OnFinish through a coroutine; -1
 * leaves the step running until some other caller invokes OnFinish. OnFinish reports to the
 * BattleRecordPlayer once per step, guarded by the running flag. The static S_Action points at the
 * last instance to wake.
 */
using System.Collections;
using UnityEngine;
using LitJson;

public class Action : MonoBehaviour
{
    /// <summary>
    /// Codes as read from "Opp": 2001 to 2008 add or remove buffs, and any code without its own
    /// case in Play falls to the rune or skill effect in the default branch.
    /// </summary>
    public enum OpCode
    {
        Op_CardWaiting = 1010,
        Op_CardReduceWait = 1011,
        Op_TargetChangeWait = 1012,
        Op_TidyCard = 1020,
        Op_CardEnter = 1030,
        Op_Attack = 1040,
        Op_CardDie = 1050,
        Op_HeroHPVary = 1060,
        Op_CardHPVary = 1061,
        Op_CardATVary = 1062,
        Op_CardRevive = 1070,
        Op_CardReviveToWaiting = 1071,
        Op_CardReviveToBattle = 1072,
        Op_CardRemoveOut = 1080,
        Op_CardBanish = 1081,
        Op_RuneDisable = 1090,
        Op_Dialogue = 1100,
        Op_ClickExit = 1101,
        Op_Trap = 2001,
        OP_ThunderStorm = 2002,
        Op_FrostNova = 2003,
        Op_Toxic = 2004,
        Op_Fear = 2005,
        Op_Rend = 2006,
        OP_Burning = 2007,
        Op_Confuse = 2008,
    }

    public static Action S_Action;

    /// <summary>
    /// Base duration in seconds of one step; lighter ops return half of it.
    /// </summary>
    public float m_fStepTime = 0.4f;

    private JsonData m_pobjOp;
    private OpCode m_eOp;
    /// <summary>
    /// True from Begin until the first OnFinish, so a repeated OnFinish for the same step does
    /// nothing.
    /// </summary>
    private bool m_bRunning;
    private BattleGround m_pobjBattleGround;
    private BattleRecordPlayer m_pobjPlayer;

    public OpCode OP
    {
        get { return m_eOp; }
    }

    void Awake()
    {
        S_Action = this;
        m_pobjBattleGround = GetComponent<BattleGround>();
        m_pobjPlayer = GetComponent<BattleRecordPlayer>();
    }

    public void Begin(JsonData op)
    {
        m_pobjOp = op;
        // int.Parse throws on a non-numeric value; any integer casts to OpCode, even one with no
        // named member.
        m_eOp = (OpCode)int.Parse(op["Opp"].ToString());
        m_bRunning = true;
        float fWait = Play();
        if (fWait >= 0f)
        {
            StartCoroutine(FinishAfter(fWait));
        }
    }

    public void OnFinish()
    {
        if (!m_bRunning)
        {
            return;
        }
        m_bRunning = false;
        m_pobjPlayer.OnActionFinish();
    }

    IEnumerator FinishAfter(float fSeconds)
    {
        // Zero waits one frame, so OnFinish never runs inside Begin itself.
        if (fSeconds > 0f)
        {
            yield return new WaitForSeconds(fSeconds);
        }
        else
        {
            yield return null;
        }
        OnFinish();
    }

    private string UUID
    {
        // A null "UUID" becomes an empty string, which GetFighter then gives to the defender.
        get { return m_pobjOp["UUID"] != null ? m_pobjOp["UUID"].ToString() : string.Empty; }
    }

    private int Value
    {
        // A null "Value" counts as 0; a non-numeric one makes int.Parse throw.
        get { return m_pobjOp["Value"] != null ? int.Parse(m_pobjOp["Value"].ToString()) : 0; }
    }

    private Fighter GetFighter(string uuid)
    {
        // Ids starting with "atk" belong to the attacker; every other id, an empty one included,
        // to the defender.
        return uuid.StartsWith("atk") ? m_pobjBattleGround.m_pobjAttacker : m_pobjBattleGround.m_pobjDefender;
    }

    private static FightCard GetFightCard(Fighter.Card card)
    {
        if (card == null)
        {
            return null;
        }
        // Prefers the card's battlefield object over its waiting object; null when the card has
        // neither.
        return card.m_pobjBattleCard != null ? card.m_pobjBattleCard : card.m_pobjWaitingCard;
    }

    /// <summary>
    /// No-op callback for creation calls whose result is not used here.
    /// </summary>
    private void IgnoreCard(FightCard card)
    {
    }

    private void IgnoreEffect(Effect effect)
    {
    }

    // Plays the op; returns the seconds to wait before it is finished, or -1 when OnFinish ends it.
    private float Play()
    {
        // The fighter and card are looked up for every op, even ops that use neither.
        string uuid = UUID;
        Fighter fighter = GetFighter(uuid);
        Fighter.Card card = fighter.GetCard(uuid);
        FightCard fightCard = GetFightCard(card);
        switch (m_eOp)
        {
            case OpCode.Op_CardWaiting:
                fighter.CreateWaitingCard(uuid, IgnoreCard);
                return m_fStepTime;

            case OpCode.Op_CardReduceWait:
                // Applies the same wait change to every waiting card of the fighter, skipping
                // empty slots and cards without a waiting object.
                foreach (Fighter.Card waiting in fighter.m_listWaitingCards)
                {
                    if (waiting != null && waiting.m_pobjWaitingCard != null)
                    {
                        waiting.ChangeWait(Value, false);
                    }
                }
                return m_fStepTime * 0.5f;

            case OpCode.Op_TargetChangeWait:
                if (card != null && card.m_pobjWaitingCard != null)
                {
                    card.ChangeWait(Value, false);
                }
                return m_fStepTime * 0.5f;

            case OpCode.Op_TidyCard:
                // Both sides are tidied, since this op is not tied to one of them.
                m_pobjBattleGround.m_pobjAttacker.TidyCard(null);
                m_pobjBattleGround.m_pobjDefender.TidyCard(null);
                return m_fStepTime;

            case OpCode.Op_CardEnter:
                fighter.CreateBattleCard(uuid, delegate(FightCard battleCard)
                {
                    fighter.TidyCard(null);
                });
                return m_fStepTime;

            case OpCode.Op_Attack:
                if (fightCard != null)
                {
                    fightCard.SetOnAttack();
                }
                // A null target gives an empty id, which resolves to the defender; with no card
                // found there, the hit effect plays on the fighter itself.
                string target = m_pobjOp["Target"] != null ? m_pobjOp["Target"].ToString() : string.Empty;
                Fighter targetFighter = GetFighter(target);
                FightCard targetCard = GetFightCard(targetFighter.GetCard(target));
                if (targetCard != null)
                {
                    targetCard.CreateEffect("fx_attack_weapon", IgnoreEffect);
                }
                else
                {
                    targetFighter.CreateEffect("fx_attack_weapon", IgnoreEffect);
                }
                return m_fStepTime;

            case OpCode.Op_CardDie:
                fighter.CreateDeadCard(uuid, delegate(FightCard deadCard)
                {
                    fighter.TidyCard(null);
                });
                return m_fStepTime;

            case OpCode.Op_RuneDisable:
                Fighter.Rune rune = fighter.GetRune(uuid);
                if (rune != null)
                {
                    rune.m_pobjFightRune.Disable();
                }
                return 0f;

            case OpCode.Op_HeroHPVary:
                fighter.HP += Value;
                BattleGround.Type type = m_pobjBattleGround.BattleType;
                // In Boss, Thief and Journey battles the defending hero's HP label is left
                // unchanged, though the HP itself still changes.
                bool bHidden = !fighter.m_bIsAttacker && (type == BattleGround.Type.Boss || type == BattleGround.Type.Thief || type == BattleGround.Type.Journey);
                if (!bHidden)
                {
                    fighter.m_pobjLabelHP.SetCurrent(fighter.HPRate);
                }
                // Only losses shake the ground, and a loss on the defending hero also raises a
                // guide event.
                if (Value < 0)
                {
                    m_pobjBattleGround.Shock();
                    if (!fighter.m_bIsAttacker)
                    {
                        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.DenfenderHPLost, m_pobjBattleGround.Wrapper);
                    }
                }
                return m_fStepTime;

            case OpCode.Op_CardHPVary:
                if (card != null)
                {
                    // Clamped at 0: a card at 3 HP taking -5 shows 0, not -2.
                    card.currHP = Mathf.Max(0, card.currHP + Value);
                    if (fightCard != null && fightCard.m_pobjLabelHP != null)
                    {
                        fightCard.m_pobjLabelHP.SetCurrent(card.currHP);
                    }
                    if (fighter.m_bIsAttacker && Value < 0)
                    {
                        Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.AttackerCardHPLost, m_pobjBattleGround.Wrapper);
                    }
                }
                return m_fStepTime;

            case OpCode.Op_CardATVary:
                if (card != null)
                {
                    card.currATK = Mathf.Max(0, card.currATK + Value);
                    if (fightCard != null && fightCard.m_pobjLabelATK != null)
                    {
                        fightCard.m_pobjLabelATK.SetCurrent(card.currATK);
                    }
                }
                return m_fStepTime * 0.5f;

            case OpCode.Op_CardRevive:
            case OpCode.Op_CardReviveToBattle:
                if (card != null)
                {
                    // The card leaves the dead list and is reset before its new battle object is
                    // made, and the fighter re-tidies once the object exists.
                    fighter.RemoveDeadCard(card);
                    card.Reset();
                    fighter.CreateBattleCard(uuid, delegate(FightCard battleCard)
                    {
                        fighter.TidyCard(null);
                    });
                }
                return m_fStepTime;

            case OpCode.Op_CardReviveToWaiting:
                if (card != null)
                {
                    fighter.RemoveDeadCard(card);
                    fighter.CreateWaitingCard(uuid, IgnoreCard);
                }
                return m_fStepTime;

            case OpCode.Op_CardRemoveOut:
            case OpCode.Op_CardBanish:
                if (card != null)
                {
                    RemoveCard(fighter, card);
                }
                return m_fStepTime;

            case OpCode.Op_Trap:
            case OpCode.OP_ThunderStorm:
            case OpCode.Op_FrostNova:
            case OpCode.Op_Toxic:
            case OpCode.Op_Fear:
            case OpCode.Op_Rend:
            case OpCode.OP_Burning:
            case OpCode.Op_Confuse:
                if (fightCard != null)
                {
                    // A non-zero Value adds the buff numbered by the op code, and zero removes it.
                    if (Value != 0)
                    {
                        fightCard.CreateBuff((int)m_eOp, IgnoreEffect);
                    }
                    else
                    {
                        fightCard.RemoveBuff((int)m_eOp);
                    }
                }
                return m_fStepTime * 0.5f;

            case OpCode.Op_ClickExit:
                gameObject.AddComponent<ClickExit>();
                // -1 keeps the step running, since no timer is started to finish it.
                return -1f;

            case OpCode.Op_Dialogue:
                // When MainInterface.S_IsCompletionFlash() is true the dialogue is skipped and the
                // step ends on the next frame.
                if (MainInterface.S_IsCompletionFlash())
                {
                    return 0f;
                }
                Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.BattleDialogue, m_pobjBattleGround.Wrapper);
                return -1f;

            default:
                // Ids containing "rune" fire that rune's effect; otherwise the card plays the
                // effect named "fx_skill_" plus the code, such as "fx_skill_3001" for code 3001.
                if (uuid.Contains("rune"))
                {
                    Fighter.Rune skillRune = fighter.GetRune(uuid);
                    if (skillRune != null)
                    {
                        skillRune.m_pobjFightRune.TakeEffect(delegate() { });
                    }
                }
                else if (fightCard != null)
                {
                    fightCard.CreateEffect("fx_skill_" + ((int)m_eOp).ToString(), IgnoreEffect);
                }
                return m_fStepTime;
        }
    }

    /// <summary>
    /// Clears the card's slot in the battle and waiting lists to null, destroys its objects and
    /// drops it from the dead cards. It is then marked Instock and the fighter re-tidies.
    /// </summary>
    private void RemoveCard(Fighter fighter, Fighter.Card card)
    {
        if (card.m_pobjBattleCard != null)
        {
            int index = fighter.GetBattleCardIndex(card);
            if (index >= 0)
            {
                fighter.m_listBattleCards[index] = null;
            }
            Destroy(card.m_pobjBattleCard.gameObject);
            card.m_pobjBattleCard = null;
        }
        if (card.m_pobjWaitingCard != null)
        {
            int waitingIndex = fighter.GetWaitingCardIndex(card);
            if (waitingIndex >= 0)
            {
                fighter.m_listWaitingCards[waitingIndex] = null;
            }
            Destroy(card.m_pobjWaitingCard.gameObject);
            card.m_pobjWaitingCard = null;
        }
        fighter.RemoveDeadCard(card);
        card.m_eStatus = Fighter.Card.Status.Instock;
        fighter.TidyCard(null);
    }
}
