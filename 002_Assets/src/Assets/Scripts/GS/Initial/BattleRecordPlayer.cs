/// <summary>
/// Replays a battle record held as LitJson data, one round and one action at a time, and turns
/// swipe gestures on the attacker's cards into card moves while the battle ground waits for manual
/// control. Play stores the rounds, and each Update, once the previous action has reported
/// completion, StepAction advances within the current round's "Opps" list and PlayAction hands that
/// entry to the Action component. Completion comes back through OnActionFinish, which sets
/// m_bActionFinish for the next frame. When a round is exhausted StepRound moves on, and when all
/// rounds are exhausted Finish clears the record and notifies the BattleGround. While paused,
/// neither playback nor gesture handling runs.
/// </summary>
public class BattleRecordPlayer : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Counts nested pauses so that several outside callers can pause playback and it resumes only
	/// after each of them has called Resume, e.g. two Pause calls then one Resume leave it paused
	/// and the second Resume unpauses it.
	/// </summary>
	public class Controller : IUIWrapper
	{
		private BattleRecordPlayer m_pobjParent;

		private int m_n32PauseCount;

		public Controller(BattleRecordPlayer parent)
		{
			m_pobjParent = parent;
		}

		public void Pause()
		{
			m_n32PauseCount++;
			m_pobjParent.Pause();
		}

		public void Resume()
		{
			// The count is clamped back to zero so that surplus Resume calls cannot leave it
			// negative and swallow a later Pause.
			m_n32PauseCount--;
			if (m_n32PauseCount <= 0)
			{
				m_n32PauseCount = 0;
				m_pobjParent.Resume();
			}
		}

		public bool IsPaused()
		{
			return m_pobjParent.IsPaused;
		}

		public void Control(string param)
		{
		}
	}

	/// <summary>
	/// One per-frame input sample: screen position, real time and the card under it, or null when
	/// nothing or no card was hit.
	/// </summary>
	private class STouch
	{
		public UnityEngine.Vector3 pos;

		public float time;

		public FightCard card;

		public STouch(UnityEngine.Vector3 p, float t, FightCard c)
		{
			this.pos = p;
			this.time = t;
			this.card = c;
		}
	}

	/// <summary>
	/// Samples older than this many seconds are dropped, so a swipe must happen within this window.
	/// </summary>
	private const float m_kTouchMaxTime = 0.4f;

	public float m_fRoundSwitchTime = 0.3f;

	public UILabel m_pobjLabelRound;

	public UISprite m_pobjSpriteSun;

	public UISprite m_pobjSpriteMoon;

	/// <summary>
	/// Starts true so Update does no playback until Play supplies a record.
	/// </summary>
	protected bool m_bFinished = true;

	protected LitJson.JsonData m_pobjRounds;

	protected LitJson.JsonData m_pobjActions;

	protected int m_n32PlayRound;

	protected int m_n32PlayAction;

	protected bool m_bPaused;

	private bool m_bAttackerRound = true;

	protected BattleGround m_pobjBattleGround;

	protected Action m_pobjAction;

	private bool m_bActionFinish;

	private bool m_bRoundStepping;

	private float m_fRoundStartTime;

	private float m_fRadius;

	private BattleRecordPlayer.Controller m_pobjController;

	private System.Collections.Generic.List<BattleRecordPlayer.STouch> m_lstTouchs = new System.Collections.Generic.List<BattleRecordPlayer.STouch>();

	private UnityEngine.Vector3 m_vec3LastTouch;

	private UnityEngine.Vector3 m_kInvalidPosition = -1f * UnityEngine.Vector3.one;

	private bool m_bCanOp = true;

	/// <summary>
	/// Time of the last card move; UpdateCardOp requires more than 0.3 seconds since it before
	/// allowing another.
	/// </summary>
	private float m_fToBattleTime = UnityEngine.Time.realtimeSinceStartup;

	public bool IsPaused
	{
		get
		{
			return this.m_bPaused;
		}
	}

	public int currRound
	{
		get
		{
			return int.Parse(this.m_pobjRounds[this.m_n32PlayRound]["Round"].ToString());
		}
	}

	public bool IsAttackerRound
	{
		get
		{
			return (bool)this.m_pobjRounds[this.m_n32PlayRound]["isAttack"];
		}
	}

	/// <summary>
	/// Created lazily and reused, so every caller shares the same pause count.
	/// </summary>
	public BattleRecordPlayer.Controller Wrapper
	{
		get
		{
			if (this.m_pobjController == null)
			{
				this.m_pobjController = new BattleRecordPlayer.Controller(this);
			}
			return this.m_pobjController;
		}
	}

	private void Start()
	{
		this.m_pobjBattleGround = base.GetComponent<BattleGround>();
		this.m_pobjAction = base.gameObject.GetComponent<Action>();
		if (this.m_pobjAction == null)
		{
			this.m_pobjAction = base.gameObject.AddComponent<Action>();
		}
		this.m_bActionFinish = false;
		this.m_fRadius = UnityEngine.Vector3.Distance(this.m_pobjSpriteSun.transform.localPosition, UnityEngine.Vector3.zero);
	}

	private void Update()
	{
		// Returning before UpdateCardOp means touches are neither sampled nor acted on while
		// paused.
		if (this.m_bPaused)
		{
			return;
		}
		this.UpdateCardOp();
		if (this.m_bFinished)
		{
			return;
		}
		// The flag is consumed here so each completion advances playback exactly once. StepAction
		// is tried first, and only when the round has no more actions does StepRound move on, with
		// Finish once no rounds remain.
		if (this.m_bActionFinish)
		{
			this.m_bActionFinish = false;
			if (this.StepAction())
			{
				this.PlayAction();
			}
			else if (!this.StepRound())
			{
				this.Finish();
				return;
			}
		}
		// After a side change, playback is held for m_fRoundSwitchTime seconds of scaled frame
		// time (0.3 by default) before the first action of the new round is allowed.
		if (this.m_bRoundStepping)
		{
			this.m_fRoundStartTime += UnityEngine.Time.deltaTime;
			float num = 0f;
			if (this.m_fRoundStartTime >= this.m_fRoundSwitchTime)
			{
				this.m_bActionFinish = true;
				num = 1f;
				this.m_bRoundStepping = false;
			}
			else
			{
				num = this.m_fRoundStartTime / this.m_fRoundSwitchTime;
			}
		}
	}

	public void Play(LitJson.JsonData record)
	{
		// A record passed while one is already playing is appended to the queued rounds instead of
		// restarting.
		if (this.m_pobjRounds != null)
		{
			for (int i = 0; i < record.Count; i++)
			{
				this.m_pobjRounds.Add(record[i]);
			}
			return;
		}
		this.m_pobjRounds = record;
		// Starting at round -1 with m_bActionFinish set makes the next Update fail StepAction and
		// call StepRound, which lands on round 0.
		this.m_n32PlayRound = -1;
		this.m_n32PlayAction = 0;
		this.m_bActionFinish = true;
		this.m_bFinished = false;
	}

	public void Pause()
	{
		this.m_bPaused = true;
	}

	public void Resume()
	{
		this.m_bPaused = false;
	}

	private void Finish()
	{
		this.m_pobjRounds = null;
		this.m_pobjActions = null;
		this.m_bFinished = true;
		this.m_pobjBattleGround.OnPlayerFinish();
	}

	private bool StepRound()
	{
		if (this.m_n32PlayRound < 0)
		{
			this.m_n32PlayRound = 0;
		}
		else
		{
			this.m_n32PlayRound++;
		}
		if (this.m_n32PlayRound >= this.m_pobjRounds.Count)
		{
			return false;
		}
		this.m_pobjLabelRound.text = this.m_pobjRounds[this.m_n32PlayRound]["Round"].ToString();
		this.m_n32PlayAction = -1;
		this.m_pobjActions = this.m_pobjRounds[this.m_n32PlayRound]["Opps"];
		// When the attacking side differs from the previous round, the round-switch delay is
		// started instead of continuing at once. Either way, the next StepAction moves from action
		// -1 to action 0, and a round with an empty "Opps" list is skipped on the following frame.
		if (this.IsAttackerRound != this.m_bAttackerRound)
		{
			this.m_bAttackerRound = this.IsAttackerRound;
			this.m_bRoundStepping = true;
		}
		else
		{
			this.m_bActionFinish = true;
		}
		this.m_fRoundStartTime = 0f;
		return true;
	}

	private void OnStepRound()
	{
		this.m_bActionFinish = true;
	}

	private bool StepAction()
	{
		// Returns false before the first round has been entered and past the last one, so Update
		// falls through to StepRound.
		if (this.m_n32PlayRound < 0 || this.m_n32PlayRound >= this.m_pobjRounds.Count)
		{
			return false;
		}
		this.m_n32PlayAction++;
		return this.m_n32PlayAction < this.m_pobjActions.Count;
	}

	/// <summary>
	/// Peeks at the action after the current one without moving the cursor, crossing into later
	/// rounds and skipping empty ones. For example, with 3 actions in the current round and action
	/// 2 playing, it returns action 0 of the next non-empty round, or null when none remains.
	/// </summary>
	private LitJson.JsonData NextAction()
	{
		int i = this.m_n32PlayRound;
		if (i < 0)
		{
			i = 0;
		}
		if (i >= this.m_pobjRounds.Count)
		{
			return null;
		}
		LitJson.JsonData jsonData = this.m_pobjRounds[i]["Opps"];
		int num = this.m_n32PlayAction + 1;
		while (num >= jsonData.Count)
		{
			i++;
			if (i >= this.m_pobjRounds.Count)
			{
				return null;
			}
			num = 0;
			jsonData = this.m_pobjRounds[i]["Opps"];
		}
		return jsonData[num];
	}

	private void PlayAction()
	{
		this.m_pobjAction.Begin(this.m_pobjActions[this.m_n32PlayAction]);
	}

	public void OnActionFinish()
	{
		// Guide events fire here, before the next action starts: one when the finished action was
		// a card entering the waiting area in an attacker round, one when the upcoming action has
		// opcode 1030 and a UUID beginning with "atk_".
		if (this.m_pobjAction.OP == Action.OpCode.Op_CardWaiting && this.IsAttackerRound)
		{
			Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.AttackerCardEnterWait, this.Wrapper);
		}
		LitJson.JsonData jsonData = this.NextAction();
		if (jsonData != null)
		{
			string text = (jsonData["UUID"] == null) ? string.Empty : jsonData["UUID"].ToString();
			if (int.Parse(jsonData["Opp"].ToString()) == 1030 && text.StartsWith("atk_"))
			{
				Singleton<GuideSystem>.Instance.OnEvent(GuideCondition.AttackerCardPrepareFight, this.Wrapper);
			}
		}
		// Only the flag is set here; the actual advance happens on the next Update.
		this.m_bActionFinish = true;
	}

	private void OnDestroy()
	{
		this.Pause();
	}

	/// <summary>
	/// Rotates the point (0, -1) around Z by rate*180 and (1-rate)*180 degrees at m_fRadius. At
	/// rate 0 the two icons sit at (0,-r) and (0,r), at 0.5 both sit at (r,0), and at 1 they have
	/// swapped places. The attacking side decides which sprite gets which path.
	/// </summary>
	private void SampleIconPosition(float rate)
	{
		UnityEngine.Vector3 point = new UnityEngine.Vector3(0f, -1f, 0f);
		UnityEngine.Quaternion quaternion = UnityEngine.Quaternion.Euler(0f, 0f, rate * 180f);
		UnityEngine.Quaternion quaternion2 = UnityEngine.Quaternion.Euler(0f, 0f, (1f - rate) * 180f);
		UnityEngine.Vector3 vector = quaternion * point * this.m_fRadius;
		UnityEngine.Vector3 vector2 = quaternion2 * point * this.m_fRadius;
		if (this.IsAttackerRound)
		{
			this.m_pobjSpriteSun.transform.localPosition = vector2;
			this.m_pobjSpriteMoon.transform.localPosition = vector;
		}
		else
		{
			this.m_pobjSpriteSun.transform.localPosition = vector;
			this.m_pobjSpriteMoon.transform.localPosition = vector2;
		}
	}

	private void UpdateCardOp()
	{
		// A sample is added every frame, even with no touch, but only while manual control is both
		// enabled and awaited by the battle ground.
		if (!this.m_bCanOp || !this.m_pobjBattleGround.IsWaitingManualControl)
		{
			return;
		}
		float realtimeSinceStartup = UnityEngine.Time.realtimeSinceStartup;
		float deltaTime = UnityEngine.Time.deltaTime;
		UnityEngine.Vector3 touchPosition = this.GetTouchPosition();
		UnityEngine.Vector3 touchPosition2 = touchPosition;
		// Touches below y 80 are lifted to a y computed from screen height and UI root scale for
		// the card hit test, while the stored sample keeps the raw position.
		if (touchPosition2 != this.m_kInvalidPosition && touchPosition2.y < 80f)
		{
			touchPosition2.y = 80f * (float)UnityEngine.Screen.height * UISystem.Instance.uiRoot.transform.localScale.y * 0.5f;
		}
		FightCard touchCard = this.GetTouchCard(touchPosition2);
		this.m_lstTouchs.Add(new BattleRecordPlayer.STouch(touchPosition, realtimeSinceStartup, touchCard));
		this.EraseOutOfDateTouch(realtimeSinceStartup);
		this.ErasePreNoCardTouch();
		FightCard fightCard = null;
		// After pruning, the first sample is the oldest recent one that hit a card, so the gesture
		// is judged by the card it started on.
		if (this.m_lstTouchs.Count > 0)
		{
			fightCard = this.m_lstTouchs[0].card;
		}
		if (fightCard != null)
		{
			switch (fightCard.m_eType)
			{
			case FightCard.Type.Waiting:
				if (fightCard.m_pobjCard.IsActive)
				{
					FightCard touchCard2 = this.GetTouchCard(this.m_vec3LastTouch);
					// The press time is reset only when the previous frame's touch was not on this
					// card, i.e. when the press has just arrived on it.
					if (touchCard2 != fightCard)
					{
						fightCard.m_fPressTime = realtimeSinceStartup;
					}
					// Input y grows upward, so a frame that does not move up restarts the gesture
					// from the latest sample.
					if (this.m_lstTouchs.Count > 1 && touchPosition.y <= this.m_lstTouchs[this.m_lstTouchs.Count - 2].pos.y)
					{
						this.m_lstTouchs = this.m_lstTouchs.GetRange(this.m_lstTouchs.Count - 1, 1);
					}
					if (this.m_lstTouchs.Count > 1)
					{
						float num5 = UnityEngine.Mathf.Abs(this.m_lstTouchs[this.m_lstTouchs.Count - 1].pos.x - this.m_lstTouchs[0].pos.x);
						float num6 = this.m_lstTouchs[this.m_lstTouchs.Count - 1].pos.y - this.m_lstTouchs[0].pos.y;
						float num7 = this.m_lstTouchs[this.m_lstTouchs.Count - 1].time - this.m_lstTouchs[0].time;
						float num8 = UnityEngine.Time.realtimeSinceStartup - this.m_fToBattleTime;
						// The swipe must be within about 60 degrees of vertical (horizontal drift
						// under 1.732 times the rise) and must rise more than a twentieth of the
						// screen height, or more than a sixtieth within 0.1 seconds. On a
						// 1200-pixel screen that is 60 pixels, or 20 pixels for a quick flick.
						bool flag2 = num5 < 1.732f * num6 && (num6 > UnityEngine.Screen.height / 20f || (num6 > UnityEngine.Screen.height / 60f && num7 < 0.1f));
						if (this.m_lstTouchs.Count > 1 && flag2 && num8 > 0.3f && fightCard.m_pobjCard.m_pobjBattleCard == null)
						{
							fightCard.WaitingToBattle();
							this.m_fToBattleTime = UnityEngine.Time.realtimeSinceStartup;
							this.m_lstTouchs.Clear();
							return;
						}
					}
				}
				break;
			case FightCard.Type.Battle:
				if (!fightCard.IsTemp && fightCard.m_pobjCard.m_eStatus == Fighter.Card.Status.Waiting)
				{
					// Mirror of the waiting case for a downward swipe on a battle card whose card
					// is waiting. This branch returns without recording m_vec3LastTouch.
					if (this.m_lstTouchs.Count > 1 && touchPosition.y >= this.m_lstTouchs[this.m_lstTouchs.Count - 2].pos.y)
					{
						this.m_lstTouchs = this.m_lstTouchs.GetRange(this.m_lstTouchs.Count - 1, 1);
					}
					if (this.m_lstTouchs.Count > 1)
					{
						float num = UnityEngine.Mathf.Abs(this.m_lstTouchs[this.m_lstTouchs.Count - 1].pos.x - this.m_lstTouchs[0].pos.x);
						float num2 = this.m_lstTouchs[0].pos.y - this.m_lstTouchs[this.m_lstTouchs.Count - 1].pos.y;
						float num3 = this.m_lstTouchs[this.m_lstTouchs.Count - 1].time - this.m_lstTouchs[0].time;
						float num4 = UnityEngine.Time.realtimeSinceStartup - this.m_fToBattleTime;
						bool flag = num < 1.732f * num2 && (num2 > UnityEngine.Screen.height / 20f || (num2 > UnityEngine.Screen.height / 60f && num3 < 0.1f));
						if (this.m_lstTouchs.Count > 1 && flag && num4 > 0.3f)
						{
							fightCard.BattleToWaiting();
							this.m_fToBattleTime = UnityEngine.Time.realtimeSinceStartup;
							this.m_lstTouchs.Clear();
						}
					}
				}
				return;
			}
		}
		this.m_vec3LastTouch = touchPosition2;
	}

	private UnityEngine.Vector3 GetTouchPosition()
	{
		// With no finger down and the left mouse button up, the invalid marker (-1,-1,-1) is
		// returned. The first touch takes precedence over the mouse.
		UnityEngine.Vector3 result = this.m_kInvalidPosition;
		if (UnityEngine.Input.touchCount > 0)
		{
			result = UnityEngine.Input.touches[0].position;
			result.z = -100f;
		}
		else
		{
			if (UnityEngine.Input.GetMouseButton(0))
			{
				result = UnityEngine.Input.mousePosition;
				result.z = -100f;
			}
		}
		return result;
	}

	private UnityEngine.GameObject GetTouchObject(UnityEngine.Vector3 touchPos)
	{
		UnityEngine.GameObject result = null;
		// The hit is written into the shared UICamera.lastHit.
		if (UICamera.Raycast(touchPos, ref UICamera.lastHit))
		{
			result = UICamera.lastHit.collider.gameObject;
		}
		return result;
	}

	private FightCard GetTouchCard(UnityEngine.Vector3 touchPos)
	{
		FightCard result = null;
		UnityEngine.GameObject touchObject = this.GetTouchObject(touchPos);
		if (touchObject != null)
		{
			// Only the attacker's waiting-card list is searched; the first card whose waiting or
			// battle object contains the hit object wins, with the waiting object checked first.
			System.Collections.Generic.List<Fighter.Card> listWaitingCards = this.m_pobjBattleGround.m_pobjAttacker.m_listWaitingCards;
			foreach (Fighter.Card current in listWaitingCards)
			{
				if (current != null)
				{
					if (current.m_pobjWaitingCard != null && touchObject.transform.IsChildOf(current.m_pobjWaitingCard.transform))
					{
						result = current.m_pobjWaitingCard;
						break;
					}
					if (current.m_pobjBattleCard != null && touchObject.transform.IsChildOf(current.m_pobjBattleCard.transform))
					{
						result = current.m_pobjBattleCard;
						break;
					}
				}
			}
			return result;
		}
		return result;
	}

	public void ActiveManualOp(bool canop)
	{
		// Clears gesture history so a swipe cannot carry over from before the mode change.
		this.m_lstTouchs.Clear();
		this.m_vec3LastTouch = this.m_kInvalidPosition;
		this.m_bCanOp = canop;
	}

	private void EraseOutOfDateTouch(float t)
	{
		int count = this.m_lstTouchs.Count;
		// Scans from newest to oldest and keeps only samples after the first expired one. For
		// times 1.0, 1.3 and 1.5 with t = 1.6, index 0 is 0.6 s old, so indices 1 and 2 remain. If
		// the newest sample has expired, the list is emptied.
		for (int i = count - 1; i >= 0; i--)
		{
			if (t - this.m_lstTouchs[i].time >= m_kTouchMaxTime)
			{
				if (i == count - 1)
				{
					this.m_lstTouchs.Clear();
				}
				else
				{
					this.m_lstTouchs = this.m_lstTouchs.GetRange(i + 1, count - i - 1);
				}
				break;
			}
		}
	}

	private void ErasePreNoCardTouch()
	{
		int count = this.m_lstTouchs.Count;
		// Drops leading samples that hit no card; if none hit a card, the list is left unchanged.
		for (int num = 0; num < count; num++)
		{
			if (this.m_lstTouchs[num].card != null)
			{
				this.m_lstTouchs = this.m_lstTouchs.GetRange(num, count - num);
				break;
			}
		}
	}
}
