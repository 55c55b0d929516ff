/*
 * Runs one tutorial step at a time. SetTutorial stores the step's TutorialData and starts a
 * coroutine that waits the step's delay. The coroutine places a guide cursor over an inventory
 * cell, quick slot or touch point, or a gain frame over inventory cells, toggles the text box,
 * description, tutorial box and next marker by step type, and calls battle-stage hooks for certain
 * ids. Taps arrive in onClick, which switches on TutorialManager's current id to perform that
 * step's action, and in onClickEmpty, which finishes text, gain-frame and description steps. Next
 * loads the table row for the current id, or shows the completion popup at the end id.
 */
using System.Collections;
using UnityEngine;
using IgaworksUnityAOS;


//튜토리얼 텍스트 & 터치 가이드 연출 팝업
public class TutorialTouchGuidePopupData : PopupData
{
    public TutorialData Data;

    public TutorialTouchGuidePopupData(TutorialData data)
    {
        this.Data = data;
    }
}

public class TutorialTouchGuidePopup : PopupUI
{
    public Transform m_guideTrans = null;
    public Transform m_cursorTrans = null;
    public Transform m_gainTrans = null;
    
    public GameObject m_guideObject = null;
    public GameObject m_textBoxObject = null;
    public GameObject m_tutorialBoxObject = null;
    public GameObject m_gainObject = null;
    public GameObject m_nextObject = null;
    public GameObject m_descObject = null;

    public UILabel m_textLabel = null;
    public UILabel m_descLabel = null;

    public Spine.Unity.SkeletonAnimation m_tutorialBoxSpine = null;
    public UISprite m_gainFrameSprite = null;
    public UISprite m_textBoxBgSprite = null;
    public TweenScale m_textboxTweenScale = null;

    /// <summary>
    /// Local offset, up or down, applied to the guide for the Up and Down inventory button types.
    /// </summary>
    const int INVNETORY_BUTTON_INTERVAL_HEIGHT = 48;
    /// <summary>
    /// For a gain frame covering n cells, the frame moves right by 43.7 * (n - 1) and widens to 100
    /// + 90 * (n - 1); with n = 3 that is 87.4 and 280.
    /// </summary>
    const float GAIN_INTERVAL_WIDTH = 43.7f;
    const int GAIN_DEFAULT_FRAME_WIDTH = 100;
    const int GAIN_FRAME_INTERVAL_WIDTH = 90;
    /// <summary>
    /// Applied to guide y only on an iPhone player, for steps flagged IphoneX, when screen width /
    /// height is below 0.5.
    /// </summary>
    const float IPHONE_X_OFFSET_Y = -45f;
    /// <summary>
    /// The text box background is the label's height plus this padding.
    /// </summary>
    const int TUTORIAL_TEXT_HEIGHT_PADDING = 60;

    /// <summary>
    /// Filled by the coroutine and used by onClick on a later tap; each keeps its old value when a
    /// step names no cell of its kind.
    /// </summary>
    InventoryCell m_selectInventoryCell = null;
    QuickSlotCell m_selectQuickSlotCell = null;

    TutorialData m_tutorialData = null;

    /// <summary>
    /// Popup opened by one step and driven by the next: the detail popup from id 29 is used by id
    /// 30, and the enchant popup from ids 3 and 6 is used by ids 4 and 7 to 10.
    /// </summary>
    private PopupUI m_popup = null;
    /// <summary>
    /// False while an enchant request from ids 4 and 7 to 10 is pending; onClick ignores taps until
    /// its callback sets it back.
    /// </summary>
    private bool validTouch = true;
    
    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        var data = popupData as TutorialTouchGuidePopupData;
        if (data)
        {
            SetTutorial(data.Data);
        }
        
        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    IEnumerator setTutorial(TutorialData data)
    {
        // The delay runs before anything is shown or moved, while m_tutorialData already holds the
        // new step.
        yield return new WaitForSeconds(data.Delay);

        if (data.type == TutorialData.Type.TutorialBox || data.type == TutorialData.Type.TouchGuide)
        {
            // Target precedence is inventory cell, then quick slot, then a plain touch position.
            // An inventory index of 0 counts as none, but quick slot 0 is valid.
            if (0 < data.InventoryIndex)
            {
                var inventoryCell = UI_Singleton<InventoryUI>.Instance.GetInventoryCell(data.InventoryIndex);
                m_selectInventoryCell = inventoryCell;
                if (inventoryCell)
                {
                    if (m_guideTrans)
                    {
                        if (data.inventoryButtonType == TutorialData.InventoryButtonType.Select)
                        {
                            var offset = Vector3.zero;
                            if(data.IphoneX && Application.platform == RuntimePlatform.IPhonePlayer)
                            {
                                var screenSize = NGUITools.screenSize;
                                if (screenSize.x / screenSize.y < 0.5f)
                                {
                                    offset.y = IPHONE_X_OFFSET_Y;
                                }
                            }
                            // TouchPosition is shifted down by half the UI root's manualHeight:
                            // with manualHeight 1280 and TouchPosition.y 200 the guide's local y
                            // is -440, plus any iPhone offset.
                            m_guideTrans.localPosition = data.TouchPosition + offset + new Vector3(0, -UI_Singleton<UIManager>.Instance.uiRoot.manualHeight * 0.5f);
                        }
                        else
                        {
                            // Other button types start from the cell's world position and, for Up
                            // or Down, move 48 local units in that direction.
                            m_guideTrans.position = inventoryCell.cacheTransform.position;
                            if (data.inventoryButtonType != TutorialData.InventoryButtonType.None)
                            {
                                m_guideTrans.localPosition += new Vector3(0, data.inventoryButtonType == TutorialData.InventoryButtonType.Up ? INVNETORY_BUTTON_INTERVAL_HEIGHT : -INVNETORY_BUTTON_INTERVAL_HEIGHT);
                            }
                        }
                    }

                    if(data.Select)
                    {
                        // With Select set, the step also selects the cell in the inventory for the
                        // player.
                        UI_Singleton<InventoryUI>.Instance.onSelectCell(inventoryCell);
                    }
                }
            }
            else if (-1 < data.QuickSlotIndex)
            {
                var quickSlotCell = UI_Singleton<QuickSlotUI>.Instance.GetQuickSlotCell(data.QuickSlotIndex);
                m_selectQuickSlotCell = quickSlotCell;
                if (quickSlotCell)
                {
                    if (m_guideTrans)
                    {
                        m_guideTrans.position = quickSlotCell.cacheTransform.position;
                    }

                    if (data.Select)
                    {
                        UI_Singleton<QuickSlotUI>.Instance.onSelectQuickSlotCell(quickSlotCell);
                    }
                }
            }
            else if (Vector3.zero != data.TouchPosition)
            {
                if (m_guideTrans)
                {
                    var touchOffsetY = 0f;
                    // Top adds half the manualHeight and Bottom subtracts it; any other area uses
                    // TouchPosition unchanged apart from the iPhone offset.
                    if (data.touchArea == TutorialData.TouchArea.Top)
                    {
                        touchOffsetY = UI_Singleton<UIManager>.Instance.uiRoot.manualHeight * 0.5f;
                    }
                    else if (data.touchArea == TutorialData.TouchArea.Bottom)
                    {
                        touchOffsetY = -UI_Singleton<UIManager>.Instance.uiRoot.manualHeight * 0.5f;
                    }

                    Vector3 offset = Vector3.zero;
                    if(data.IphoneX && Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        var screenSize = NGUITools.screenSize;
                        if (screenSize.x / screenSize.y < 0.5f)
                        {
                            offset.y = IPHONE_X_OFFSET_Y;
                        }
                    }
                    m_guideTrans.localPosition = data.TouchPosition + new Vector3(0, touchOffsetY) + offset;
                }
            }

            if (m_cursorTrans)
            {
                var localRotation = m_cursorTrans.localRotation;
                localRotation.z = data.CursorReverse ? 180 : 0;
                m_cursorTrans.localRotation = localRotation;
            }

            // TutorialBox and TouchGuide show the guide and hide the gain frame, GainFrame does
            // the opposite, other types hide both, and DescPopup leaves both as they were.
            ShowGuide();
            HideGain();
        }
        else if (data.type == TutorialData.Type.GainFrame)
        {
            if (0 < data.InventoryIndex)
            {
                var inventoryCell = UI_Singleton<InventoryUI>.Instance.GetInventoryCell(data.InventoryIndex);
                m_selectInventoryCell = inventoryCell;
                if (inventoryCell && m_gainTrans)
                {
                    m_gainTrans.position = inventoryCell.cacheTransform.position;
                    // Starting from the first cell's world position, the frame is extended right
                    // to cover GainInventoryCount cells.
                    m_gainTrans.localPosition += new Vector3(GAIN_INTERVAL_WIDTH * (data.GainInventoryCount - 1), 0);
                    if (m_gainFrameSprite)
                    {
                        m_gainFrameSprite.width = GAIN_DEFAULT_FRAME_WIDTH + GAIN_FRAME_INTERVAL_WIDTH * (data.GainInventoryCount - 1);
                    }
                }
            }

            HideGuide();
            ShowGain();
        }
        else if (data.type != TutorialData.Type.DescPopup)
        {
            HideGuide();
            HideGain();
        }

        if (m_descObject)
        {
            m_descObject.SetActive(data.type == TutorialData.Type.DescPopup);
        }

        if (data.type == TutorialData.Type.DescPopup)
        {
            if (m_descLabel)
            {
                m_descLabel.text = data.descript;
            }
        }
        else
        {
            // A descript of one character or fewer counts as no text: the label keeps its old text
            // and the box below is hidden.
            if (1 < data.descript.Length)
            {
                if (m_textLabel && m_textBoxBgSprite)
                {
                    m_textLabel.text = data.descript;
                    // Background height is read from the label after its text is assigned.
                    m_textBoxBgSprite.height = m_textLabel.height + TUTORIAL_TEXT_HEIGHT_PADDING;
                }
            }
            if (m_textBoxObject)
            {
                m_textBoxObject.SetActive(1 < data.descript.Length);
                if (m_textBoxObject.activeSelf)
                {
                    if(m_textboxTweenScale)
                    {
                        // Resetting the tween and forcing the start scale replay the pop-in from
                        // the beginning on every step, even if the previous tween had finished.
                        m_textboxTweenScale.ResetToBeginning();
                        m_textboxTweenScale.cachedTransform.localScale = m_textboxTweenScale.from;
                        m_textboxTweenScale.PlayForward();
                    }
                }
            }
        }

        if (m_tutorialBoxObject)
        {
            m_tutorialBoxObject.SetActive(data.type == TutorialData.Type.TutorialBox);
        }
        
        if (m_nextObject)
        {
            m_nextObject.SetActive(data.type == TutorialData.Type.Text);
        }

        // Battle-stage hooks by id: start unless the id is 12 or 19, end on 20 or 37 (so those ids
        // start and then end), and show the HP potion icon on 15.
        if (TutorialManager.Instance.CurrentTutorialID != 19
            && TutorialManager.Instance.CurrentTutorialID != 12)
        {
            Lorneren.BattleStage.Instance.Tutorial_StartTutorial();
        }

        if (TutorialManager.Instance.CurrentTutorialID == 20 || TutorialManager.Instance.CurrentTutorialID == 37)
        {
            Lorneren.BattleStage.Instance.Tutorial_EndTutorial();
        }

        if (TutorialManager.Instance.CurrentTutorialID == 15)
        {
            Lorneren.BattleStage.Instance.Tutorial_ShowHPPotionIcon();
        }
    }

    public void SetTutorial(TutorialData data)
    {
        // Stored before the coroutine's delay, so onClickEmpty already judges taps by the new
        // step's type.
        m_tutorialData = data;
        StartCoroutine(setTutorial(data));
    }
    
    public void Next()
    {
        // Clears the current step's visuals; the description object is not hidden here.
        HideGuide();
        HideText();
        HideGain();

        // Next reads the current id and does not change it; the cases that move the tutorial
        // forward call CompleteTutorial before calling Next.
        if (TutorialManager.END_TUTORIAL_ID == TutorialManager.Instance.CurrentTutorialID)
        {
            // When the completion popup closes, the battle tutorial ends and attendance is
            // requested, and GameLayer checks attendance in that request's callback.
            PopupUI.ShowPopup(PopupType.TutorialCompletePopup).onDestoryCallback = delegate ()
            {
                Debug.Log("on Destory TutorialCompletePopup");
                Lorneren.BattleStage.Instance.Tutorial_EndTutorial();
                DDUser.Instance.GetAttend(delegate (bool success)
                {
                    UI_Singleton<GameLayer>.Instance.CheckAttendance();
                });
            };
            TutorialManager.Instance.HideTutorialPopup();
            // Reports a first-time event named TutorialComplete through the analytics plugin.
            IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("TutorialComplete");
            SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "get_rare_item", false);
        }
        else
        {
            var data = TutorialTable.GetData(TutorialManager.Instance.CurrentTutorialID);
            // If the table has no row for the id, no new step is shown and the popup stays with
            // its guide, text and gain frame hidden.
            if (data)
            {
                SetTutorial(data);
            }
        }
    }

    public void ShowGuide()
    {
        if (m_guideObject)
        {
            m_guideObject.SetActive(true);
        }
    }

    public void HideGuide()
    {
        if (m_guideObject)
        {
            m_guideObject.SetActive(false);
        }
    }

    public void HideText()
    {
        if (m_textBoxObject)
        {
            m_textBoxObject.SetActive(false);
        }
    }

    public void ShowGain()
    {
        if (m_gainObject)
        {
            m_gainObject.SetActive(true);
        }
    }

    public void HideGain()
    {
        if (m_gainObject)
        {
            m_gainObject.SetActive(false);
        }
    }

    void OpenTutorialBoxEffect()
    {
        if (m_tutorialBoxSpine)
        {
            m_tutorialBoxSpine.Initialize(true);
            m_tutorialBoxSpine.state.SetAnimation(0, "open", false);
            // State_Complete calls Next when the open animation finishes, so the next step appears
            // only after the box has opened.
            m_tutorialBoxSpine.state.Complete += State_Complete;
        }
        HideGuide();
        HideText();
        HideGain();
    }

    void State_Complete(Spine.TrackEntry trackEntry)
    {
        Next();
    }

    public void onClick()
    {
        // Blocks taps while an enchant request started below is pending.
        if (!validTouch) return;

        HideGuide();
        Debug.Log("onClick");
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        // Cases are TutorialManager ids; each performs the action the step points at, and many
        // then complete the tutorial and call Next.
        switch (TutorialManager.Instance.CurrentTutorialID)
        {
            //튜토리얼 31. 인벤토리 여행의 기억 소비
            case 29:
                m_popup = UI_Singleton<InventoryUI>.Instance.ShowDetailPopup();
                TutorialManager.Instance.CompleteTutorial();
                Next();
                break;

            case 30:
                // Needs the detail popup saved by id 29; without it the tap does nothing and the
                // step stays.
                if (m_popup)
                {
                    var itemDetailInfoPopup = m_popup as ItemDetailInfoPopup;
                    if (itemDetailInfoPopup)
                    {
                        itemDetailInfoPopup.onClickAllUse();
                    }
                    TutorialManager.Instance.CompleteTutorial();
                    Next();
                }
                break;

            //튜토리얼 32. 비어있는 3칸
            case 31:
                // Next runs only after the asynchronous call returns, and the inventory selection
                // is released afterwards; this case does not call CompleteTutorial.
                DDUser.Instance.SetEmptyDispositionDragons(delegate ()
                {
                    Next();

                    //이후에 이 포지션으로 특수 지도 행동 유도
                    UI_Singleton<InventoryUI>.Instance.ReleaseSelectInventoryCell();

                });
                break;
				
            //튜토리얼 35. 인벤토리 특수 지도 소비
            case 34:
            case 41:
                if (UI_Singleton<StageUI>.Instance.m_dropDownMenu)
                {
                    UI_Singleton<StageUI>.Instance.m_dropDownMenu.ShowUI();
                }
                TutorialManager.Instance.CompleteTutorial();
                Next();
                break;

            //튜토리얼 36. 조우 스테이지 드랍다운
            case 35:
                if (UI_Singleton<StageUI>.Instance.m_dropDownMenu)
                {
                    var data = StageTable.GetData(6);
                    UI_Singleton<StageUI>.Instance.m_dropDownMenu.selectButton(6, data.descript);
                }
                TutorialManager.Instance.CompleteTutorial();
                Next();
                break;

            //튜토리얼 37. 마지막 난관
            case 36:
                // Enters the colosseum without calling Next or CompleteTutorial.
                UI_Singleton<StageUI>.Instance.EnterColosseum();
                break;

            //튜토리얼 40. 콜로세움 매치 시작
            case 37:
                if (UI_Singleton<PvpUI>.Instance.MenuPopup)
                {
                    UI_Singleton<PvpUI>.Instance.MenuPopup.onClickRandomMatch();
                }
                break;

            //튜토리얼 43. 필드 탐색 튜토리얼 끝
            case 39:
                PopupUI.HideAllPopup();
                TutorialManager.Instance.CompleteTutorial();
                Next();
                break;

                //튜토리얼 42. 승리 후 나머지
            case 42:
                // Selects stage 1 in the drop-down and closes it, without calling Next.
                if (UI_Singleton<StageUI>.Instance.m_dropDownMenu)
                {
                    var data = StageTable.GetData(1);
                    UI_Singleton<StageUI>.Instance.m_dropDownMenu.selectButton(1, data.descript);
                    UI_Singleton<StageUI>.Instance.m_dropDownMenu.Hide();
                }
                break;

            //튜토리얼 보급상자
            case 1:
                if (m_selectInventoryCell)
                {
                    // The box opens in Use's callback, which plays the open animation that leads
                    // to Next; the selection is released right after Use is called.
                    m_selectInventoryCell.Use(delegate (bool success)
                    {
                        OpenTutorialBoxEffect();
                        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, "get_droptem");
                    });
                    UI_Singleton<InventoryUI>.Instance.ReleaseSelectInventoryCell();
                }
                break;

            //튜토리얼 점의 신수 소비
            //튜토리얼 대지의 신수 소비
            //튜토리얼 붕괴된 대지의 신수 소비
            //튜토리얼 초급 HP 포션 소비
            //튜토리얼 초급 공격력 포션 소비
            case 2:
            case 5:
            case 11:
            case 15:
            case 18:
                if (m_selectInventoryCell)
                {
                    //스폰 전 페르소나 죽은것 처리
                    if (TutorialManager.Instance.CurrentTutorialID == 11)
                    {
                        if (m_selectInventoryCell.Data.Unit)
                        {
                            m_selectInventoryCell.Data.Unit.CurrentHP = m_selectInventoryCell.Data.Unit.HP;
                        }
                    }

                    m_selectInventoryCell.Use(delegate (bool success)
                    {
                        // The callback rereads the current id when Use finishes: 12 ends the
                        // battle tutorial without Next, 15 fires the HP potion hook then
                        // completes, 18 completes, and any other id just calls Next.
                        if (TutorialManager.Instance.CurrentTutorialID == 12)
                        {
                            HideGuide();
                            HideText();
                            HideGain();
                            UI_Singleton<InventoryUI>.Instance.ReleaseSelectInventoryCell();
                            Lorneren.BattleStage.Instance.Tutorial_EndTutorial();
                        }
                        else if (TutorialManager.Instance.CurrentTutorialID == 15)
                        {
                            UI_Singleton<InventoryUI>.Instance.ReleaseSelectInventoryCell();
                            Lorneren.BattleStage.Instance.Tutorial_HPPotionUse();
                            TutorialManager.Instance.CompleteTutorial();
                            Next();
                        }
                        else if (TutorialManager.Instance.CurrentTutorialID == 18)
                        {
                            UI_Singleton<InventoryUI>.Instance.ReleaseSelectInventoryCell();
                            TutorialManager.Instance.CompleteTutorial();
                            Next();
                        }
                        else
                        {
                            Next();
                        }
                    });
                }
                break;

            //튜토리얼 17,23 다음
            case 17:
            case 23:
                if(m_selectInventoryCell)
                {
                    // Selects the stored cell again and moves on in the selection callback.
                    UI_Singleton<InventoryUI>.Instance.onSelectCell(m_selectInventoryCell, delegate (bool success)
                    {
                        Next();
                    });
                }
                break;

            //튜토리얼 16. 초급 HP 포션 선택
            //튜토리얼 22. 초급 공격력 포션 선택
            case 16:
            case 22:
                if (m_selectQuickSlotCell)
                {
                    UI_Singleton<QuickSlotUI>.Instance.onSelectQuickSlotCell(m_selectQuickSlotCell);
                    TutorialManager.Instance.CompleteTutorial();
                    Next();
                }
                break;

            //튜토리얼 3. 인벤토리 신수 강화
            //튜토리얼 6. 인벤토리 대지 신수 강화
            case 3:
            case 6:
                if (m_selectInventoryCell && m_selectInventoryCell.Data && m_selectInventoryCell.Data.Unit)
                {
                    // Opens the enchant popup for the selected unit and keeps it for ids 4 and 7
                    // to 10; the step completes even when no popup could be opened.
                    var popupData = new DragonEnchantPopupData(m_selectInventoryCell.Data.Unit, null);
                    m_popup = PopupUI.ShowPopup(PopupType.DragonEnchantPopup, popupData);
                }
                TutorialManager.Instance.CompleteTutorial();
                Next();
                break;


                
            case 4: //튜토리얼 강화
            case 7: //튜토리얼 타락의 혼 소비
            case 8: //튜토리얼 붕괴된 대지의 혼 소비
            case 9: //튜토리얼 깨진 검은 구체 소비
            case 10://튜토리얼 4차 각성 시작
                if (validTouch)
                {
                    if (m_popup)
                    {
                        // Cleared before the enchant request and set back in its callback.
                        validTouch = false;
                        var enchantPopup = m_popup.GetComponent<DragonEnchantPopup>();
                        if (enchantPopup)
                        {
                            enchantPopup.onEnchant(delegate (bool success)
                            {
                                validTouch = true;
                                
                                // Only when the id is 5 or 11 at callback time are the enchant
                                // popup closed and the inventory selection released; Next runs in
                                // every case.
                                if (TutorialManager.Instance.CurrentTutorialID == 5 || TutorialManager.Instance.CurrentTutorialID == 11)
                                {
                                    enchantPopup.HideUI();
                                    UI_Singleton<InventoryUI>.Instance.ReleaseSelectInventoryCell();
                                }
                                Next();
                            });
                        }
                    }
                }
                break;

            default:
                // Ids without a case simply call Next.
                Next();
                break;
        }
    }

    public void onClickEmpty()
    {
        Debug.Log("onClickEmpty");
        //인벤토리 보상 or 지도, 대화 터치시 튜토리얼 완료
        if ((m_tutorialData.type == TutorialData.Type.GainFrame || m_tutorialData.type == TutorialData.Type.Text || m_tutorialData.type == TutorialData.Type.DescPopup))
        {
            SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
            TutorialManager.Instance.CompleteTutorial();
            Next();
        }
    }
}
