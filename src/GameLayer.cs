/*
 * Drives the in-game HUD as a singleton, reacting to BattleStage and StageUI events for stage
 * changes, battle and move status, stage end and game over. On those events it opens gold-dungeon
 * or infinity-tower menu popups, shows stage meters and alerts, and posts results to the server.
 * Init must run once to subscribe; OnDisable unsubscribes, and OnEnable subscribes again only
 * after that first Init. Show slides the HUD in with input turned off until its first tween
 * finishes, then starts the tutorial or attendance flow. Update keeps a time-scale tally for
 * CheckStartStageTime and CheckTimeScale, a 60-second socket check, and click-away handling for
 * inventory and buff details.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SA.Common.Pattern;
using Lorneren;
using Spine;

#region GameLayerController

public class GameLayer : UI_Singleton<GameLayer>
{
    /// <summary>
    /// Optional buff panels: Start and Update null-check them before use, so either may be left
    /// unassigned.
    /// </summary>
    public BuffUI BuffUI;
    public BuffUI EnemyBuffUI;

    public PlayerUI PlayerUI;

    public PlayerUI EnemyPlayerUI;

    public StageMeterUI StageMeterUI;

    /// <summary>
    /// Its target position is not set in the inspector but computed in Start from the UI root
    /// height.
    /// </summary>
    public TweenPosition m_topLayerTweenPosition;

    public GameObject m_alertDispositionDragon;
    
    /// <summary>
    /// Badge objects set by SetMenuBadge and SetHireBadge; the menu badge is the summary that is on
    /// while any compose-menu flag is true.
    /// </summary>
    public GameObject m_menuBadgeObject;
    public GameObject m_hireBadgeObject;
    public GameObject m_messageBadgeObject;
    public GameObject m_friendBadgeObject;
    public GameObject m_collectBadgeObject;

    /// <summary>
    /// Played forward by ShowPvpUI and in reverse by HidePvpUI, so these tweens move the non-PvP
    /// HUD parts out and back.
    /// </summary>
    public TweenPosition[] m_nonPvpTweenPositions;

    public ExtraDropItemsUI m_extraDropItemsUI;
    public EventCalendarUI m_eventCalendarUI;

    /// <summary>
    /// Played forward by ShowPvpBattleUI and in reverse by HidePvpBattleUI.
    /// </summary>
    public UITweener[] m_pvpBattleUITweener;

    #region variables

    [Header("Alert Element")]
    public UISprite m_elementSprite;
    public UILabel m_elementLabel;
    /// <summary>
    /// Padding added to the label height when ShowAlertElement sizes the background sprite, e.g. a
    /// 40-pixel label gives a 64-pixel sprite.
    /// </summary>
    private static int ALERT_ELEMENT_HEIGHT = 24;


    /// <summary>
    /// m_init is true only while subscribed; m_wasInit stays true after the first Init so OnEnable
    /// knows whether to subscribe again.
    /// </summary>
    bool m_init = false;
    bool m_wasInit = false;

    /// <summary>
    /// Non-null while a menu popup is open, which keeps the Show methods from opening a second one;
    /// cleared by the Hide methods or by the popup's destroy callback.
    /// </summary>
    private PopupUI m_goldDungeonMenuPopup = null;
    private PopupUI m_infinityTowerPopup = null;

    #endregion
    #region unity function

    /// <summary>
    /// Gates CheckStageAlertElement on entering battle; that method sets it to false and nothing in
    /// this class sets it back to true.
    /// </summary>
    public bool ValidAlertElement = true;
    
    /// <summary>
    /// Last flag reported for each compose menu; SetMenuBadge reads all entries to decide the
    /// summary menu badge.
    /// </summary>
    private Dictionary<ComposeMenuType, bool> m_composeMenuVisibles = new Dictionary<ComposeMenuType, bool>();

    /// <summary>
    /// Builds the buff cell caches and sets where the top layer slides to.
    /// </summary>
    void Start()
    {
        if (this.BuffUI)
            this.BuffUI.CreateCacheCells();

        if (EnemyBuffUI)
            EnemyBuffUI.CreateCacheCells();

        if (m_topLayerTweenPosition)
        {
            var titleAdjust = 0f;
            // On iPhone screens narrower than 1:2 the title is pulled down 45 units, e.g.
            // 1125x2436 gives about 0.46, which is below 0.5.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                var size = NGUITools.screenSize;
                if (size.x / size.y < 0.5f) {
                    titleAdjust = -45;
                }
            }
            // Target Y is half the UI root's manual height plus the adjustment, e.g. manualHeight
            // 1280 gives 640, or 595 on a tall iPhone.
            m_topLayerTweenPosition.to = new Vector3(0, UI_Singleton<UIManager>.Instance.uiRoot.manualHeight * 0.5f + titleAdjust);
        }
    }

    #endregion
    #region initialize

    /// <summary>
    /// Subscribes only once while enabled. OnDisable unsubscribes and clears m_init, so
    /// after a disable/enable cycle Init subscribes again.
    /// </summary>
    public void Init()
    {
        // The flag makes repeated calls harmless; without it each call would add another handler
        // and every event would run twice or more.
        if (!m_init)
        {
            m_init = true;
            m_wasInit = true;
            BattleStage.Instance.OnStageEnd += Instance_OnStageEnd;
            BattleStage.Instance.OnChangeStatus += Instance_OnChangeStatus;
            BattleStage.Instance.OnStageChangeComplete += Instance_OnStageChangeComplete;
            BattleStage.Instance.OnGameOver += Instance_OnGameOver;
            UI_Singleton<StageUI>.Instance.OnChangeStage += StageUIOnChangeStage;
        }
    }

    /// <summary>
    /// Runs once a stage switch completes: it refreshes the extra drop list, and for gold or
    /// infinity stages it re-enables StageUI and opens that mode's menu popup.
    /// </summary>
    private void Instance_OnStageChangeComplete()
    {
        CheckStageExtraItems();

        Debug.Log(BattleStage.Instance.stageData.id);

        if (BattleStage.Instance.stageData.stageType == StageType.Gold || BattleStage.Instance.stageData.stageType == StageType.Infinity)
        {
            UI_Singleton<StageUI>.Instance.Enabled = true;

            if (BattleStage.Instance.stageData.stageType == StageType.Gold)
            {
                ShowGoldDungeonMenuPopup();
            }
            else if (BattleStage.Instance.stageData.stageType == StageType.Infinity)
            {
                ShowInfinityTowerMenuPopup();
            }
        }
    }

    /// <summary>
    /// Subscribes again when enabled after a disable; nothing happens before the first Init.
    /// </summary>
    private void OnEnable()
    {
        if (m_wasInit)
            Init();
    }

    /// <summary>
    /// Unhooks every handler that Init added and clears m_init. HasInstance is checked first, so a
    /// singleton that no longer exists is not reached for.
    /// </summary>
    private void OnDisable()
    {
        if (BattleStage.HasInstance)
        {
            BattleStage.Instance.OnStageEnd -= Instance_OnStageEnd;
            BattleStage.Instance.OnChangeStatus -= Instance_OnChangeStatus;
            BattleStage.Instance.OnStageChangeComplete -= Instance_OnStageChangeComplete;
            BattleStage.Instance.OnGameOver -= Instance_OnGameOver;
        }

        if (UI_Singleton<StageUI>.HasInstance)
        {
            UI_Singleton<StageUI>.Instance.OnChangeStage -= StageUIOnChangeStage;
        }

        m_init = false;
    }

    /// <summary>
    /// Only gold and infinity stages report to the server, sending the enemy's max and remaining
    /// HP. On a success value of 1 it shows the mode's result popup, then unlocks quick slots and
    /// resets the inventory mode. Any other success value leaves the UI unchanged.
    /// </summary>
    private void Instance_OnGameOver(StageData obj)
    {
        if (obj.stageType == StageType.Gold || obj.stageType == StageType.Infinity)
        {
            DDWWW.Instance.Post(Config.URL_STAGE_FINISH, new Dictionary<string, object>()
            {
                {"totalHp", BattleStage.Instance.enemyMaxHP},
                {"remainHp", BattleStage.Instance.enemyCurrentHP}
            }, (DDWWW.HttpStatus httpStatus, JSONObject data) =>
            {
                if (data.GetInt("success") == 1)
                {
                    if (obj.stageType == StageType.Gold)
                    {
                        PopupUI.ShowPopup(PopupType.GoldDungeonResultPopup);
                    }
                    else if (obj.stageType == StageType.Infinity)
                    {
                        var result = data.GetJSONObject("result");
                        // The infinity result popup needs a score; if the reply has no result or
                        // no score, no popup opens, but the cleanup below still runs.
                        if (result != null && result.Get("score") != null)
                        {
                            var param= new InfinityTowerResultPopupData(result.GetInt("score"));
                            PopupUI.ShowPopup(PopupType.InfinityTowerResultPopup, param);
                        }
                    }

                    UI_Singleton<QuickSlotUI>.Instance.UnlockAllCell();
                    StatusManager.Instance.inventoryCellDragonMode = InventoryCellDragonMode.Normal;
                }
            }, true);
        }
    }

    /// <summary>
    /// Any stage change closes the quest UI and both menu popups and restores quick slots and
    /// inventory mode to normal.
    /// </summary>
    private void StageUIOnChangeStage(StageData obj)
    {
        UI_Singleton<QuestUI>.Instance.Hide();

        UI_Singleton<GameLayer>.Instance.HideGoldDungeonMenuPopup();
        UI_Singleton<GameLayer>.Instance.HideInfinityTowerMenuPopup();

        UI_Singleton<QuickSlotUI>.Instance.UnlockAllCell();
        StatusManager.Instance.inventoryCellDragonMode = InventoryCellDragonMode.Normal;
    }

    /// <summary>
    /// Opens the menu popup only when none is tracked. The destroy callback clears the field only
    /// if it still points at this popup, so a later popup is not forgotten when an older one is
    /// destroyed.
    /// </summary>
    public void ShowGoldDungeonMenuPopup()
    {
        if (null == m_goldDungeonMenuPopup)
        {
            var popup = PopupUI.ShowPopup(PopupType.GoldDungeonMenuPopup, null, null, null); //골드 던전 메뉴
            m_goldDungeonMenuPopup = popup;
            popup.onDestoryCallback = (() =>
            {
                if (m_goldDungeonMenuPopup == popup)
                    m_goldDungeonMenuPopup = null;
            });
        }
    }

    /// <summary>
    /// Clears the field at once instead of waiting for the destroy callback, so Show can open a new
    /// popup right away; the identity check in that callback keeps the new reference.
    /// </summary>
    public void HideGoldDungeonMenuPopup()
    {
        if (m_goldDungeonMenuPopup)
        {
            m_goldDungeonMenuPopup.HideUI();
            m_goldDungeonMenuPopup = null;
        }
    }

    /// <summary>
    /// Works like ShowGoldDungeonMenuPopup, with the same identity check in the destroy callback,
    /// for the infinity tower menu.
    /// </summary>
    public void ShowInfinityTowerMenuPopup()
    {
        if (null == m_infinityTowerPopup)
        {
            var popup = PopupUI.ShowPopup(PopupType.InfinityTowerMenuPopup, null, null, null); //무한탑 메뉴
            m_infinityTowerPopup = popup;
            popup.onDestoryCallback = (() =>
            {
                if (m_infinityTowerPopup == popup)
                    m_infinityTowerPopup = null;
            });
        }
    }

    /// <summary>
    /// Works like HideGoldDungeonMenuPopup for the infinity tower popup.
    /// </summary>
    public void HideInfinityTowerMenuPopup()
    {
        if (m_infinityTowerPopup)
        {
            m_infinityTowerPopup.HideUI();
            m_infinityTowerPopup = null;
        }
    }

    /// <summary>
    /// Makes GLink's executeHome run only on the first battle after the tutorial, once per lifetime
    /// of this object.
    /// </summary>
    bool isInitCafe = false;

    /// <summary>
    /// On Battle it checks the element alert, then, once the tutorial is over, runs the one-time
    /// home call and may show the gold egg ad. On Move in gold or infinity stages it shows the
    /// floor meter.
    /// </summary>
    private void Instance_OnChangeStatus(BattleStage.Status obj)
    {
        if (obj == BattleStage.Status.Battle)
        {
            if(ValidAlertElement)
                CheckStageAlertElement();

            // only if tuto's end
            if (0 >= TutorialManager.Instance.CurrentTutorialID)
            {
                if (!isInitCafe) {
                    isInitCafe = true;
                    GLink.sharedInstance ().executeHome ();
                }

                // The gold egg is offered only when ad data exists and no ad confirm popup is
                // open.
                if (DDUser.Instance.GoldEggAdvertisementData && DDUser.Instance.GoldEggAdvertisement && !m_adConfirmPopup)
                {
                    var diff = Timef.time - DDUser.Instance.GoldEggAdvertisement.lastViewDate;
                    // The test is viewCount <= limitCount, so with a limit of 5 a viewCount of 5
                    // still passes.
                    if (DDUser.Instance.GoldEggAdvertisementData.limitCount >= DDUser.Instance.GoldEggAdvertisement.viewCount)
                    {
                        // A last view of DateTime.MinValue means never viewed and passes at once.
                        // Otherwise CoolTime is read as minutes, e.g. CoolTime 30 needs more than
                        // 1800 seconds since the last view.
                        if (DDUser.Instance.GoldEggAdvertisement.lastViewDate == DateTime.MinValue ||
                          (DDUser.Instance.GoldEggAdvertisementData.CoolTime * 60 < diff.TotalSeconds))
                        {
                            DDUser.Instance.EnterGoldEgg();
                            BattleStage.Instance.ADEggShow();
                        }
                    }
                }
            }
        }
        else if (obj == BattleStage.Status.Move)
        {
            if (BattleStage.Instance.stageData.stageType == StageType.Gold || BattleStage.Instance.stageData.stageType == StageType.Infinity)
            {
                if (this.StageMeterUI)
                {
                    // Gold and infinity stages show the current wave with the "F" suffix; normal
                    // stages show "M" at stage end in Instance_OnStageEnd.
                    this.StageMeterUI.Show(BattleStage.Instance.wave, "F");
                }
            }
        }
    }

    /// <summary>
    /// Open ad confirm popup; while set, both ShowAdvertisementPopup and the gold egg check in
    /// Instance_OnChangeStatus do nothing.
    /// </summary>
    PopupUI m_adConfirmPopup = null;

    /// <summary>
    /// Yes plays the ad, posts the reward only on success, then ends the stage's ad object with the
    /// result. No ends it with false, false. The destroy callback clears the field so the next
    /// offer can open.
    /// </summary>
    public void ShowAdvertisementPopup()
    {
        if (DDUser.Instance.GoldEggAdvertisementData && !m_adConfirmPopup)
        {
            AdvertisementConfirmPopupData param = new AdvertisementConfirmPopupData(DDUser.Instance.GoldEggAdvertisementData);

            m_adConfirmPopup = PopupUI.ShowPopup(PopupType.AdvertisementConfirmPopup, param, callback_yes: (() =>
            {
                AdvertisementManager.instance.ShowAd(AdvertisementData.Type.GoldEgg, (success) => {
                    if (success)
                    {
                        AdvertisementManager.instance.PostOnReward(DDUser.Instance.GoldEggAdvertisementData, null);
                    }

                    if (BattleStage.Instance.adObj)
                    {
                        BattleStage.Instance.adObj.EndAD(success, true);
                    }
                });
            }), callback_no: (() =>
            {
                if (BattleStage.Instance.adObj)
                {
                    BattleStage.Instance.adObj.EndAD(false, false);
                }
            }));

            m_adConfirmPopup.onDestoryCallback = (() =>
            {
                m_adConfirmPopup = null;
            });
        }
    }

    /// <summary>
    /// Only normal stages (StageType.None) show the stage meter here, using the user's current wave
    /// and "M".
    /// </summary>
    private void Instance_OnStageEnd()
    {
        if (BattleStage.Instance.stageData.stageType == StageType.None)
        {
            if (this.StageMeterUI)
                this.StageMeterUI.Show(DDUser.Instance.CurrentStageWave, "M");
        }
    }

    /// <summary>
    /// Shows extra drops for StageUI's current stage; does nothing when no ExtraDropItemsUI is
    /// assigned.
    /// </summary>
    public void CheckStageExtraItems()
    {
        if (m_extraDropItemsUI)
        {
            m_extraDropItemsUI.Show(UI_Singleton<StageUI>.Instance.CurrentStageData);
        }
    }

    /// <summary>
    /// HUD slide-in tweens played by Show; only the first one carries the finish callback that
    /// re-enables input.
    /// </summary>
    public TweenPosition[] m_tweenPositions;

    public Spine.Unity.SkeletonAnimation m_levelupSpine;
    public Spine.Unity.SkeletonAnimation m_cpatureEffect;
    public UILabel m_captureEffectText;

    /// <summary>
    /// Handle of the running capture animation, so ShowCaptureEffect and StopCaptureEffect can stop
    /// it.
    /// </summary>
    private Coroutine m_animateCaptureEffectCoroutine;

    /// <summary>
    /// Input stays off until the first tween finishes, so the dragon placement check, chat and
    /// tutorial or attendance popups start only once the HUD is in place. This relies on
    /// m_tweenPositions having at least one entry, since only index 0 re-enables input.
    /// </summary>
    public void Show()
    {
        SetTouchEnabledUI(false);

        for (int i = 0; i < m_tweenPositions.Length; i++)
        {
            m_tweenPositions[i].PlayForward();

            if (i == 0)
            {
                m_tweenPositions[i].AddOnFinished(() =>
                {
                    DDUser.Instance.CheckDispositionDragon();
                    UI_Singleton<ChatUI>.Instance.Show();

                    if (0 < TutorialManager.Instance.CurrentTutorialID)
                    {
                        TutorialManager.Instance.Init();
                        TutorialManager.Instance.ShowTutorialPopup();
                    }
                    else
                    {
                        CheckAttendance();
                    }
                    
                    SetTouchEnabledUI(true);
                });
            }
        }

        if(m_eventCalendarUI)
            m_eventCalendarUI.Init();
    }

    /// <summary>
    /// Queues the attendance and connect bonus popups, each only when its counter is above zero;
    /// both can be queued in turn.
    /// </summary>
    public void CheckAttendance()
    {
        if (0 < DDUser.Instance.AttendanceCount)
        {
            PopupUI.ShowQueuePopup(PopupType.AttendancePopup, (PopupData)null, (Action)null, (Action)null);
        }

        if (0 < DDUser.Instance.AttendDuration)
        {
            PopupUI.ShowQueuePopup(PopupType.ConnectBonusPopup, (PopupData)null, (Action)null, (Action)null);
        }
    }

    /// <summary>
    /// Turns keyboard, mouse, controller and touch input on or off together for every NGUI
    /// UICamera, skipping null entries.
    /// </summary>
    public void SetTouchEnabledUI(bool b)
    {
        foreach (var item in UICamera.list)
        {
            if (item != null)
            {
                item.useKeyboard = b;
                item.useMouse = b;
                item.useController = b;
                item.useTouch = b;
            }
        }
    }

    /// <summary>
    /// Reinitializes the skeleton, plays "animation" once on track 0 and hides the object when it
    /// completes. The level-up sound plays even when no spine is assigned.
    /// </summary>
    public void ShowLevelupEffect()
    {
        if (m_levelupSpine)
        {
            m_levelupSpine.gameObject.SetActive(true);
            m_levelupSpine.Initialize(true);
            m_levelupSpine.state.SetAnimation(0, "animation", false);
            m_levelupSpine.state.Complete += (TrackEntry trackEntry) => {
                m_levelupSpine.gameObject.SetActive(false);
            };
        }
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.levelup.ToString(), false);
    }

    /// <summary>
    /// Stops any capture animation already running first, so only one coroutine drives the shared
    /// effect and label at a time.
    /// </summary>
    public void ShowCaptureEffect(DragonData dragonData, bool isSuccess)
    {
        StopCaptureEffect();
        m_animateCaptureEffectCoroutine = StartCoroutine(_AnimateCaptureEffect(dragonData, isSuccess));
    }

    /// <summary>
    /// After 0.3 seconds it picks the success or fail skin and text, then fades the label over the
    /// spine animation's length. Alpha rises over the first 0.6667 s, holds at 1 until 1.3333 s,
    /// then falls to 0 at animationEnd. E.g. with animationEnd 2.0, alpha is 0.5 at 0.3333 s, 1 at
    /// 1.0 s and 0.5 at 1.6667 s.
    /// </summary>
    private IEnumerator _AnimateCaptureEffect(DragonData dragonData, bool isSuccess)
    {
        yield return new WaitForSeconds(0.3f);        

        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, isSuccess ? "capture_success" : "capture_fail", false);

        m_cpatureEffect.gameObject.SetActive(true);
        m_cpatureEffect.skeleton.SetSkin(isSuccess ? "success" : "fail");

        var track = m_cpatureEffect.state.SetAnimation(0, "animation", false);

        // Only alpha changes; the label keeps the color set on it.
        var labelColor = m_captureEffectText.color;
        labelColor.a = 0;

        if (dragonData != null)
        {
            m_captureEffectText.text = string.Format(LangPack.Get(isSuccess ? "CaptureResultSuccess" : "CaptureResultFail"), dragonData.name);
        }
        else
        {
            m_captureEffectText.text = string.Empty;
        }
        
        float animateTime = track.animationEnd;
        float timer = 0;
        float t = 0;

        while (timer <= animateTime)
        {
            timer += Time.deltaTime;

            if(timer <= 0.6667f)
            {
                t = Mathf.Clamp01(timer / 0.6667f);
                labelColor.a = t;
            }
            else if(timer >= 1.3333f)
            {
                t = Mathf.Clamp01((timer - 1.3333f) / (animateTime - 1.3333f));
                labelColor.a = 1 - t;
            }
            else
            {
                labelColor.a = 1;
            }

            m_captureEffectText.color = labelColor;

            yield return null;
        }

        // The handle is cleared first, so StopCaptureEffect only hides the effect and does not try
        // to stop the coroutine that is calling it.
        m_animateCaptureEffectCoroutine = null;
        StopCaptureEffect();
    }

    /// <summary>
    /// Hides the effect and stops the coroutine if one is running; it can be called at any time.
    /// </summary>
    public void StopCaptureEffect()
    {
        m_cpatureEffect.gameObject.SetActive(false);
        if (m_animateCaptureEffectCoroutine != null)
        {
            StopCoroutine(m_animateCaptureEffectCoroutine);
        }
        m_animateCaptureEffectCoroutine = null;
    }

    /// <summary>
    /// The dragon placement alert is not shown while a DDWWW request is loading.
    /// </summary>
    public void ShowAlertDispositionDragon()
    {
        if (m_alertDispositionDragon && !DDWWW.Instance.isLoading)
        {
            m_alertDispositionDragon.SetActive(true);
        }
    }

    public void HideAlertDispositionDragon()
    {
        if (m_alertDispositionDragon)
        {
            m_alertDispositionDragon.SetActive(false);
        }
    }

    [Header("Common Alert")]
    public GameObject m_commonAlertObject;
    public UILabel m_commonAlertLabel;

    /// <summary>
    /// Seconds before ShowCommonAlert's Invoke hides the alert.
    /// </summary>
    private const float DEFAULT_COMMON_ALERT_AUTO_HIDE_SECOND = 2.5f;

    public void ShowCommonAlert(string s)
    {
        if (m_commonAlertLabel)
        {
            m_commonAlertLabel.text = s;
        }

        if (m_commonAlertObject)
        {
            m_commonAlertObject.SetActive(true);
        }

        // Invoke finds HideCommonAlert by its string name, so renaming that method would stop the
        // auto-hide.
        Invoke("HideCommonAlert", DEFAULT_COMMON_ALERT_AUTO_HIDE_SECOND);
    }

    /// <summary>
    /// Cancels the pending auto-hide, so a manual hide leaves no timer behind.
    /// </summary>
    public void HideCommonAlert()
    {
        if (IsInvoking("HideCommonAlert"))
        {
            CancelInvoke("HideCommonAlert");
        }

        if (m_commonAlertObject)
        {
            m_commonAlertObject.SetActive(false);
        }
    }

    public PopupUI MessagePopup;

    public void ShowHirePopup()
    {
        PopupUI.ShowPopup(PopupType.HirePopup);
    }

    /// <summary>
    /// Stores the flag, adding the key if it is new, then refreshes every badge. A per-menu badge
    /// is off when its key was never set. The menu badge is on if any stored flag is true, e.g.
    /// Message true and Firend false turns it on; setting Message false later turns it off.
    /// </summary>
    public void SetMenuBadge(ComposeMenuType type, bool b)
    {
        if (m_composeMenuVisibles.ContainsKey(type))
        {
            m_composeMenuVisibles[type] = b;
        }
        else
        {
            m_composeMenuVisibles.Add(type, b);
        }

        bool hasSome = false;
        foreach (KeyValuePair<ComposeMenuType, bool> it in m_composeMenuVisibles)
        {
            if (it.Value)
            {
                hasSome = true;
                break;
            }
        }

        if(m_messageBadgeObject)
            m_messageBadgeObject.SetActive(m_composeMenuVisibles.ContainsKey(ComposeMenuType.Message) && m_composeMenuVisibles[ComposeMenuType.Message]);
        
        if (m_friendBadgeObject)
            m_friendBadgeObject.SetActive(m_composeMenuVisibles.ContainsKey(ComposeMenuType.Firend) && m_composeMenuVisibles[ComposeMenuType.Firend]);
        
        if (m_collectBadgeObject)
            m_collectBadgeObject.SetActive(m_composeMenuVisibles.ContainsKey(ComposeMenuType.Collect) && m_composeMenuVisibles[ComposeMenuType.Collect]);
        
        if (m_menuBadgeObject)
            m_menuBadgeObject.SetActive(hasSome);
    }

    public void SetHireBadge(bool b)
    {
        if (m_hireBadgeObject)
            m_hireBadgeObject.SetActive(b);
    }

    public void onClickSpiritGacha()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

        PopupUI.ShowPopup(PopupType.SpiritGachaPopup);
    }

    #endregion
    #region click event

    /// <summary>
    /// Uses the cached hire list if it has entries; otherwise it fetches it first. The popup opens
    /// whatever the fetch reports.
    /// </summary>
    public void onClickRecruit()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

        if (0 < DDUser.Instance.Hires.Count)
        {
            ShowHirePopup();
        }
        else
        {
            DDUser.Instance.GetHires((success) =>
            {
                ShowHirePopup();
            });
        }
    }

    /// <summary>
    /// Keeps the message popup in MessagePopup until it is destroyed and clears the message badge
    /// at once.
    /// </summary>
    public void onClickMessage()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

        this.MessagePopup = PopupUI.ShowPopup(PopupType.MessagePopup);
        this.MessagePopup.onDestoryCallback = () =>
        {
            this.MessagePopup = null;
        };

        SetMenuBadge(ComposeMenuType.Message, false);
    }

    public void onClickRanking()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

        DDUser.Instance.ShowRankingPopup();
    }

    public void onClickShop()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

        DDUser.ShowShopPopup();
    }

    public void onClickCalendar()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

        PopupUI.ShowPopup(PopupType.CalendarPopup);
    }

    /// <summary>
    /// The friend popup opens in the list callback whatever success reports, while the friend badge
    /// is cleared right away, before that reply.
    /// </summary>
    public void onClickFriend()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

        FriendManager.Instance.GetFriendList((success) =>
        {
            PopupUI.ShowPopup(PopupType.FriendPopup);
        });

        SetMenuBadge(ComposeMenuType.Firend, false);
    }

    public void onClickCollect()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

        // The second argument of CollectionPopupData is passed as true here.
        var param = new CollectionPopupData(DDUser.Instance.DragonCollects, true);
        PopupUI.ShowPopup(PopupType.CollectionPopup, param);
    }

    /// <summary>
    /// The placement popup is blocked during PvP search, room creation and battle, and in the two
    /// inventory modes that forbid placement.
    /// </summary>
    public void onClickDragonDispositionPopup()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

        if(UI_Singleton<PvpUI>.Instance.status != PvpUI.Status.Search
        && UI_Singleton<PvpUI>.Instance.status != PvpUI.Status.CreateRoom
        && UI_Singleton<PvpUI>.Instance.status != PvpUI.Status.Battle
        && StatusManager.Instance.inventoryCellDragonMode != InventoryCellDragonMode.EquipNotEnchantAndNotDisposition
        && StatusManager.Instance.inventoryCellDragonMode != InventoryCellDragonMode.NotDisposition)
            PopupUI.ShowPopup(PopupType.DragonDispositionPopup);
    }

    #endregion
    #region update

    /// <summary>
    /// CheckTimeScale counts a stage when game time ran more than 1.2 times faster than wall time,
    /// and quits the app at the tenth such count.
    /// </summary>
    private const float ALLOWABLE_TIMESCALE = 1.2f;
    private const int MAX_HACK_COUNT = 10;

    private DateTime m_checkTimeScaleDate = DateTime.MinValue;
    bool isCheckTimeScale = false;
    private float m_elapsedTime;
    /// <summary>
    /// Never reset in this class, so counts build up over the whole session.
    /// </summary>
    private int m_hackCount = 0;

    /// <summary>
    /// Starts a measurement: it stamps wall time and lets Update add deltaTime to m_elapsedTime
    /// until CheckTimeScale.
    /// </summary>
    public void CheckStartStageTime()
    {
        m_checkTimeScaleDate = Timef.time;
        isCheckTimeScale = true;
        m_elapsedTime = 0;
    }

    /// <summary>
    /// Compares summed deltaTime with wall time since CheckStartStageTime, e.g. 30 s of game time
    /// in 20 s of wall time gives 1.5, which is above 1.2 and adds one to m_hackCount.
    /// </summary>
    public void CheckTimeScale()
    {
        isCheckTimeScale = false;
        var diff = Timef.time - m_checkTimeScaleDate;
        if (ALLOWABLE_TIMESCALE < m_elapsedTime / diff.TotalSeconds)
        {
            m_hackCount++;

            if (MAX_HACK_COUNT <= m_hackCount)
            {
                Application.Quit();
            }
        }
    }

    /// <summary>
    /// Time since the last socket check; Update checks the socket every 60 seconds and then resets
    /// it.
    /// </summary>
    private float m_elapsedTimeSocket;
    private const float SOCKET_RECONNECT_SEC = 60f;

    void Update()
    {
        if (isCheckTimeScale)
            m_elapsedTime += Time.deltaTime;

        m_elapsedTimeSocket += Time.deltaTime;
        if (SOCKET_RECONNECT_SEC < m_elapsedTimeSocket)
        {
            m_elapsedTimeSocket = 0;

            // Reconnects only when the socket was set up (status not None) and no longer alive. It
            // disconnects, connects, and on success logs in with a handler that ignores the reply.
            if (DDWebSocket.status != DDWebSocket.Status.None
            && DDWebSocket.Instance.socket != null
            && DDWebSocket.Instance.socket.IsAlive == false)
            {
                DDWebSocket.Instance.Disconnect();
                DDWebSocket.Instance.Connect((success) =>
                {
                    if (success)
                    {
                        DDWebSocket.Instance.Login((StompHelper.StompMessage message)=>{
                            
                        });
                    }
                });
            }
        }

        // Click-away handling, skipped while a request is loading or the tutorial runs. A
        // zero-direction 2D ray at the world point finds the collider under the cursor.
        if (Input.GetMouseButtonDown(0) && !DDWWW.Instance.isLoading && 0 >= TutorialManager.Instance.CurrentTutorialID)
        {
            Vector2 clickPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            var ray = new Ray2D(clickPosition, Vector2.zero);
            var hit = Physics2D.Raycast(ray.origin, ray.direction);
            if (hit.collider != null)
            {
                // Clicks outside inventory objects drop the selection, and clicks outside
                // BuffDetail close the buff detail; a click on nothing does both.
                if (!hit.transform.tag.Equals("Inventory"))
                {
                    ReleaseSelectCells();
                }

                if (!hit.transform.tag.Equals("BuffDetail"))
                {
                    if (this.BuffUI)
                        this.BuffUI.HideDetailUI();
                }
            }
            else
            {
                ReleaseSelectCells();

                if (this.BuffUI)
                    this.BuffUI.HideDetailUI();
            }
        }
    }

    /// <summary>
    /// Only acts when the inventory is in an action state: it clears the inventory and quick slot
    /// selection and closes the action menu.
    /// </summary>
    private void ReleaseSelectCells()
    {
        if (UI_Singleton<InventoryUI>.Instance.actionStatus != InventoryUI.ActionStatus.None)
        {
            UI_Singleton<InventoryUI>.Instance.ReleaseSelectInventoryCell();
            UI_Singleton<InventoryUI>.Instance.HideActionMenu();
            UI_Singleton<QuickSlotUI>.Instance.ReleaseSelectQuickSlotCell();
        }
    }

    /// <summary>
    /// Runs once per stage entry into battle while ValidAlertElement is true. For non-PvP stages
    /// that need an element, it alerts if any placed dragon has a different element; one mismatch
    /// is enough.
    /// </summary>
    public void CheckStageAlertElement()
    {
        ValidAlertElement = false;

        if (UI_Singleton<StageUI>.Instance.CurrentStageData && !UI_Singleton<StageUI>.Instance.CurrentStageData.isPVP)
        {
            foreach (KeyValuePair<int, Unit> it in DDUser.Instance.DispositionDragons)
            {
                if (it.Value && UI_Singleton<StageUI>.Instance.CurrentStageData.UseElemental !=  Elemental.None && UI_Singleton<StageUI>.Instance.CurrentStageData.UseElemental != it.Value.UnitData.Elemental)
                {
                    ShowAlertElement();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Last stage that showed the element alert: the first alert for a stage names the element, and
    /// later ones in the same stage show a random tip.
    /// </summary>
    private int m_preStageID = -1;

    public void ShowAlertElement()
    {
        if (UI_Singleton<StageUI>.Instance.CurrentStageData)
        {
            if(m_elementSprite)
                m_elementSprite.cachedGameObject.SetActive(true);

            if (m_elementLabel)
            {
                if (m_preStageID != UI_Singleton<StageUI>.Instance.CurrentStageData.id)
                {
                    m_elementLabel.text = string.Format(LangPack.Get("AlertElement"), LangPack.Get(UI_Singleton<StageUI>.Instance.CurrentStageData.UseElemental.ToString()));
                }
                else
                {
                    // Random.Range with int bounds excludes the upper bound, so tips 1 through 9
                    // are picked.
                    m_elementLabel.text = LangPack.Get(string.Format("AlertElementTip_{0}", UnityEngine.Random.Range(1, 10)));
                }
                
                m_preStageID = UI_Singleton<StageUI>.Instance.CurrentStageData.id;

                // Sized after the text is set, so the background follows the label's new height.
                if (m_elementSprite)
                    m_elementSprite.height = m_elementLabel.height + ALERT_ELEMENT_HEIGHT;

            }

            // Restarts the 3-second hide timer, so repeated alerts stay up 3 seconds after the
            // latest one.
            if (IsInvoking("HideAlertElement"))
                CancelInvoke("HideAlertElement");

            Invoke("HideAlertElement", 3f);
        }
    }

    public void HideAlertElement()
    {
        if (m_elementSprite)
        {
            m_elementSprite.cachedGameObject.SetActive(false);
        }
    }

    #endregion
    #region pvp

    private static Action re_stage_event;
    private static Action re_yesEvent;
    private static Action<bool> onUIAction_1;
    private static Action<bool> onUIAction_2;
    private static Action<bool> onUIAction_3;
    private static Action<StompHelper.StompMessage> onSupportEvent;

    /// <summary>
    /// Switches both player panels to PvP mode (the enemy one with true), shows the winning streak
    /// and slides the non-PvP tweens away; HidePvpUI reverses this.
    /// </summary>
    public void ShowPvpUI()
    {
        if (this.PlayerUI)
        {
            this.PlayerUI.ShowPVP(false);
            this.PlayerUI.SetWinningStreak(DDUser.Instance.WinningStreak);
        }
        if (EnemyPlayerUI)
        {
            EnemyPlayerUI.ShowPVP(true);
        }
        
        for (int i = 0; i < m_nonPvpTweenPositions.Length; i++)
        {
            m_nonPvpTweenPositions[i].PlayForward();
        }
    }

    public void HidePvpUI()
    {
        if (this.PlayerUI)
        {
            this.PlayerUI.HidePVP();
        }
        if (EnemyPlayerUI)
        {
            EnemyPlayerUI.HidePVP();
        }

        for (int i = 0; i < m_nonPvpTweenPositions.Length; i++)
        {
            m_nonPvpTweenPositions[i].PlayReverse();
        }
    }

    /// <summary>
    /// Plays the PvP battle tweens forward; HidePvpBattleUI plays the same ones in reverse.
    /// </summary>
    public void ShowPvpBattleUI()
    {
        for (int i = 0; i < m_pvpBattleUITweener.Length; i++)
        {
            m_pvpBattleUITweener[i].PlayForward();
        }
    }

    public void HidePvpBattleUI()
    {
        for (int i = 0; i < m_pvpBattleUITweener.Length; i++)
        {
            m_pvpBattleUITweener[i].PlayReverse();
        }
    }
    #endregion
}

#endregion
