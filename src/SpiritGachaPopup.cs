/*
 * Lists spirit draw options as buttons, each priced from the gacha table, and runs a draw when the
 * player can pay. onClickButton finds the tapped button's id. If the player is short of that
 * currency it offers the shop; otherwise it calls draw, which locks all buttons, posts the request
 * and collects the spirits the response names. A ready effect chosen from the id plays, and on its
 * end event the gained spirits are shown, prices are refreshed and the buttons unlock.
 */
using System;
using System.Collections.Generic;

public class SpiritGachaPopup : PopupUI
{
    public dhUIButton[] m_buttons = null;
    public Spine.Unity.SkeletonAnimation[] m_readyEffects = null;
    public Spine.Unity.SkeletonAnimation m_fireSpine = null;
    public UIPanel m_frontPanel;

    /// <summary>
    /// Draw ids matched to m_buttons by index. Refresh and onClickButton read m_buttonIds[i] for
    /// each button, so there must be at least as many ids as buttons.
    /// </summary>
    int[] m_buttonIds = new int[] { 1, 2, 3, 4 };

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        Util.SetSpineDepth(m_fireSpine, LowDepth + 1);
        if (m_frontPanel)
        {
            // The front panel sits above the fire spine but below the ready effects.
            m_frontPanel.sortingOrder = LowDepth + 2;
            m_frontPanel.depth = LowDepth + 2;
        }
        for (int i = 0; i < m_readyEffects.Length; i++)
        {
            Util.SetSpineDepth(m_readyEffects[i], LowDepth + 5);
        }
        Refresh();

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public override void Refresh()
    {
        base.Refresh();
        for (int i = 0; i < m_buttons.Length; i++)
        {
            SpiritGachaData sg = SpiritGachaTable.GetData(m_buttonIds[i]);
            // Each button shows its price, and its value is enabled only when the player's balance
            // in that price type reaches it.
            m_buttons[i].SetValue(string.Format("{0}", sg.price));
            m_buttons[i].ValueEnabled = Wealth.Instance.GetWealth(sg.priceType) >= sg.price;
        }
    }
    
    private void Lock(bool b)
    {
        for (int i = 0; i < m_buttons.Length; i++)
        {
            m_buttons[i].SetLock(b);
        }
    }

    private void draw(int id)
    {
        // All buttons stay locked until the ready animation raises its "end" event; if no effect
        // plays they are unlocked once the response is handled.
        Lock(true);
        DDUser.Instance.SynchronizationPost(Config.URL_SOUL_DRAW, new Dictionary<string, object>() { { "slotMachineId", id } }, (DDWWW.HttpStatus httpStatus, JSONObject data) =>
        {
            bool played = false;
            if( data.GetInt("success") == 1)
            {
                // 결과 가져왔을 때 액션
                JSONObject result = data.GetJSONObject("result");
                if (result != null && result.Get("inventorys") != null)
                {
                    // Each entry of type Spirit is looked up locally by hasSoulId; entries with no
                    // type, or not found, are skipped.
                    List<JSONObject> jsons = result.GetJSONList("inventorys");
                    List<Spirit> spirits = new List<Spirit>();
                    for (int i = 0; i < jsons.Count; i++)
                    {
                        if (jsons[i].Get("type") != null)
                        {
                            InventoryObject.Type type = InventoryObject.ParseType(jsons[i].GetString("type"));
                            if (type == InventoryObject.Type.Spirit)
                            {
                                InventoryData spirit = DDUser.Instance.GetInventoryData(InventoryObject.Type.Spirit, jsons[i].GetInt("hasSoulId"));
                                if (spirit)
                                {
                                    spirits.Add(spirit.Spirit);
                                }
                            }
                        }
                    }
                    SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "spirit_ready", false);
                    // Two ids share one effect: ids 1 and 2 give 0 and ids 3 and 4 give 1, because
                    // (id - 1) / 2 is truncated.
                    int id_ = (int)((id - 1) / 2.0f);
                    if(id_ < m_readyEffects.Length)
                    {
                        Spine.Unity.SkeletonAnimation ske = m_readyEffects[id_];
                        if (ske)
                        {
                            played = true;
                            ske.Initialize(true);
                            ske.state.SetAnimation(0, "animation", false);
                            ske.state.Event += (trackEntry, e) =>
                            {
                                // Only the event named end finishes the draw; other events from
                                // the animation are ignored.
                                if (e.ToString().Equals("end"))
                                {
                                    GainSpiritGachaPopupData data2 = new GainSpiritGachaPopupData(spirits);
                                    PopupUI.ShowPopup(PopupType.GainSpiritGachaPopup, data2, null, null);

                                    Refresh();
                                    Lock(false);
                                }
                            };
                        }
                    }
                }
            }
            // Covers a failed response, a missing result, or no effect to play, so the buttons
            // don't stay locked in those cases.
            if (!played)
            {
                Lock(false);
            }
        }, true);
    }

    public void onClickButton(dhUIButton button)
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        for (int i = 0; i < m_buttons.Length; i++)
        {
            // The tapped button is matched by reference, and the loop stops at the first match.
            if (m_buttons[i] == button)
            {
                int id = m_buttonIds[i];
                SpiritGachaData sg = SpiritGachaTable.GetData(id);
                if (sg)
                {
                    // 재화 부족
                    if (sg.price > Wealth.Instance.GetWealth(sg.priceType))
                    {
                        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_fail.ToString());
                        // A priceType of 0 selects the gold message and gold shop tab; any other
                        // value selects the diamond ones.
                        CommonConfirmPopupData data = new CommonConfirmPopupData(LangPack.Get("Notice"), ((int)sg.priceType == 0) ? LangPack.Get("LackGoldDesc") : LangPack.Get("LackDiaDesc"), LangPack.Get("GotoShop"), LangPack.Get("Cancel"), CommonConfirmPopup.Type.YesNo);
                        PopupUI.ShowPopup(PopupType.CommonConfirmPopup, data, () =>
                        {
                            ShopPopupData shopData = new ShopPopupData( ((int)sg.priceType == 0) ? ShopPopup.ShopTabMenu.Gold : ShopPopup.ShopTabMenu.Dia );
                            DDUser.ShowShopPopup(shopData, null, () =>
                            {
                                // Closing the shop refreshes prices and enabled states.
                                Refresh();
                            });
                        }, null);
                    }
                    else
                    {
                        draw(id);
                    }
                }
                break;
            }
        }
    }

    public void onClickInfo()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        // Opens the help popup with no data.
        PopupUI.ShowPopup(PopupType.SpiritHelpPopup, null, null, null);
    }
}
