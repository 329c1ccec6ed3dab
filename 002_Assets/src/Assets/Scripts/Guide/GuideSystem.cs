/*
 * Runs scripted tutorial guides. Each Guide is an ordered list of Steps. Game code reports
 * GuideCondition events through GuideSystem.OnEvent, which forwards each event to the guide at the
 * front of m_queActiveGuides. It then scans the other registered guides for ones whose start
 * condition, prerequisite guide and level gate now pass, and queues and activates them one at a
 * time. InitGuideData must run first: it registers only the guides whose stored fresh step is
 * below a threshold and fills their steps through the BuildGuide_*Data methods. Progress reaches
 * the server through EditFresh requests, and a guide counts as complete once it is removed from
 * m_objGuidesData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Singleton that owns the guide registry and the active queue; both collections are static, so
/// every instance shares them.
/// </summary>
public class GuideSystem : Singleton<GuideSystem>
{
    /// <summary>
    /// Shared by Step and Guide handlers. None means the event advanced nothing, or a step is still
    /// waiting for its start condition. Active means a step has started or, for an inactive Guide,
    /// that the guide is eligible to be queued. Finish means the step or guide has completed.
    /// </summary>
    public enum Result
    {
        None,
        Active,
        Finish
    };

    public class Event
    {
        public GuideCondition condition;
        public IUIWrapper wrapper;
        public bool processed;
    };

    /// <summary>
    /// One tutorial step, built on Dialogue for its speaker fields. It starts when its
    /// startCondition arrives, or at once when that is None, and shows an optional dialog or award
    /// popup. It stops when its finishCondition arrives, sometimes only after a server round trip
    /// whose reply raises the same condition again.
    /// </summary>
    public class Step : Dialogue
    {
        /// <summary>
        /// Numbered from 1 within each guide and compared against the stored fresh step and the
        /// parent's m_LogicFinish. Some build methods skip a number, so it does not always equal
        /// position plus one.
        /// </summary>
        public int n32Step = 0;
        /// <summary>
        /// When set, the first finish event sends an EditFresh request recording n32Step + 1 and
        /// waits for the reply. No request is sent when the server already holds a later step, for
        /// guide "5" step 3, or when step simulation is on.
        /// </summary>
        public bool bEditPoint = false;

        /// <summary>
        /// Resource path of the dialog created in Start. Null means no dialog is shown and input
        /// control is re-enabled right away.
        /// </summary>
        public string opDialog;
        /// <summary>
        /// When set and the parent's m_queUIControllList is not empty, Start hands the next queued
        /// entry to the UI wrapper, so consecutive steps with this flag consume the queue one entry
        /// each.
        /// </summary>
        public bool bControlUIWrapper = false;

        /// <summary>
        /// Rewards shown locally through BonusShow when the step starts. A step with awards skips
        /// the control and dialog branch and finishes when the bonus popup calls back.
        /// </summary>
        public JsonData localAwards = null;

        /// <summary>
        /// Passed to the wrapper's Control in Start, before any queued entry, and only when the
        /// starting event carried a wrapper.
        /// </summary>
        public string controlParam = null;

        /// <summary>
        /// None lets Enter start the step on whatever condition moved the guide forward. Any other
        /// value makes the step wait until that exact condition arrives through OnEvent.
        /// </summary>
        public GuideCondition startCondition = GuideCondition.None;
        /// <summary>
        /// Captured in Start and reused when the step raises its finish condition again after a
        /// server reply or a dialog callback; Stop clears it.
        /// </summary>
        private IUIWrapper uiWrapper = null;

        /// <summary>
        /// Start pauses the wrapper on this flag and Stop reads the same flag to resume it, so the
        /// pause covers the whole step whenever a wrapper was given.
        /// </summary>
        public bool bPauseUIonStart = false;
        public bool bResumeUIonFInish = false;

        /// <summary>
        /// True between Start and Stop. Enter and OnEvent read it right after calling Start to tell
        /// whether the step finished immediately.
        /// </summary>
        private bool m_bActive = false;
        /// <summary>
        /// Set once the award EditFresh reply succeeds, so the finish event raised again afterwards
        /// passes the bEditPoint check and the request is not repeated.
        /// </summary>
        private bool m_bAwardReceived = false;
        private Guide m_pobjParent;

        /// <summary>
        /// Assigned in the asynchronous CreateDialogGuideBox callback, so it can still be null if
        /// Stop runs before the dialog exists.
        /// </summary>
        private GameObject m_objDialog;

        /// <summary>
        /// Value reported through EditLostPoint in Stop; -1 means nothing is reported.
        /// </summary>
        public int n32LastPoint = -1;
        /// <summary>
        /// Key into umengGuideEvents; the matching event name is sent in Stop. -1 means no event,
        /// and a key missing from the dictionary only logs an error.
        /// </summary>
        public int n32UmengLastPoint = -1;

        /// <summary>
        /// The parent supplies the guide id, the shared UI control queue and the progress limits
        /// used by every server request this step makes.
        /// </summary>
        public Step(Guide parent)
        {
            m_pobjParent = parent;
        }

        /// <summary>
        /// Defaults to Tap, which dialog and bonus callbacks raise through MessageBoxCallback. None
        /// makes Start call Stop immediately.
        /// </summary>
        public GuideCondition finishCondition = GuideCondition.Tap;

        /// <summary>
        /// Called by Guide.StepOver when the guide moves onto this step, with the condition that
        /// moved it. If the step can start, Start runs. A step whose finishCondition is None has
        /// already stopped by then, so Finish is returned and StepOver moves on; otherwise the
        /// result is Active. A startCondition that does not match returns None and leaves the step
        /// to OnEvent.
        /// </summary>
        public Result Enter(GuideCondition condition, IUIWrapper wrapper)
        {
            if (startCondition == GuideCondition.None || startCondition == condition)
            {
                Start(wrapper);

                if (!m_bActive)
                {
                    return Result.Finish;
                }

                return Result.Active;
            }

            return Result.None;
        }

        /// <summary>
        /// Handles an event while this step is its guide's current step. An inactive step reacts
        /// only to its startCondition. An active step ignores everything except its
        /// finishCondition. Even then it can put off finishing by returning None while a server
        /// request is pending; the reply handler raises finishCondition again through
        /// GuideSystem.OnEvent, so this method runs again with the updated state.
        /// </summary>
        public Result OnEvent(GuideCondition condition, IUIWrapper wrapper)
        {
            if (!m_bActive)
            {
                // A step whose startCondition is None was already started by Enter, so this branch
                // matters only for steps waiting on a specific condition.
                if (condition != startCondition)
                {
                    return Result.None;
                }

                Start(wrapper);

                if (!m_bActive)
                {
                    return Result.Finish;
                }

                return Result.Active;
            }

            // Any other event, including Tap for a step waiting on a screen event, leaves the step
            // running.
            if (condition != finishCondition)
            {
                return Result.None;
            }

            // The request is skipped when the stored fresh step is already above n32Step, for
            // guide "5" step 3, or while simulating. Example: guide "2" numbers cardgroupguide09
            // as 9 with bEditPoint. On its first Tap with a stored value of 9 or less, "2_10" is
            // sent and None is returned, keeping the step active until OnAckEditFreshForAward
            // raises Tap again. A stored value of 10 skips the request.
            if (bEditPoint && !m_bAwardReceived && !((UserData.Instance.Info.GetFreshStep(m_pobjParent.m_strGuideID) > n32Step) || (m_pobjParent.m_strGuideID == "5" && n32Step == 3) || (GameClient.Instance.m_bGuideStepSimulate)))
            {
                WWWForm form = new WWWForm();
                form.AddField("FreshStep", m_pobjParent.m_strGuideID + "_" + (n32Step + 1).ToString());
                HttpClient.Instance.Request("user.php?do=EditFresh", form, OnAckEditFreshForAward);
                // Loading is shown here and hidden in OnAckEditFreshForAward, whether or not the
                // request succeeds.
                UISystem.Instance.ShowLoading();
                return Result.None;
            }

            // When the step numbered m_LogicFinish finishes, the server is told the guide reached
            // m_StepMax even if steps remain. Example: guide "4" has m_LogicFinish 9 and m_StepMax
            // 13, so finishing its ninth step sends "4_13" while four more steps still play. The
            // check on the stored value stops the request from repeating after it succeeds.
            if (m_pobjParent.m_LogicFinish == n32Step && UserData.Instance.Info.GetFreshStep(m_pobjParent.m_strGuideID) < m_pobjParent.m_StepMax)
            {
                UISystem.Instance.ShowLoading();

                WWWForm form = new WWWForm();

                form.AddField("FreshStep", m_pobjParent.m_strGuideID + "_" + m_pobjParent.m_StepMax.ToString());
                HttpClient.Instance.Request("user.php?do=EditFresh", form, delegate(Response res)
                {
                    // Hidden whatever the result. On failure the step stays active and the next
                    // finish event sends the request again.
                    UISystem.Instance.OnLoadOK();

                    if (res.Success)
                    {
                        // The local value is updated first, so the event raised next fails the <
                        // m_StepMax test above and falls through to Stop.
                        ChangeFreshStep(m_pobjParent.m_StepMax);
                        GuideSystem.Instance.OnEvent(finishCondition, uiWrapper);
                    }
                });

                return Result.None;
            }

            // Reached only when no request is pending. The step stops and the caller advances the
            // guide.
            Stop();

            return Result.Finish;
        }

        /// <summary>
        /// Handles the reply to the bEditPoint request. On success it records n32Step + 1 locally,
        /// queues a "UserCard_" or "UserRune_" entry for each underscore-separated id in the reply,
        /// and raises the finish condition again so OnEvent runs with m_bAwardReceived set. On
        /// failure the step stays active, and a later finish event sends the request again.
        /// </summary>
        private void OnAckEditFreshForAward(Response res)
        {
            UISystem.Instance.OnLoadOK();

            if (!res.Success)
            {
                return;
            }

            m_bAwardReceived = true;
            // Recording the new value locally also makes the stored-step test in OnEvent skip the
            // request on later passes.
            ChangeFreshStep(n32Step + 1);

            // Example: a reply with Cards "5_7" queues "UserCard_5" and then "UserCard_7". A
            // non-empty queue also stops the next award step from queueing its own local entries.
            if (res.Data.Contains("Cards"))
            {
                string[] Ids = res.Data["Cards"].ToString().Split('_');

                for (int i = 0; i < Ids.Length; i++)
                {
                    m_pobjParent.m_queUIControllList.Enqueue("UserCard_" + Ids[i]);
                }
            }

            if (res.Data.Contains("Runes"))
            {
                string[] Ids = res.Data["Runes"].ToString().Split('_');

                for (int i = 0; i < Ids.Length; i++)
                {
                    m_pobjParent.m_queUIControllList.Enqueue("UserRune_" + Ids[i]);
                }
            }

            if (res.Data.Contains("Coins"))
            {
            }

            // Raised with the stored wrapper. m_bAwardReceived is now true, so OnEvent goes on to
            // the m_LogicFinish check and normally stops the step.
            GuideSystem.Instance.OnEvent(finishCondition, uiWrapper);
        }

        /// <summary>
        /// Activates the step: it pauses the wrapper if asked, then either shows local awards or
        /// runs the control and dialog branch, and stops at once when finishCondition is None. Both
        /// the bonus popup and the dialog are wired to MessageBoxCallback, which is how steps that
        /// finish on Tap complete.
        /// </summary>
        private void Start(IUIWrapper wrapper)
        {
            // Set before anything else, so Stop, whether called at the end of this method or from
            // a callback, sees a running step.
            m_bActive = true;

            uiWrapper = wrapper;

            if (bPauseUIonStart && uiWrapper != null)
            {
                uiWrapper.Pause();
            }

            if (localAwards != null)
            {
                // Local award entries are queued only if the queue is empty, so ids already queued
                // from a server reward take precedence.
                bool bAdd = false;

                if (m_pobjParent.m_queUIControllList.Count == 0)
                {
                    bAdd = true;
                }

                // Example: guide "2" uses {"Cards":3}, which gives the bonus "Card_3" and, with an
                // empty queue, one queued "Card_3" that its later bControlUIWrapper step passes to
                // the wrapper.
                if (localAwards.Contains("Cards"))
                {
                    string[] Ids = localAwards["Cards"].ToString().Split('_');

                    for (int i = 0; i < Ids.Length; i++)
                    {
                        BonusShow.AddBonus("Card_" + Ids[i]);

                        if (bAdd)
                        {
                            m_pobjParent.m_queUIControllList.Enqueue("Card_" + Ids[i]);
                        }
                    }
                }

                // Expects "id_count". Guide "3" uses "62_4", which adds the single bonus
                // "Cards_62_4" and queues "Card_62" four times. With its "Cards":"9" entry that
                // makes five queued entries, one for each of guide "3"'s five bControlUIWrapper
                // steps, provided the queue started empty.
                if (localAwards.Contains("Card_Merger"))
                {
                    string[] Ids = localAwards["Card_Merger"].ToString().Split('_');

                    BonusShow.AddBonus("Cards_" + Ids[0] + "_" + Ids[1]);

                    // int.Parse throws on a non-numeric count, and reading Ids[1] requires the
                    // value to contain an underscore.
                    for (int i = 0; i < int.Parse(Ids[1].ToString()); i++)
                    {
                        if (bAdd)
                        {
                            m_pobjParent.m_queUIControllList.Enqueue("Card_" + Ids[0]);
                        }
                    }
                }

                if (localAwards.Contains("Runes"))
                {
                    string[] Ids = localAwards["Runes"].ToString().Split('_');

                    for (int i = 0; i < Ids.Length; i++)
                    {
                        BonusShow.AddBonus("Rune_" + Ids[i]);

                        if (bAdd)
                        {
                            m_pobjParent.m_queUIControllList.Enqueue("Rune_" + Ids[i]);
                        }
                    }
                }

                // Coins, Tickets and CoinsGuide add a bonus with a trailing "_0" and queue
                // nothing. Guide "5" uses {"Coins":6000}, which gives "Coins_6000_0".
                if (localAwards.Contains("Coins"))
                {
                    BonusShow.AddBonus("Coins_" + localAwards["Coins"].ToString() + "_0");
                }
                
                if (localAwards.Contains("Tickets"))
                {
                    BonusShow.AddBonus("Ticket_" + localAwards["Tickets"].ToString() + "_0");
                }

                if (localAwards.Contains("CoinsGuide"))
                {
                    BonusShow.AddBonus("CoinsGuide_" + localAwards["CoinsGuide"].ToString() + "_0");
                }

                // The popup's callback raises finishCondition, so an award step left on the
                // default Tap finishes when the popup is closed.
                BonusShow.Show(MessageBoxCallback);

                // Undoes the disable from the previous step's Stop so the player can interact
                // while the popup is up.
                UISystem.Instance.EnableControl(true);
            }
            else
            {
                // Control entries are sent only when a wrapper arrived with the starting event.
                // With a null wrapper both the parameter and the queue entry are left untouched.
                if (!string.IsNullOrEmpty(controlParam) && uiWrapper != null)
                {
                    uiWrapper.Control(controlParam);
                }

                // The entry is dequeued, so it is used up whatever the wrapper does with it.
                if (bControlUIWrapper && uiWrapper != null && m_pobjParent.m_queUIControllList.Count > 0)
                {
                    uiWrapper.Control(m_pobjParent.m_queUIControllList.Dequeue());
                }

                if (opDialog != null)
                {
                    // The dialog is created asynchronously. The callback stores the layer and
                    // wires StepDialog so that closing it raises finishCondition. If creation
                    // yields null, the step stays active with no dialog.
                    UISystem.Instance.CreateDialogGuideBox(opDialog, delegate(GameObject layer)
                    {
                        m_objDialog = layer;

                        if (m_objDialog == null)
                        {
                            return;
                        }

                        // StepDialog receives the step itself and the path string; the created
                        // layer is expected to carry a StepDialog component.
                        m_objDialog.GetComponent<StepDialog>().Init(this, opDialog.ToString());
                        m_objDialog.GetComponent<StepDialog>().SetCallback(MessageBoxCallback);
                    });
                }
                else
                {
                    // With neither awards nor a dialog, the step re-enables control and waits for
                    // game code to send its finishCondition, as guide "5"'s ClickMuseHandleResult
                    // step does.
                    UISystem.Instance.EnableControl(true);
                }
            }

            // Stopping here is what makes Enter and OnEvent see m_bActive false and return Finish.
            if (finishCondition == GuideCondition.None)
            {
                Stop();
            }
        }

        /// <summary>
        /// Goes through GuideSystem.OnEvent rather than this step's OnEvent. The event reaches this
        /// step only if its guide is still at the front of the active queue and this is its current
        /// step. The int result is ignored.
        /// </summary>
        private void MessageBoxCallback(int ret)
        {
            GuideSystem.Instance.OnEvent(finishCondition, uiWrapper);
        }

        /// <summary>
        /// Ends the step: resumes a paused wrapper, drops the wrapper, disables control, destroys
        /// the dialog, and reports the lost point and the analytics event.
        /// </summary>
        private void Stop()
        {
            m_bActive = false;

            // Resume is keyed on bPauseUIonStart, the same flag Start paused on, so every pause is
            // matched by a resume.
            if (bPauseUIonStart && uiWrapper != null)
            {
                uiWrapper.Resume();
            }

            uiWrapper = null;
            // Disabled at every step end. GuideSystem.OnEvent re-enables control when the guide
            // finishes, and Start does so for award steps and steps without a dialog.
            UISystem.Instance.EnableControl(false);

            // m_objDialog can still be null here if the asynchronous creation has not called back
            // yet.
            if (opDialog != null)
            {
                UISystem.Instance.DestroyGuideDialog(m_objDialog);
                m_objDialog = null;
            }

            if (n32LastPoint != -1)
            {
                WWWForm form = new WWWForm();
                form.AddField("LostPoint", n32LastPoint.ToString());
                // The reply handler only logs; a failed report is not retried.
                HttpClient.Instance.Request("user.php?do=EditLostPoint", form, OnAckLostPoint);
            }

            if (n32UmengLastPoint != -1)
            {
                // Example: guide "1" sets n32UmengLastPoint 5 on its map step, so stopping that
                // step sends "click_mission".
                var UmengGuideEvents = Singleton<GuideSystem>.Instance.umengGuideEvents;
                string ev;
                if (UmengGuideEvents.TryGetValue(n32UmengLastPoint, out ev))
                    Umeng.Analytics.Event(ev);
                else
                    DebugLog.LogError("umeng point not exist - " + n32UmengLastPoint);
            }
        }

        /// <summary>
        /// Logs the point whether or not the request succeeded.
        /// </summary>
        private void OnAckLostPoint(Response res)
        {
            DebugLog.Log("Receive Lost Point " + n32LastPoint.ToString());
        }

        /// <summary>
        /// Writes only the local user data; the callers send any server update separately.
        /// </summary>
        public void ChangeFreshStep(int step)
        {
            UserData.Instance.Info.SetFreshStep(m_pobjParent.m_strGuideID, step);
        }
    }

    /// <summary>
    /// Compares guides by m_n32Priority, lower values first. GuideSystem.OnEvent gives it to the
    /// SortList that collects newly eligible guides.
    /// </summary>
    private class GuideComparer : IComparer<Guide>
    {
        public GuideComparer()
        {
        }

        public int Compare(Guide a, Guide b)
        {
            // Negative when a has the lower priority value, e.g. 1 - 7 when comparing guide "1"
            // with guide "3".
            return a.m_n32Priority - b.m_n32Priority;
        }
    }

    /// <summary>
    /// One tutorial: an ordered step list plus the rules for when it may start and how far its
    /// progress is recorded. While inactive, OnEvent only reports eligibility. Activate then starts
    /// it at the first step, and OnEvent forwards later events to the current step until StepOver
    /// runs past the end.
    /// </summary>
    public class Guide
    {
        /// <summary>
        /// Key into m_objGuidesData and prefix of every FreshStep value sent, e.g. "4_13".
        /// </summary>
        public string m_strGuideID;
        /// <summary>
        /// Guide that must already be gone from m_objGuidesData before this one may start; null or
        /// empty means no prerequisite.
        /// </summary>
        public string m_strPrevious;
        /// <summary>
        /// Serves both as the minimum user level for starting and as the ordering key used by
        /// GuideComparer.
        /// </summary>
        public int m_n32Priority;
        /// <summary>
        /// Layer that Activate brings up when the guide starts; null or empty skips navigation.
        /// </summary>
        public string m_strStartUIPath;
        /// <summary>
        /// n32Step of the step whose finish sends m_StepMax to the server before the guide's last
        /// step.
        /// </summary>
        public int m_LogicFinish;
        /// <summary>
        /// Progress value written to the server and to local user data once the guide is treated as
        /// done.
        /// </summary>
        public int m_StepMax;
        /// <summary>
        /// 0-based index into m_listSteps, unlike the 1-based n32Step. Activate sets it to -1 so
        /// that StepOver's first increment lands on 0.
        /// </summary>
        public int m_n32CurrStep;

        /// <summary>
        /// Set by Activate and cleared only by OnStepError, so a finished guide stays active;
        /// GuideSystem drops it from the queue or from m_objGuidesData instead.
        /// </summary>
        private bool m_bActive;
        /// <summary>
        /// True from queueing until Activate, so GuideSystem.OnEvent never queues the same guide
        /// twice.
        /// </summary>
        private bool m_bPrepared;

        /// <summary>
        /// Conditions that make an inactive guide eligible; AddCondition keeps duplicates out.
        /// </summary>
        private List<GuideCondition> m_listStartConditions = new List<GuideCondition>();
        public List<Step> m_listSteps;

        /// <summary>
        /// Shared by all steps of the guide: award steps and the bEditPoint reply add entries, and
        /// bControlUIWrapper steps take them off in order.
        /// </summary>
        public Queue<String> m_queUIControllList = new Queue<string>();

        public bool Active
        {
            get { return m_bActive; }
        }

        public bool Prepared
        {
            get { return m_bPrepared; }
            set { m_bPrepared = value; }
        }

        /// <summary>
        /// Creates the list on first use, so m_listSteps stays null for a guide that never gets a
        /// step.
        /// </summary>
        public void AddStep(Step step)
        {
            if (m_listSteps == null)
            {
                m_listSteps = new List<Step>();
            }

            m_listSteps.Add(step);
        }

        /// <summary>
        /// Resets the guide to its unstarted state, clears the queued control entries, then sends
        /// the UI back to the root layer. It does not remove the guide from GuideSystem's queue.
        /// </summary>
        public void OnStepError()
        {
            m_bActive = false;
            m_bPrepared = false;
            m_n32CurrStep = 0;
            // Clearing drops leftover award entries, so a restarted guide refills the queue from
            // its own award steps.
            m_queUIControllList.Clear();

            GuideSystem.Instance.OnGuideError();
        }

        public void AddCondition(GuideCondition condition)
        {
            if (!m_listStartConditions.Contains(condition))
            {
                m_listStartConditions.Add(condition);
            }
        }

        /// <summary>
        /// Starts the guide. The first StepOver enters step 0 with the triggering condition, and a
        /// None result (the first step waiting for a different start condition) is reported as
        /// Active. The start layer is then reached in one of four ways: stay if it is already
        /// showing, go back to it if it is in the stack, stop at the root if the root is that
        /// layer, or return to the root and create it.
        /// </summary>
        public Result Activate(GuideCondition condition, IUIWrapper wrapper)
        {
            m_bActive = true;
            // Prepared is cleared because the guide is now running; from here on m_bActive keeps
            // it out of GuideSystem's scans.
            m_bPrepared = false;
            m_n32CurrStep = -1;

            Result r = StepOver(condition, wrapper);

            // Example: guide "3" can be triggered by UserLevelUP, but its first step waits for
            // EnterMainUI. StepOver returns None, and the guide still counts as active while
            // navigation brings up the main interface.
            if (r == Result.None)
            {
                r = Result.Active;
            }

            if (!string.IsNullOrEmpty(m_strStartUIPath))
            {
                if (UISystem.Instance.InLayer(m_strStartUIPath))
                {
                    return r;
                }

                if (UISystem.Instance.Backward(m_strStartUIPath) != null)
                {
                    return r;
                }

                // Returning to the root before creating the layer makes the new layer sit directly
                // above the root.
                UISystem.Instance.BacktoRoot();

                if (UISystem.Instance.IsRootLayer(m_strStartUIPath))
                {
                    return r;
                }

                UISystem.Instance.CreateLayer(m_strStartUIPath);
            }
            else if(m_strGuideID == "7")
            {
                UISystem.Instance.Top.SendMessage("LoadMap", "2");
            }

            return r;
        }

        /// <summary>
        /// For an inactive guide this only checks eligibility: a registered start condition, a
        /// completed prerequisite and a high enough level. It returns Active without starting
        /// anything. For an active guide it forwards the event to the current step and advances on
        /// Finish. Active is mapped to None, so GuideSystem only ever sees None or Finish from a
        /// running guide.
        /// </summary>
        public Result OnEvent(GuideCondition condition, IUIWrapper wrapper)
        {
            // When an event arrives while the guide is at its last step, the matching UserSettings
            // flag is set before the step handles it. The optional guides "11", "12" and "13" end
            // on these conditions, and InitGuideData does not rebuild them once their flag is set.
            if (m_n32CurrStep == m_listSteps.Count - 1)
            {
                if (condition == GuideCondition.EnterGesture && !UserSettings.HaveDoTicketBugGuide)
                {
                    UserSettings.HaveDoTicketBugGuide = true;
                }
                else if (condition == GuideCondition.EnterPurchaseUI && !UserSettings.HaveDoPurchaseGuide)
                {
                    UserSettings.HaveDoPurchaseGuide = true;
                }
                else if (condition == GuideCondition.ClickRechageBtn && !UserSettings.HaveDoRechargeGuide)
                {
                    UserSettings.HaveDoRechargeGuide = true;
                }
            }

            if (!m_bActive)
            {
                if (!m_listStartConditions.Contains(condition))
                {
                    return Result.None;
                }

                // IsGuideComplete is true once the prerequisite has been removed, and also when it
                // was never registered because its stored progress was already high enough.
                if (!string.IsNullOrEmpty(m_strPrevious) && !(GuideSystem.Instance.IsGuideComplete(m_strPrevious)))
                {
                    return Result.None;
                }

                // Example: guide "5" has m_n32Priority 21, so it stays ineligible while the user
                // level is below 21. Without user info the level gate is skipped.
                if (UserData.Instance.Info != null && UserData.Instance.Info.Level < m_n32Priority)
                {
                    return Result.None;
                }

                return Result.Active;
            }

            // Activate has already run StepOver, so m_n32CurrStep points at a step that returned
            // None or Active.
            Result r = m_listSteps[m_n32CurrStep].OnEvent(condition, wrapper);

            if (r == Result.Finish)
            {
                // The condition that finished this step is offered to the next step, so a step
                // whose startCondition equals that condition starts within the same event.
                r = StepOver(condition, wrapper);
            }

            // Hides a running step from GuideSystem, which treats anything but Finish from the
            // front guide as still in progress.
            if (r == Result.Active)
            {
                r = Result.None;
            }

            return r;
        }

        /// <summary>
        /// Moves past every step that finishes immediately on Enter and stops at the first step
        /// that is waiting (None) or running (Active). Running off the end calls OnFinish and
        /// returns Finish.
        /// </summary>
        private Result StepOver(GuideCondition condition, IUIWrapper wrapper)
        {
            Result r = Result.None;

            while (true)
            {
                m_n32CurrStep++;

                // Past the last step: OnFinish records progress, and Finish goes up to
                // GuideSystem, which removes the guide.
                if (m_n32CurrStep >= m_listSteps.Count)
                {
                    OnFinish();
                    return Result.Finish;
                }

                // Example in guide "11": a FlyCard step finishes on FlyCard003Finish, and the next
                // step's startCondition is FlyCard003Finish, so Enter starts it within the same
                // event.
                r = m_listSteps[m_n32CurrStep].Enter(condition, wrapper);

                if (r != Result.Finish)
                {
                    break;
                }
            }

            return r;
        }

        /// <summary>
        /// Sends the final EditFresh when the stored value is still below m_StepMax, and retries
        /// every 3 seconds through NextTick until it succeeds. Guide "2" also reports a
        /// tutorial-finish tracking action. Nothing is sent while S_IsCompletionFlash is false, the
        /// state in which InitGuideData registers only guide "0".
        /// </summary>
        private void OnFinish()
        {
            if (m_strGuideID == "2")
            {
                MATPlugins.MATtrackAction(MATPlugins.EventID.Tutorialfinish, 0, null);
            }

        	// Taken before the request so the reply can update local progress through the last
        	// step's ChangeFreshStep.
        	Step lastStep = m_listSteps[m_listSteps.Count - 1];

            if (!MainInterface.S_IsCompletionFlash())
            {
                return;
            }

            // Skips the request when an earlier m_LogicFinish write already stored m_StepMax, as
            // for guide "4" after "4_13".
            if (UserData.Instance.Info.GetFreshStep(m_strGuideID) < m_StepMax)
            {
                WWWForm form = new WWWForm();
                form.AddField("FreshStep", m_strGuideID + "_" + m_StepMax.ToString());
                HttpClient.Instance.Request("user.php?do=EditFresh", form, delegate(Response res)
                {
                    if (!res.Success)
                    {
                        DebugLog.Log("EditFresh failed when guide finish! Retry in 3 seconds");
                        // The retry runs OnFinish again, which checks the stored value again, so
                        // once another write has stored m_StepMax no further request is made.
                        GameClient.Instance.NextTick(OnFinish, 3);
                    }
                    else
                    {
                        lastStep.ChangeFreshStep(m_StepMax);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Maps the n32UmengLastPoint values set in the build methods (5 to 17) to the analytics event
    /// names that Step.Stop sends.
    /// </summary>
    Dictionary<int, string> umengGuideEvents = new Dictionary<int, string>
    {
        {5,  "click_mission"},
        {6,  "click_point1_1"},
        {7,  "click_battle_1"},
        {8,  "slide_card"},
        {9,  "click_start_battle_1"},
        {10, "click_auto_battle"},
        {11, "click_card_group"},
        {12, "click_configuration_card"},
        {13, "click_save"},
        {14, "click_point1_2"},
        {15, "click_battle_2"},
        {16, "click_store_firsttime"},
        {17, "click_luckycard_firsttime"}
    };

    /// <summary>
    /// Set only at the end of the full InitGuideData path and cleared by Clear; while set,
    /// InitGuideData returns early.
    /// </summary>
    private bool m_bInit;
    /// <summary>
    /// Set when InitGuideData registers only guide "0"; it lets OnEvent accept events while m_bInit
    /// is still false.
    /// </summary>
    private bool m_FlashbackInit;
    /// <summary>
    /// NPC display names looked up in InitGuideData before the build methods run, which copy them
    /// into steps as speaker names.
    /// </summary>
    private string m_strNpc_MuYeWan;
    private string m_strNpc_ZiLaiYe;
    private string m_strNpc_MingRen;
    private string m_strNpc_KaKaXi;

    /// <summary>
    /// Registered guides that have not completed, keyed by id. Removing an entry is what marks a
    /// guide complete.
    /// </summary>
    public static Dictionary<string, Guide> m_objGuidesData = new Dictionary<string, Guide>();
    /// <summary>
    /// Guides selected to run, in order. Only the front guide receives forwarded events, and it is
    /// activated before any guide behind it.
    /// </summary>
    public static Queue<Guide> m_queActiveGuides = new Queue<Guide>();

    /// <summary>
    /// Any id absent from m_objGuidesData counts as complete, including ids that were never
    /// registered.
    /// </summary>
    public bool IsGuideComplete(string guideID)
    {
        return !(m_objGuidesData.ContainsKey(guideID));
    }

    /// <summary>
    /// Removing the entry makes IsGuideComplete report the guide as complete and lets guides that
    /// name it as m_strPrevious start.
    /// </summary>
    public void RemoveGuide(string id)
    {
        m_objGuidesData.Remove(id);
    }

    public bool InAnyGuide
    {
        get { return m_queActiveGuides.Count > 0; }
    }

    /// <summary>
    /// Checks only the front of the active queue; a guide waiting behind it is not reported.
    /// </summary>
    public bool InGuide(string guideID)
    {
        bool result = false;

        if (m_queActiveGuides.Count > 0)
        {
            Guide g = m_queActiveGuides.Peek();
            result = (g.m_strGuideID == guideID);
        }

        return result;
    }

    /// <summary>
    /// Returns the front guide's 0-based step index, not its n32Step; -1 when no guide is queued.
    /// </summary>
    public int CurrentGuideStep()
    {
        int step = -1;

        if (m_queActiveGuides.Count > 0)
        {
            Guide g = m_queActiveGuides.Peek();
            step = g.m_n32CurrStep;
        }

        return step;
    }

    /// <summary>
    /// Called from Guide.OnStepError after the guide has reset itself.
    /// </summary>
    public void OnGuideError()
    {
        UISystem.Instance.BacktoRoot();
    }

    /// <summary>
    /// Guide "0": seven dialog steps, each waiting for its own BattleDialogue event, so the guide
    /// advances one line per event. A Tap finishes a step and StepOver offers Tap to the next step.
    /// Enter returns None, and the next step starts only on the following BattleDialogue.
    /// </summary>
    private void BuildGuide_0Data()
    {
        int step = 1;

        Step s = new Step(m_objGuidesData["0"]);
        s.n32Step = step++;
        s.strId = "first_battle1";
        s.rightPerson = "226_0";
        s.rightName = LanguageSystem.Instance.IDTable.GetUIString("xianrendaitu");
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.BattleDialogue;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["0"].AddStep(s);

        s = new Step(m_objGuidesData["0"]);
        s.n32Step = step++;
        s.strId = "first_battle2";
        s.leftPerson = "103_9";
        s.leftName = LanguageSystem.Instance.IDTable.GetUIString("xuanwomingren");
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.BattleDialogue;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["0"].AddStep(s);

        s = new Step(m_objGuidesData["0"]);
        s.n32Step = step++;
        s.strId = "first_battle3";
        s.rightPerson = "226_0";
        s.rightName = LanguageSystem.Instance.IDTable.GetUIString("xianrendaitu");
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.BattleDialogue;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["0"].AddStep(s);

        s = new Step(m_objGuidesData["0"]);
        s.n32Step = step++;
        s.strId = "first_battle4";
        s.leftPerson = "228_0";
        s.leftName = LanguageSystem.Instance.IDTable.GetUIString("xianrenban");
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.BattleDialogue;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["0"].AddStep(s);

        s = new Step(m_objGuidesData["0"]);
        s.n32Step = step++;
        s.strId = "first_battle5";
        s.leftPerson = "228_0";
        s.leftName = LanguageSystem.Instance.IDTable.GetUIString("xianrenban");
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.BattleDialogue;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["0"].AddStep(s);

        s = new Step(m_objGuidesData["0"]);
        s.n32Step = step++;
        s.strId = "first_battle6";
        s.rightPerson = "103_9";
        s.rightName = LanguageSystem.Instance.IDTable.GetUIString("xuanwomingren");
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.BattleDialogue;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["0"].AddStep(s);

        s = new Step(m_objGuidesData["0"]);
        s.n32Step = step++;
        s.strId = "first_battle7";
        s.leftPerson = "133_0";
        s.leftName = LanguageSystem.Instance.IDTable.GetUIString("gangshou");
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.BattleDialogue;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["0"].AddStep(s);
    }

    /// <summary>
    /// Guide "1": a run of Tap dialogs, then steps that finish on screen and battle events. The
    /// first step waits for EnterMainUI. Each later step starts as soon as the previous one
    /// finishes, except two battle card steps that wait for AttackerCardWaitReady and
    /// CardManualEnterBattleArea.
    /// </summary>
    private void BuildGuide_1Data()
    {
        int step = 1;

        Step s = new Step(m_objGuidesData["1"]);
        s.n32Step = step++;
        s.strId = "fightguide01";
        s.leftPerson = "101_1";
        s.leftName = LanguageSystem.Instance.IDTable.GetUIString("mingren");
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.EnterMainUI;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["1"].AddStep(s);

        s = new Step(m_objGuidesData["1"]);
        s.n32Step = step++;
        s.strId = "fightguide02";
        s.rightPerson = "111_0";
        s.rightName = LanguageSystem.Instance.IDTable.GetUIString("huoying");
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["1"].AddStep(s);

        s = new Step(m_objGuidesData["1"]);
        s.n32Step = step++;
        s.strId = "fightguide03";
        s.leftPerson = "101_9";
        s.leftName = "？？";
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["1"].AddStep(s);

        s = new Step(m_objGuidesData["1"]);
        s.n32Step = step++;
        s.strId = "fightguide04";
        s.rightPerson = "111_9";
        s.rightName = LanguageSystem.Instance.IDTable.GetUIString("huoying");
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["1"].AddStep(s);

        s = new Step(m_objGuidesData["1"]);
        s.n32Step = step++;
        s.strId = "fightguide05";
        // leftPerson is picked from two values by whether Sex is 1, and leftName uses the player's
        // nickname; later build methods repeat this pattern.
        s.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_0" : "m_0_0";
        s.leftName = UserData.Instance.Info.NickName;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["1"].AddStep(s);

        s = new Step(m_objGuidesData["1"]);
        s.n32Step = step++;
        s.strId = "fightguide06";
        s.rightPerson = "111_2";
        s.rightName = LanguageSystem.Instance.IDTable.GetUIString("huoying");
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["1"].AddStep(s);

        s = new Step(m_objGuidesData["1"]);
        s.n32Step = step++;
        // A dialog step with no speaker fields that finishes on EnterMapUI rather than Tap, and
        // reports lost point 4 and analytics key 5 when it stops.
        s.opDialog = "Guide/Map_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterMapUI;
        s.n32LastPoint = 4;
        s.n32UmengLastPoint = 5;
        m_objGuidesData["1"].AddStep(s);

        s = new Step(m_objGuidesData["1"]);
        s.n32Step = step++;
        s.strId = "fightguide07";
        s.rightPerson = "104_9";
        s.rightName = LanguageSystem.Instance.IDTable.GetUIString("xiaoyin");
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["1"].AddStep(s);

        s = new Step(m_objGuidesData["1"]);
        s.n32Step = step++;
        s.strId = "fightguide08";
        s.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_4" : "m_0_4";
        s.leftName = UserData.Instance.Info.NickName;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["1"].AddStep(s);

        s = new Step(m_objGuidesData["1"]);
        s.n32Step = step++;
        s.strId = "fightguide09";
        s.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_2" : "m_0_2";
        s.leftName = UserData.Instance.Info.NickName;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["1"].AddStep(s);

        s = new Step(m_objGuidesData["1"]);
        s.n32Step = step++;
        s.strId = "fightguide10";
        s.rightPerson = "101_2";
        s.rightName = LanguageSystem.Instance.IDTable.GetUIString("mingren");
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["1"].AddStep(s);

        s = new Step(m_objGuidesData["1"]);
        s.n32Step = step++;
        s.strId = "fightguide11";
        s.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_2" : "m_0_2";
        s.leftName = UserData.Instance.Info.NickName;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["1"].AddStep(s);

        s = new Step(m_objGuidesData["1"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Dialog_ClickStage1_1";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterStageUI;
        s.controlParam = "stopMoving";
        s.n32LastPoint = 5;
        s.n32UmengLastPoint = 6;
        m_objGuidesData["1"].AddStep(s);

        s = new Step(m_objGuidesData["1"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Battle_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterBattleUI;
        s.n32LastPoint = 6;
        s.n32UmengLastPoint = 7;
        m_objGuidesData["1"].AddStep(s);

        s = new Step(m_objGuidesData["1"]);
        s.n32Step = step++;
        s.strId = "fightGuide3";
        s.opDialog = "Guide/Battle_Card1_Dialog";
        // The guide pauses here after the battle dialog until the battle raises
        // AttackerCardWaitReady.
        s.startCondition = GuideCondition.AttackerCardWaitReady;
        s.finishCondition = GuideCondition.ClickWaitingCard;
        s.n32UmengLastPoint = 8;
        m_objGuidesData["1"].AddStep(s);

        s = new Step(m_objGuidesData["1"]);
        s.n32Step = step++;
        s.strId = "fightGuide4";
        s.opDialog = "Guide/Battle_Card2_Dialog";
        s.startCondition = GuideCondition.CardManualEnterBattleArea;
        s.finishCondition = GuideCondition.ClickButtonManualBattle;
        s.n32UmengLastPoint = 9;
        m_objGuidesData["1"].AddStep(s);

        s = new Step(m_objGuidesData["1"]);
        s.n32Step = step++;
        // Finishes on AttackerCardWaitReady, the condition that started the step two places before
        // it.
        s.opDialog = "Guide/Box";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.AttackerCardWaitReady;
        m_objGuidesData["1"].AddStep(s);

        s = new Step(m_objGuidesData["1"]);
        s.n32Step = step++;
        s.strId = "fightGuide7";
        s.opDialog = "Guide/Battle_Card4_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.ClickButtonAutoBattle;
        s.n32LastPoint = 7;
        s.n32UmengLastPoint = 10;
        m_objGuidesData["1"].AddStep(s);
    }

    /// <summary>
    /// Guide "2": starts on entering the map, then shows dialogs, records an edit point with server
    /// rewards and shows local card awards. It then walks through the card group screens and back
    /// to the stage.
    /// </summary>
    private void BuildGuide_2Data()
    {
        int step = 1;

        Step s = new Step(m_objGuidesData["2"]);
        s.n32Step = step++;
        s.strId = "cardgroupguide01";
        s.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_3" : "m_0_3";
        s.leftName = UserData.Instance.Info.NickName;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.EnterMapUI;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["2"].AddStep(s);

        s = new Step(m_objGuidesData["2"]);
        s.n32Step = step++;
        s.strId = "cardgroupguide02";
        s.rightPerson = "201_0";
        s.rightName = LanguageSystem.Instance.IDTable.GetUIString("wumingrenzhe");
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["2"].AddStep(s);

        s = new Step(m_objGuidesData["2"]);
        s.n32Step = step++;
        s.strId = "cardgroupguide03";
        s.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_0" : "m_0_0";
        s.leftName = UserData.Instance.Info.NickName;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["2"].AddStep(s);

        s = new Step(m_objGuidesData["2"]);
        s.n32Step = step++;
        s.strId = "cardgroupguide04";
        s.rightPerson = "201_0";
        s.rightName = LanguageSystem.Instance.IDTable.GetUIString("wumingrenzhe");
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["2"].AddStep(s);

        s = new Step(m_objGuidesData["2"]);
        s.n32Step = step++;
        s.strId = "cardgroupguide05";
        s.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_2" : "m_0_2";
        s.leftName = UserData.Instance.Info.NickName;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["2"].AddStep(s);

        s = new Step(m_objGuidesData["2"]);
        s.n32Step = step++;
        s.strId = "cardgroupguide06";
        s.rightPerson = "201_0";
        s.rightName = LanguageSystem.Instance.IDTable.GetUIString("wumingrenzhe");
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["2"].AddStep(s);

        s = new Step(m_objGuidesData["2"]);
        s.n32Step = step++;
        s.strId = "cardgroupguide07";
        s.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_0" : "m_0_0";
        s.leftName = UserData.Instance.Info.NickName;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["2"].AddStep(s);

        s = new Step(m_objGuidesData["2"]);
        s.n32Step = step++;
        s.strId = "cardgroupguide08";
        s.rightPerson = "112_0";
        s.rightName = LanguageSystem.Instance.IDTable.GetUIString("muyewang");
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["2"].AddStep(s);

        s = new Step(m_objGuidesData["2"]);
        s.n32Step = step++;
        s.strId = "cardgroupguide09";
        s.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_1" : "m_0_1";
        s.leftName = UserData.Instance.Info.NickName;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        // With bEditPoint, this step's first Tap sends "2_10" and waits for the reply before
        // finishing.
        s.bEditPoint = true;
        m_objGuidesData["2"].AddStep(s);

        s = new Step(m_objGuidesData["2"]);
        s.n32Step = step++;
        s.opDialog = null;
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        // No dialog: Start shows the card award popup and queues "Card_3" if the control queue is
        // empty; closing the popup raises Tap.
        s.localAwards = JsonMapper.ToObject("{\"Cards\":3}");
        m_objGuidesData["2"].AddStep(s);

        s = new Step(m_objGuidesData["2"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Dialog_ClickButtonCardGroup";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterCardRuneGroup;
        s.n32LastPoint = 8;
        s.n32UmengLastPoint = 11;
        m_objGuidesData["2"].AddStep(s);

        s = new Step(m_objGuidesData["2"]);
        s.n32Step = step++;
        s.opDialog = "Guide/CardSetting_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterSetCard;
        // The pause applies only when the starting event carried a wrapper, and Stop resumes it.
        s.bPauseUIonStart = true;
        s.bResumeUIonFInish = false;
        s.n32LastPoint = 9;
        s.n32UmengLastPoint = 12;
        m_objGuidesData["2"].AddStep(s);

        s = new Step(m_objGuidesData["2"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Cards_Runes_Cancel_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.ClickCard;
        // This step sends a fixed control parameter. The next step takes its entry from the queue
        // filled by the award step instead.
        s.controlParam = "EquipCard_33";
        s.bPauseUIonStart = true;
        s.bResumeUIonFInish = false;
        m_objGuidesData["2"].AddStep(s);

        s = new Step(m_objGuidesData["2"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Cards_Runes_Cancel_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.ClickCard;
        s.bControlUIWrapper = true;
        s.bPauseUIonStart = true;
        s.bResumeUIonFInish = true;
        m_objGuidesData["2"].AddStep(s);

        s = new Step(m_objGuidesData["2"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Dialog_ClickButtonSave";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterCardRuneGroup;
        s.n32LastPoint = 10;
        s.n32UmengLastPoint = 13;
        m_objGuidesData["2"].AddStep(s);

        // n32Step 16 here equals m_LogicFinish, so finishing this back-button step sends "2_17"
        // before the last two steps run.
        s = new Step(m_objGuidesData["2"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Button_Back";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.ClickButtonBack;
        m_objGuidesData["2"].AddStep(s);

        s = new Step(m_objGuidesData["2"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Dialog_ClickStage1_2";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterStageUI;
        s.n32LastPoint = 11;
        s.n32UmengLastPoint = 14;
        m_objGuidesData["2"].AddStep(s);

        s = new Step(m_objGuidesData["2"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Battle_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterBattleUI;
        s.controlParam = "ResumeMoving";
        s.n32LastPoint = 12;
        s.n32UmengLastPoint = 15;
        m_objGuidesData["2"].AddStep(s);
    }

    /// <summary>
    /// Guide "12": two steps that finish on EnergyEmpty and EnterPurchaseUI. The final event also
    /// sets HaveDoPurchaseGuide in Guide.OnEvent.
    /// </summary>
    private void BuildGuide_12Data()
    {
        int step = 1;

        Step s = new Step(m_objGuidesData["12"]);
        s.n32Step = step++;
        s.opDialog = "Guide/ShowStaminaEmpty_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnergyEmpty;
        m_objGuidesData["12"].AddStep(s);

        s = new Step(m_objGuidesData["12"]);
        s.n32Step = step++;
        s.opDialog = "Guide/ClickAddStimateBtn_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterPurchaseUI;
        m_objGuidesData["12"].AddStep(s);
	}

    /// <summary>
    /// Guide "13": a speaker dialog followed by recharge screen steps; the final ClickRechageBtn
    /// also sets HaveDoRechargeGuide.
    /// </summary>
    private void BuildGuide_13Data()
    {
        int step = 1;
        
        Step s = new Step(m_objGuidesData["13"]);
        s.n32Step = step++;
        s.strId = "fchargeguide1";
        s.leftPerson = "112_0";
        s.leftName = LanguageSystem.Instance.IDTable.GetUIString("muyewang");
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["13"].AddStep(s);
        
        s = new Step(m_objGuidesData["13"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Dialog_ClickFirstRechargeBtn";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterShowRechargeUI;
        m_objGuidesData["13"].AddStep(s);
        
        s = new Step(m_objGuidesData["13"]);
        s.n32Step = step++;
        s.opDialog = "Guide/ShowRecharge_benefit";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["13"].AddStep(s);
        
        s = new Step(m_objGuidesData["13"]);
        s.n32Step = step++;
        s.opDialog = "Guide/ClickDetailCard_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterCardDetailUI;
        m_objGuidesData["13"].AddStep(s);
        
        s = new Step(m_objGuidesData["13"]);
        s.n32Step = step++;
        s.opDialog = "Guide/ClickDetailCard_Dialog2";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterCardDetailUI;
        m_objGuidesData["13"].AddStep(s);
        
        s = new Step(m_objGuidesData["13"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Dialog_ClickRechargeBtn";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.ClickRechageBtn;
        m_objGuidesData["13"].AddStep(s);
	}

    /// <summary>
    /// Guide "11": starts on EnterMapUIForTicket and alternates speaker dialogs with FlyCard steps.
    /// Each FlyCard step finishes on its own FlyCard finish condition, and the step after it may
    /// use that condition as its startCondition so it starts within the same event.
    /// </summary>
    private void BuildGuide_11Data()
    {
        int step = 1;

        Step s = new Step(m_objGuidesData["11"]);
        s.n32Step = step++;
        s.strId = "cardGuide1";
        s.rightPerson = "112_0";
        s.rightName = LanguageSystem.Instance.IDTable.GetUIString("muyewang");
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.EnterMapUIForTicket;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["11"].AddStep(s);

        s = new Step(m_objGuidesData["11"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Dialog_ClickButtonShop";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterShop;
        s.n32UmengLastPoint = 16;
        m_objGuidesData["11"].AddStep(s);

        s = new Step(m_objGuidesData["11"]);
        s.n32Step = step++;
        s.strId = "cardGuide2";
        s.rightPerson = "112_0";
        s.rightName = LanguageSystem.Instance.IDTable.GetUIString("muyewang");
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.controlParam = "StopMoving";
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["11"].AddStep(s);

        s = new Step(m_objGuidesData["11"]);
        s.n32Step = step++;
        s.strId = "cardGuide3";
        s.rightPerson = "112_0";
        s.rightName = LanguageSystem.Instance.IDTable.GetUIString("muyewang");
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["11"].AddStep(s);

        s = new Step(m_objGuidesData["11"]);
        s.n32Step = step++;
        s.strId = "cardGuide4";
        s.rightPerson = "112_0";
        s.rightName = LanguageSystem.Instance.IDTable.GetUIString("muyewang");
        s.opDialog = "Guide/White_Dialog";
        s.dialogFlyCard = "003";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["11"].AddStep(s);

        s = new Step(m_objGuidesData["11"]);
        s.n32Step = step++;
        s.opDialog = "Guide/FlyCard";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.FlyCard003Finish;
        s.dialogFlyCard = "003";
        m_objGuidesData["11"].AddStep(s);

        s = new Step(m_objGuidesData["11"]);
        s.n32Step = step++;
        s.strId = "cardGuide5";
        s.rightPerson = "112_0";
        s.rightName = LanguageSystem.Instance.IDTable.GetUIString("muyewang");
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.FlyCard003Finish;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["11"].AddStep(s);

        s = new Step(m_objGuidesData["11"]);
        s.n32Step = step++;
        s.strId = "cardGuide6";
        s.rightPerson = "112_0";
        s.rightName = LanguageSystem.Instance.IDTable.GetUIString("muyewang");
        s.opDialog = "Guide/White_Dialog";
        s.dialogFlyCard = "001";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["11"].AddStep(s);

        s = new Step(m_objGuidesData["11"]);
        s.n32Step = step++;
        s.opDialog = "Guide/FlyCard";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.FlyCard001Finish;
        s.dialogFlyCard = "001";
        m_objGuidesData["11"].AddStep(s);

        s = new Step(m_objGuidesData["11"]);
        s.n32Step = step++;
        s.strId = "cardGuide7";
        s.rightPerson = "112_0";
        s.rightName = LanguageSystem.Instance.IDTable.GetUIString("muyewang");
        s.opDialog = "Guide/White_Dialog";
        s.dialogFlyCard = "002";
        // Starts on FlyCard001Finish, raised for the FlyCard step just before it. It finishes on
        // FlyCard002Finish, the same condition the following FlyCard step finishes on.
        s.startCondition = GuideCondition.FlyCard001Finish;
        s.finishCondition = GuideCondition.FlyCard002Finish;
        m_objGuidesData["11"].AddStep(s);

        s = new Step(m_objGuidesData["11"]);
        s.n32Step = step++;
        s.opDialog = "Guide/FlyCard";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.FlyCard002Finish;
        s.dialogFlyCard = "002";
        m_objGuidesData["11"].AddStep(s);

        s = new Step(m_objGuidesData["11"]);
        s.n32Step = step++;
        // n32Step 12 is this guide's m_LogicFinish, so its Tap sends "11_13".
        s.strId = "cardGuide8";
        s.rightPerson = "112_0";
        s.rightName = LanguageSystem.Instance.IDTable.GetUIString("muyewang");
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["11"].AddStep(s);

        s = new Step(m_objGuidesData["11"]);
        s.n32Step = step++;
        s.opDialog = null;
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        // Ticket award: shows the bonus "Ticket_1_0" and queues nothing.
        s.localAwards = JsonMapper.ToObject("{\"Tickets\":1}");
        m_objGuidesData["11"].AddStep(s);

        s = new Step(m_objGuidesData["11"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Dialog_ClickShopTicketBug";
        s.startCondition = GuideCondition.None;
        // An EnterGesture event at this last step also sets HaveDoTicketBugGuide.
        s.finishCondition = GuideCondition.EnterGesture;
        s.n32UmengLastPoint = 17;
        m_objGuidesData["11"].AddStep(s);
	}

    /// <summary>
    /// Guide "6": four speaker or piece dialogs, starting on GetPiece once guide "5" is complete.
    /// </summary>
    private void BuildGuide_6Data()
    {
        int step = 1;

        Step s = new Step(m_objGuidesData["6"]);
        s.n32Step = step++;
        s.strId = "chipguide01";
        s.rightPerson = "112_0";
        s.rightName = m_strNpc_MuYeWan;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.GetPiece;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["6"].AddStep(s);

        s = new Step(m_objGuidesData["6"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Piece1_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterExchangePieceUI;
        m_objGuidesData["6"].AddStep(s);

        s = new Step(m_objGuidesData["6"]);
        s.n32Step = step++;
        s.strId = "chipguide02";
        s.rightPerson = "112_0";
        s.rightName = m_strNpc_MuYeWan;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["6"].AddStep(s);

        // The extra increment numbers the last step 5 rather than 4, equal to m_LogicFinish 5, so
        // finishing it sends "6_5".
        step++;
        s = new Step(m_objGuidesData["6"]);
        s.n32Step = step++;
        s.strId = "chipguide03";
        s.rightPerson = "112_0";
        s.rightName = m_strNpc_MuYeWan;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["6"].AddStep(s);
    }

    /// <summary>
    /// Guide "3": speaker dialogs with an edit point, local card and coin awards, then the
    /// strengthen screens, where five queue-driven card clicks use the awarded cards.
    /// </summary>
    private void BuildGuide_3Data()
    {
        int step = 1;

        Step s = new Step(m_objGuidesData["3"]);
        s.n32Step = step++;
        s.strId = "strengthguide01";
        s.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_0" : "m_0_0";
        s.leftName = UserData.Instance.Info.NickName;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.EnterMainUI;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["3"].AddStep(s);

        s = new Step(m_objGuidesData["3"]);
        s.n32Step = step++;
        s.strId = "strengthguide02";
        s.rightPerson = "112_1";
        s.rightName = m_strNpc_MuYeWan;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["3"].AddStep(s);

        s = new Step(m_objGuidesData["3"]);
        s.n32Step = step++;
        s.strId = "strengthguide03";
        s.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_0" : "m_0_0";
        s.leftName = UserData.Instance.Info.NickName;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["3"].AddStep(s);

        s = new Step(m_objGuidesData["3"]);
        // The skipped number makes this step n32Step 5, so its edit point sends "3_6". The later
        // steps run from 6 to 19, and m_LogicFinish 18 falls on the Strength2 step.
        step++;
        s.n32Step = step++;
        s.strId = "strengthguide04";
        s.rightPerson = "112_1";
        s.rightName = m_strNpc_MuYeWan;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        s.bEditPoint = true;
        m_objGuidesData["3"].AddStep(s);

        s = new Step(m_objGuidesData["3"]);
        s.n32Step = step++;
        s.opDialog = null;
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        // Card_Merger "62_4" queues four entries and Cards "9" one, feeding the five
        // bControlUIWrapper steps below when the queue was empty.
        s.localAwards = JsonMapper.ToObject("{\"Cards\":\"9\",\"Card_Merger\":\"62_4\",\"Coins\":\"1000\"}");
        m_objGuidesData["3"].AddStep(s);

        s = new Step(m_objGuidesData["3"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Strength_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterStrengthRoom;
        m_objGuidesData["3"].AddStep(s);

        s = new Step(m_objGuidesData["3"]);
        s.n32Step = step++;
        s.opDialog = "Guide/StrengthCard_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterStrengthCard;
        m_objGuidesData["3"].AddStep(s);

        s = new Step(m_objGuidesData["3"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Strength_SelectTarget";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterSelectInterface;
        m_objGuidesData["3"].AddStep(s);

        s = new Step(m_objGuidesData["3"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Strength_SelectCard1_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.ClickCard;
        s.bControlUIWrapper = true;
        s.bPauseUIonStart = true;
        s.bResumeUIonFInish = true;
        m_objGuidesData["3"].AddStep(s);

        s = new Step(m_objGuidesData["3"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Button_Back";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterStrengthCard;
        m_objGuidesData["3"].AddStep(s);

        s = new Step(m_objGuidesData["3"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Strength_SelectMaterial_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterSelectInterface;
        m_objGuidesData["3"].AddStep(s);

        // Three steps in a row use the same dialog; each one takes the next queued card entry.
        s = new Step(m_objGuidesData["3"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Strength_SelectCard1_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.ClickCard;
        s.bControlUIWrapper = true;
        s.bPauseUIonStart = true;
        s.bResumeUIonFInish = false;
        m_objGuidesData["3"].AddStep(s);

        s = new Step(m_objGuidesData["3"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Strength_SelectCard1_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.ClickCard;
        s.bControlUIWrapper = true;
        s.bPauseUIonStart = true;
        s.bResumeUIonFInish = false;
        m_objGuidesData["3"].AddStep(s);

        s = new Step(m_objGuidesData["3"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Strength_SelectCard1_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.ClickCard;
        s.bControlUIWrapper = true;
        s.bPauseUIonStart = true;
        s.bResumeUIonFInish = false;
        m_objGuidesData["3"].AddStep(s);

        s = new Step(m_objGuidesData["3"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Strength_SelectCard1_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.ClickCard;
        s.bControlUIWrapper = true;
        s.bPauseUIonStart = true;
        s.bResumeUIonFInish = true;
        m_objGuidesData["3"].AddStep(s);

        s = new Step(m_objGuidesData["3"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Button_Back";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterStrengthCard;
        m_objGuidesData["3"].AddStep(s);

        s = new Step(m_objGuidesData["3"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Strength2_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterStrengthResult;
        m_objGuidesData["3"].AddStep(s);

        s = new Step(m_objGuidesData["3"]);
        s.n32Step = step++;
        s.strId = "strengthguide05";
        s.leftPerson = "112_1";
        s.leftName = m_strNpc_MuYeWan;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["3"].AddStep(s);
    }

    /// <summary>
    /// Guide "4": dialogs with an edit point, a rune award and the rune setting screens, then
    /// closing dialogs. The save step is n32Step 9, this guide's m_LogicFinish.
    /// </summary>
    private void BuildGuide_4Data()
    {
        int step = 1;

        Step s = new Step(m_objGuidesData["4"]);
        s.n32Step = step++;
        s.strId = "fuwenguide01";
        s.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_0" : "m_0_0";
        s.leftName = UserData.Instance.Info.NickName;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.EnterMainUI;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["4"].AddStep(s);

        s = new Step(m_objGuidesData["4"]);
        s.n32Step = step++;
        s.strId = "fuwenguide02";
        s.rightPerson = "112_1";
        s.rightName = m_strNpc_MuYeWan;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["4"].AddStep(s);

        s = new Step(m_objGuidesData["4"]);
        s.n32Step = step++;
        s.strId = "fuwenguide03";
        s.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_0" : "m_0_0";
        s.leftName = UserData.Instance.Info.NickName;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["4"].AddStep(s);

        s = new Step(m_objGuidesData["4"]);
        s.n32Step = step++;
        s.strId = "fuwenguide04";
        s.rightPerson = "112_1";
        s.rightName = m_strNpc_MuYeWan;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        s.bEditPoint = true;
        m_objGuidesData["4"].AddStep(s);

        s = new Step(m_objGuidesData["4"]);
        s.opDialog = null;
        s.n32Step = step++;
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        // Rune award: shows "Rune_11" and, when the control queue is empty, queues it for the
        // bControlUIWrapper rune step that follows.
        s.localAwards = JsonMapper.ToObject("{\"Runes\":11}");
        m_objGuidesData["4"].AddStep(s);

        s = new Step(m_objGuidesData["4"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Dialog_ClickButtonCardGroup_Rune";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterCardRuneGroup;
        m_objGuidesData["4"].AddStep(s);

        s = new Step(m_objGuidesData["4"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Dialog_ClickButtonSetRune";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterSetRune;
        s.bPauseUIonStart = true;
        s.bResumeUIonFInish = false;
        m_objGuidesData["4"].AddStep(s);

        s = new Step(m_objGuidesData["4"]); 
        s.n32Step = step++;
        s.opDialog = "Guide/Cards_Runes_Cancel_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.ClickRune;
        s.bControlUIWrapper = true;
        s.bPauseUIonStart = true;
        s.bResumeUIonFInish = true;
        m_objGuidesData["4"].AddStep(s);
        
        // n32Step 9 equals m_LogicFinish, so the EnterCardRuneGroup event here sends "4_13".
        s = new Step(m_objGuidesData["4"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Dialog_ClickButtonSave";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterCardRuneGroup;
        m_objGuidesData["4"].AddStep(s);

        s = new Step(m_objGuidesData["4"]);
        s.n32Step = step++;
        s.strId = "fuwenguide05";
        s.rightPerson = "112_1";
        s.rightName = m_strNpc_MuYeWan;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["4"].AddStep(s);

        s = new Step(m_objGuidesData["4"]);
        s.n32Step = step++;
        s.strId = "fuwenguide06";
        s.rightPerson = "112_1";
        s.rightName = m_strNpc_MuYeWan;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["4"].AddStep(s);

        s = new Step(m_objGuidesData["4"]);
        s.n32Step = step++;
        s.opDialog = "Guide/Rune_Detail_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.ClickRune;
        m_objGuidesData["4"].AddStep(s);

        s = new Step(m_objGuidesData["4"]);
        s.n32Step = step++;
        s.strId = "fuwenguide07";
        s.rightPerson = "112_1";
        s.rightName = m_strNpc_MuYeWan;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["4"].AddStep(s);
    }

    /// <summary>
    /// Guide "5": the muse tutorial, gated to level 21, with a coin award followed by
    /// paused-wrapper steps that each finish on a muse screen event or a Tap.
    /// </summary>
    private void BuildGuide_5Data()
    {
        int step = 1;

        Step s = new Step(m_objGuidesData["5"]);
        s.n32Step = step++;
        s.strId = "museguide01";
        s.rightPerson = "108_0";
        s.rightName = m_strNpc_ZiLaiYe;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.EnterMainUI;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["5"].AddStep(s);

        s = new Step(m_objGuidesData["5"]);
        s.n32Step = step++;
        s.strId = "museguide02";
        s.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_0" : "m_0_0";
        s.leftName = UserData.Instance.Info.NickName;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["5"].AddStep(s);

        s = new Step(m_objGuidesData["5"]);
        s.n32Step = step++;
        s.strId = "museguide03";
        s.rightPerson = "108_0";
        s.rightName = m_strNpc_ZiLaiYe;
        s.opDialog = "Guide/White_Dialog";
        // Step.OnEvent exempts guide "5" step 3 from the edit request, so this flag sends nothing
        // and the step finishes on its Tap.
        s.bEditPoint = true;
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["5"].AddStep(s);
        
        s = new Step(m_objGuidesData["5"]);
        s.n32Step = step++;
        s.opDialog = null;
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        // Shows "Coins_6000_0"; coins add nothing to the control queue.
        s.localAwards = JsonMapper.ToObject("{\"Coins\":6000}");
        m_objGuidesData["5"].AddStep(s);

        s = new Step(m_objGuidesData["5"]);
        s.n32Step = step++;
        s.opDialog = "Guide/ClickMuse_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterMuse;
        s.bPauseUIonStart = true;
        s.bResumeUIonFInish = false;
        m_objGuidesData["5"].AddStep(s);

        s = new Step(m_objGuidesData["5"]);
        s.n32Step = step++;
        s.strId = "museguide04";
        s.rightPerson = "108_0";
        s.rightName = m_strNpc_ZiLaiYe;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        s.bPauseUIonStart = true;
        s.bResumeUIonFInish = false;
        m_objGuidesData["5"].AddStep(s);

        s = new Step(m_objGuidesData["5"]);
        s.n32Step = step++;
        s.opDialog = "Guide/ClickMuse1_Dialog";
        s.bPauseUIonStart = true;
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.GetMuseResult;
        m_objGuidesData["5"].AddStep(s);

        s = new Step(m_objGuidesData["5"]);
        s.n32Step = step++;
        s.strId = "museguide05";
        s.rightPerson = "108_0";
        s.rightName = m_strNpc_ZiLaiYe;
        s.opDialog = "Guide/White_Dialog";
        s.bPauseUIonStart = true;
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["5"].AddStep(s);

        s = new Step(m_objGuidesData["5"]);
        s.n32Step = step++;
        s.strId = "museguide06";
        s.rightPerson = "108_0";
        s.rightName = m_strNpc_ZiLaiYe;
        s.opDialog = "Guide/White_Dialog";
        s.bPauseUIonStart = true;
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["5"].AddStep(s);
        
        s = new Step(m_objGuidesData["5"]);
        s.n32Step = step++;
        s.strId = "museguide07";
        s.rightPerson = "108_0";
        s.rightName = m_strNpc_ZiLaiYe;
        s.opDialog = "Guide/White_Dialog";
        s.bPauseUIonStart = true;
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["5"].AddStep(s);

        s = new Step(m_objGuidesData["5"]);
        s.n32Step = step++;
        s.strId = "museguide08";
        s.rightPerson = "108_0";
        s.rightName = m_strNpc_ZiLaiYe;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.bPauseUIonStart = true;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["5"].AddStep(s);

        s = new Step(m_objGuidesData["5"]);
        s.n32Step = step++;
        s.opDialog = "Guide/ClickMuse1_Dialog";
        s.startCondition = GuideCondition.None;
        s.bPauseUIonStart = true;
        s.finishCondition = GuideCondition.GetMuseResult;
        m_objGuidesData["5"].AddStep(s);

        s = new Step(m_objGuidesData["5"]);
        s.n32Step = step++;
        s.strId = "museguide09";
        s.rightPerson = "108_0";
        s.rightName = m_strNpc_ZiLaiYe;
        s.opDialog = "Guide/White_Dialog";
        s.bPauseUIonStart = true;
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["5"].AddStep(s);

        s = new Step(m_objGuidesData["5"]);
        s.n32Step = step++;
        s.opDialog = "Guide/ClickMuseHandler_Dialog";
        s.bPauseUIonStart = true;
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.ClickButtonMuseHandle;
        m_objGuidesData["5"].AddStep(s);

        // No opDialog: Start re-enables control, and the step waits for game code to send
        // ClickMuseHandleResult.
        s = new Step(m_objGuidesData["5"]);
        s.n32Step = step++;
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.ClickMuseHandleResult;
        s.bPauseUIonStart = true;
        m_objGuidesData["5"].AddStep(s);


        s = new Step(m_objGuidesData["5"]);
        s.n32Step = step++;
        s.strId = "museguide10";
        s.rightPerson = "108_0";
        s.rightName = m_strNpc_ZiLaiYe;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["5"].AddStep(s);
    }

    /// <summary>
    /// Guide "7": starts when the maze stage unlocks. Activate sends LoadMap to the top layer
    /// because this guide has no start layer.
    /// </summary>
    private void BuildGuide_7Data()
    {
        int step = 1;

        Step s = new Step(m_objGuidesData["7"]);
        s.n32Step = step++;
        s.strId = "mazeGuide4";
        s.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_1" : "m_0_1";
        s.leftName = UserData.Instance.Info.NickName;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.MazeStageUnlock;
        s.finishCondition = GuideCondition.Tap;
        s.bPauseUIonStart = true;
        s.bResumeUIonFInish = false;
        m_objGuidesData["7"].AddStep(s);

        s = new Step(m_objGuidesData["7"]);
        s.n32Step = step++;
        s.strId = "mazeGuide5";
        s.rightPerson = "102_0";
        s.rightName = m_strNpc_MingRen;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        s.bPauseUIonStart = true;
        s.bResumeUIonFInish = true;
        m_objGuidesData["7"].AddStep(s);

        s = new Step(m_objGuidesData["7"]);
        s.n32Step = step++;
        s.strId = "mazeGuide6";
        s.opDialog = "Guide/ClickMazeButton_Dialog";
        s.controlParam = "stopMoving";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterMaze;
        m_objGuidesData["7"].AddStep(s);

        s = new Step(m_objGuidesData["7"]);
        s.n32Step = step++;
        s.strId = "mazeGuide7";
        s.opDialog = "Guide/ClickMazeEntrance_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterMazeEntrance;
        m_objGuidesData["7"].AddStep(s);
        
        s = new Step(m_objGuidesData["7"]);
        s.n32Step = step++;
        s.strId = "mazeGuide8";
        s.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_1" : "m_0_1";
        s.leftName = UserData.Instance.Info.NickName;
        s.opDialog = "Guide/White_Dialog";
        s.controlParam = "ResumeMoving";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["7"].AddStep(s);

        // The skipped number makes the last step n32Step 7, equal to m_LogicFinish 7.
        step++;
        
        s = new Step(m_objGuidesData["7"]);
        s.n32Step = step++;
        s.strId = "mazeGuide9";
        s.rightPerson = "102_0";
        s.rightName = m_strNpc_MingRen;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["7"].AddStep(s);
    }

    /// <summary>
    /// Guide "8": three dialogs starting on MazeStairsExplore, eligible once guide "7" is complete.
    /// </summary>
    private void BuildGuide_8Data()
    {
        int step = 1;

        Step s = new Step(m_objGuidesData["8"]);
        s.n32Step = step++;
        s.strId = "mazeGuide1";
        s.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_0" : "m_0_0";
        s.leftName = UserData.Instance.Info.NickName;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.MazeStairsExplore;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["8"].AddStep(s);

        s = new Step(m_objGuidesData["8"]);
        s.n32Step = step++;
        s.strId = "mazeGuide2";
        s.rightPerson = "102_0";
        s.rightName = m_strNpc_MingRen;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["8"].AddStep(s);

        s = new Step(m_objGuidesData["8"]);
        s.n32Step = step++;
        s.strId = "mazeGuide3";
        s.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_1" : "m_0_1";
        s.leftName = UserData.Instance.Info.NickName;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["8"].AddStep(s);
    }

    /// <summary>
    /// Guide "9": arena dialogs and screen steps, eligible from level 11.
    /// </summary>
    private void BuildGuide_9Data()
    {
        int step = 1;

        Step s = new Step(m_objGuidesData["9"]);
        s.n32Step = step++;
        s.strId = "arenaGuide1";
        s.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_1" : "m_0_1";
        s.leftName = UserData.Instance.Info.NickName;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.EnterMainUI;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["9"].AddStep(s);

        s = new Step(m_objGuidesData["9"]);
        s.n32Step = step++;
        s.strId = "arenaGuide2";
        s.rightPerson = "106_0";
        s.rightName = m_strNpc_KaKaXi;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["9"].AddStep(s);

        s = new Step(m_objGuidesData["9"]);
        s.n32Step = step++;
        s.strId = "arenaGuide3";
        s.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_2" : "m_0_2";
        s.leftName = UserData.Instance.Info.NickName;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["9"].AddStep(s);

        s = new Step(m_objGuidesData["9"]);
        s.n32Step = step++;
        s.opDialog = "Guide/ClickArenaButton_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterArena;
        m_objGuidesData["9"].AddStep(s);

        s = new Step(m_objGuidesData["9"]);
        s.n32Step = step++;
        s.strId = "arenaGuide5";
        s.rightPerson = "106_0";
        s.rightName = m_strNpc_KaKaXi;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["9"].AddStep(s);

        s = new Step(m_objGuidesData["9"]);
        s.n32Step = step++;
        s.strId = "arenaGuide6";
        s.rightPerson = "106_0";
        s.rightName = m_strNpc_KaKaXi;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["9"].AddStep(s);

        s = new Step(m_objGuidesData["9"]);
        s.n32Step = step++;
        s.opDialog = "Guide/ClickRankButton_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.EnterRankBattleInterface;
        m_objGuidesData["9"].AddStep(s);

        s = new Step(m_objGuidesData["9"]);
        s.n32Step = step++;
        s.strId = "arenaGuide8";
        s.rightPerson = "106_0";
        s.rightName = m_strNpc_KaKaXi;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["9"].AddStep(s);

        s = new Step(m_objGuidesData["9"]);
        s.n32Step = step++;
        s.strId = "arenaGuide9";
        s.rightPerson = "106_0";
        s.rightName = m_strNpc_KaKaXi;
        s.opDialog = "Guide/White_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["9"].AddStep(s);
    }

    /// <summary>
    /// Guide "10": four cost dialogs starting on LackOfCost; only the first pauses the wrapper.
    /// </summary>
    private void BuildGuide_10Data()
    {
        int step = 1;

        Step s = new Step(m_objGuidesData["10"]);
        s.n32Step = step++;
        s.strId = "costguide01";
        s.opDialog = "Guide/Cost1_Dialog";
        s.startCondition = GuideCondition.LackOfCost;
        s.finishCondition = GuideCondition.Tap;
        s.bPauseUIonStart = true;
        m_objGuidesData["10"].AddStep(s);

        s = new Step(m_objGuidesData["10"]);
        s.n32Step = step++;
        s.strId = "costguide02";
        s.opDialog = "Guide/Cost2_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["10"].AddStep(s);

        s = new Step(m_objGuidesData["10"]);
        s.n32Step = step++;
        s.strId = "costguide03";
        s.opDialog = "Guide/Cost2_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        m_objGuidesData["10"].AddStep(s);

        s = new Step(m_objGuidesData["10"]);
        s.n32Step = step++;
        s.strId = "costguide04";
        s.opDialog = "Guide/Cost3_Dialog";
        s.startCondition = GuideCondition.None;
        s.finishCondition = GuideCondition.Tap;
        s.bResumeUIonFInish = true;
        m_objGuidesData["10"].AddStep(s);
    }

    /// <summary>
    /// True only when no guide is queued or running.
    /// </summary>
    public bool IsShowActivityUI()
    {
        return m_queActiveGuides.Count == 0;
    }

    /// <summary>
    /// Registers the guides still needed and builds their steps. Once the full path has completed,
    /// later calls return early. When S_IsCompletionFlash is false, only guide "0" is registered
    /// and m_bInit stays false, so a later call clears it and builds the regular set. Otherwise
    /// each guide is added only if its stored fresh step is below its threshold.
    /// </summary>
    public void InitGuideData()
    {
        if (m_bInit)
        {
            return;
        }

        // Clear empties the static guide data and the active queue, so any running guide is
        // dropped before registration.
        Clear();

        {
            // Must come before the build methods, which copy these names into steps.
            m_strNpc_MuYeWan = LanguageSystem.Instance.IDTable.GetUIString("muyewang");
            m_strNpc_ZiLaiYe = LanguageSystem.Instance.IDTable.GetUIString("zilaiye");
            m_strNpc_MingRen = LanguageSystem.Instance.IDTable.GetUIString("mingren");
            m_strNpc_KaKaXi = LanguageSystem.Instance.IDTable.GetUIString("kakaxi");
        }

        // Until S_IsCompletionFlash returns true, only the battle dialogue guide "0" is
        // registered.
        if (!MainInterface.S_IsCompletionFlash())
        {
            Guide gd = new Guide();
            gd.m_strGuideID = "0";
            gd.m_strPrevious = null;
            gd.m_n32Priority = 1;
            gd.AddCondition(GuideCondition.BattleDialogue);
            gd.m_strStartUIPath = null;
            gd.m_LogicFinish = 8;
            gd.m_StepMax = 8;

            m_objGuidesData.Add(gd.m_strGuideID, gd);

            BuildGuide_0Data();

            m_FlashbackInit = true;
        }
        else
        {
            // Example: with a stored fresh step of 21 or more, guide "1" is not built at all, and
            // guide "2"'s prerequisite "1" then counts as complete.
            if (UserData.Instance.Info.GetFreshStep("1") < 21)
            {
                Guide gd = new Guide();
                gd.m_strGuideID = "1";
                gd.m_strPrevious = null;
                gd.m_n32Priority = 1;
                gd.AddCondition(GuideCondition.EnterMainUI);
                gd.m_strStartUIPath = "MainInterface/MainInterface";
                gd.m_LogicFinish = 22;
                gd.m_StepMax = 22;

                m_objGuidesData.Add(gd.m_strGuideID, gd);

                BuildGuide_1Data();
            }

            if (UserData.Instance.Info.GetFreshStep("2") < 16)
            {
                Guide gd = new Guide();
                gd.m_strGuideID = "2";
                gd.m_strPrevious = "1";
                gd.m_n32Priority = 1;
                gd.AddCondition(GuideCondition.EnterMainUI);
                gd.AddCondition(GuideCondition.EnterMapUI);
                // English clients use a separate map layer path.
                if (GameClient.Instance.m_strLanguage == "en")
                    gd.m_strStartUIPath = "MapStage/MapUI_en";
                else
                    gd.m_strStartUIPath = "MapStage/MapUI";
                gd.m_LogicFinish = 16;
                gd.m_StepMax = 17;

                m_objGuidesData.Add(gd.m_strGuideID, gd);

                BuildGuide_2Data();
            }

            if (UserData.Instance.Info.GetFreshStep("3") < 17)
            {
                Guide gd = new Guide();
                gd.m_strGuideID = "3";
                gd.m_strPrevious = null;
                // Priority 7 also means guide "3" needs user level 7 to start.
                gd.m_n32Priority = 7;
                gd.AddCondition(GuideCondition.UserLevelUP);
                gd.AddCondition(GuideCondition.EnterMainUI);
                gd.m_strStartUIPath = "MainInterface/MainInterface";
                gd.m_LogicFinish = 18;
                gd.m_StepMax = 17;

                m_objGuidesData.Add(gd.m_strGuideID, gd);

                BuildGuide_3Data();
            }

            if (UserData.Instance.Info.GetFreshStep("4") < 9)
            {
                Guide gd = new Guide();
                gd.m_strGuideID = "4";
                gd.m_strPrevious = null;
                gd.m_n32Priority = 6;
                gd.AddCondition(GuideCondition.UserLevelUP);
                gd.AddCondition(GuideCondition.EnterMainUI);
                gd.m_strStartUIPath = "MainInterface/MainInterface";
                gd.m_LogicFinish = 9;
                gd.m_StepMax = 13;

                m_objGuidesData.Add(gd.m_strGuideID, gd);

                BuildGuide_4Data();
            }

            if (UserData.Instance.Info.GetFreshStep("5") < 16)
            {
                Guide gd = new Guide();
                gd.m_strGuideID = "5";
                gd.m_strPrevious = null;
                // Guides "5" and "6" share priority 21, and guide "6" also needs guide "5"
                // complete.
                gd.m_n32Priority = 21;
                gd.AddCondition(GuideCondition.UserLevelUP);
                gd.AddCondition(GuideCondition.EnterMainUI);
                gd.m_strStartUIPath = "MainInterface/MainInterface";
                gd.m_LogicFinish = 16;
                gd.m_StepMax = 16;

                m_objGuidesData.Add(gd.m_strGuideID, gd);

                BuildGuide_5Data();
            }

            if (UserData.Instance.Info.GetFreshStep("6") < 5)
            {
                Guide gd = new Guide();
                gd.m_strGuideID = "6";
                gd.m_strPrevious = "5";
                gd.m_n32Priority = 21;
                gd.AddCondition(GuideCondition.GetPiece);
                gd.m_LogicFinish = 5;
                gd.m_StepMax = 5;

                m_objGuidesData.Add(gd.m_strGuideID, gd);

                BuildGuide_6Data();
            }

            if (UserData.Instance.Info.GetFreshStep("7") < 7)
            {
                Guide gd = new Guide();
                gd.m_strGuideID = "7";
                // Needs guide "2" complete. Having no start layer, it is handled by the guide "7"
                // branch in Activate.
                gd.m_strPrevious = "2";
                gd.m_n32Priority = 1;
                gd.AddCondition(GuideCondition.MazeStageUnlock);
                gd.m_LogicFinish = 7;
                gd.m_StepMax = 7;

                m_objGuidesData.Add(gd.m_strGuideID, gd);

                BuildGuide_7Data();
            }

            if (UserData.Instance.Info.GetFreshStep("8") < 3)
            {
                Guide gd = new Guide();
                gd.m_strGuideID = "8";
                gd.m_strPrevious = "7";
                gd.m_n32Priority = 1;
                gd.AddCondition(GuideCondition.MazeStairsExplore);
                gd.m_LogicFinish = 3;
                gd.m_StepMax = 3;

                m_objGuidesData.Add(gd.m_strGuideID, gd);

                BuildGuide_8Data();
            }

            if (UserData.Instance.Info.GetFreshStep("9") < 9)
            {
                Guide gd = new Guide();
                gd.m_strGuideID = "9";
                gd.m_strPrevious = null;
                gd.m_n32Priority = 11;
                gd.AddCondition(GuideCondition.UserLevelUP);
                gd.AddCondition(GuideCondition.EnterMainUI);
                gd.m_strStartUIPath = "MainInterface/MainInterface";
                gd.m_LogicFinish = 9;
                gd.m_StepMax = 9;

                m_objGuidesData.Add(gd.m_strGuideID, gd);

                BuildGuide_9Data();
            }

            if (UserData.Instance.Info.GetFreshStep("10") < 4)
            {
                Guide gd = new Guide();
                gd.m_strGuideID = "10";
                gd.m_strPrevious = "2";
                gd.m_n32Priority = 1;
                gd.AddCondition(GuideCondition.LackOfCost);
                gd.m_LogicFinish = 4;
                gd.m_StepMax = 4;

                m_objGuidesData.Add(gd.m_strGuideID, gd);

                BuildGuide_10Data();
            }

            // The optional guides "11", "12" and "13" are added only when the feature table holds
            // a nonzero flag and the matching UserSettings flag is not yet set. int.Parse throws
            // if the entry is not numeric.
            if (FunctionCtlSystem.m_objLanguageTable != null && FunctionCtlSystem.m_objLanguageTable.Contains("ticketGuide"))
            {
                bool bTicketGuide = int.Parse(FunctionCtlSystem.m_objLanguageTable["ticketGuide"].ToString()) != 0;

                if (bTicketGuide && !UserSettings.HaveDoTicketBugGuide)
                {
                    Guide gd = new Guide();
                    gd.m_strGuideID = "11";
                    gd.m_strPrevious = "2";
                    gd.m_n32Priority = 2;
                    gd.AddCondition(GuideCondition.EnterMapUIForTicket);
                    if (GameClient.Instance.m_strLanguage == "en")
                        gd.m_strStartUIPath = "MapStage/MapUI_en";
                    else
                        gd.m_strStartUIPath = "MapStage/MapUI";
                    gd.m_LogicFinish = 12;
                    gd.m_StepMax = 13;

                    m_objGuidesData.Add(gd.m_strGuideID, gd);

                    BuildGuide_11Data();
                }
            }

            if (FunctionCtlSystem.m_objLanguageTable != null && FunctionCtlSystem.m_objLanguageTable.Contains("purchaseGuide"))
            {
                bool bPurchaseGuide = int.Parse(FunctionCtlSystem.m_objLanguageTable["purchaseGuide"].ToString()) != 0;

                if (bPurchaseGuide && !UserSettings.HaveDoPurchaseGuide)
                {
                    Guide gd = new Guide();
                    gd.m_strGuideID = "12";
                    gd.m_strPrevious = null;
                    gd.m_n32Priority = 10;
                    gd.AddCondition(GuideCondition.EnergyEmpty);
                    gd.m_strStartUIPath = "MainInterface/MainInterface";
                    gd.m_LogicFinish = 2;
                    gd.m_StepMax = 2;

                    m_objGuidesData.Add(gd.m_strGuideID, gd);

                    BuildGuide_12Data();
                }
            }

            if (FunctionCtlSystem.m_objLanguageTable != null && FunctionCtlSystem.m_objLanguageTable.Contains("rechargeGuide"))
            {
                bool bRechargeGuide = int.Parse(FunctionCtlSystem.m_objLanguageTable["rechargeGuide"].ToString()) != 0;
                if (bRechargeGuide && !UserSettings.HaveDoRechargeGuide)
                {
                    Guide gd = new Guide();
                    gd.m_strGuideID = "13";
                    gd.m_strPrevious = null;
                    gd.m_n32Priority = 1;
                    gd.AddCondition(GuideCondition.ClickRechageBtn);
                    gd.m_strStartUIPath = "MainInterface/MainInterface";
                    gd.m_LogicFinish = 6;
                    gd.m_StepMax = 6;
                    m_objGuidesData.Add(gd.m_strGuideID, gd);
                    BuildGuide_13Data();
                }
            }

            m_bInit = true;
        }
    }

    /// <summary>
    /// Resets the registered and queued guides, re-enables control and lets InitGuideData run its
    /// full path again.
    /// </summary>
    public void Clear()
    {
        m_objGuidesData.Clear();
        m_queActiveGuides.Clear();
        UISystem.Instance.EnableControl(true);
        m_bInit = false;
    }

    /// <summary>
    /// Logs the returned data on success; network errors and failed replies are ignored.
    /// </summary>
    private void OnAckEditFresh(Response res)
    {
        if (res.NetError || !res.Success)
        {
            return;
        }

        DebugLog.Log("EditFresh " + res.Data.ToJson());
    }

    #region Event Triger

    /// <summary>
    /// Overload for events with no UI wrapper; steps that need a wrapper skip their pause and
    /// control actions.
    /// </summary>
    public void OnEvent(GuideCondition condition)
    {
        OnEvent(condition, null);
    }

    /// <summary>
    /// Main entry point for events. It forwards the event to the running guide, queues newly
    /// eligible guides and activates queued guides in order. Step reply and dialog callbacks call
    /// back into this method with their finishCondition.
    /// </summary>
    public void OnEvent(GuideCondition condition, IUIWrapper wrapper)
    {
        // m_FlashbackInit lets guide "0" receive events before the full initialization has run.
        if (!m_bInit && !m_FlashbackInit)
        {
            DebugLog.LogError("Error: Receive event when GuideSystem is not Inited");
            return;
        }

        // An empty registry means no guide is left to run, so the queue is not touched.
        if (m_objGuidesData.Count == 0)
        {
            return;
        }

        // Only the front guide receives the event. When it finishes, control is restored, and
        // removing it from m_objGuidesData marks it complete for IsGuideComplete.
        if (m_queActiveGuides.Count > 0)
        {
            Guide g = m_queActiveGuides.Peek();

            if (g.OnEvent(condition, wrapper) == Result.Finish)
            {
                // Steps disable control in Stop, so this restores it once the guide's last step
                // has stopped.
                UISystem.Instance.EnableControl(true);
                m_queActiveGuides.Dequeue();
                m_objGuidesData.Remove(g.m_strGuideID);
            }
        }

        // Guides are scanned after the front guide has had its turn, so a guide whose prerequisite
        // just completed can become eligible on the same event.
        SortList<Guide> SortedGuideList = new SortList<Guide>(new GuideComparer());

        foreach (var item in m_objGuidesData)
        {
            // Running or already queued guides are skipped, so no guide is queued twice.
            if (item.Value.Active || item.Value.Prepared)
            {
                continue;
            }

            // Active here only means eligible; the guide is not started until the loop below
            // activates it.
            if (item.Value.OnEvent(condition, wrapper) == Result.Active)
            {
                DebugLog.Log("Active Guide Id:" + item.Key);
                SortedGuideList.Add(item.Value);
            }
        }

        foreach (Guide g in SortedGuideList)
        {
            // Prepared keeps these guides out of later scans until Activate clears it.
            g.Prepared = true;
            m_queActiveGuides.Enqueue(g);
        }

        // Activates the front guide with the current event. A guide that runs through all its
        // steps at once returns Finish and is dequeued, and the loop tries the next one. The loop
        // ends when the front guide is running or the queue is empty.
        while ((m_queActiveGuides.Count > 0) && !m_queActiveGuides.Peek().Active)
        {
            if (m_queActiveGuides.Peek().Activate(condition, wrapper) == Result.Finish)
            {
                m_queActiveGuides.Dequeue();
            }
        }
    }


    #endregion
}
