/*
 * Shows the cost and odds of a dragon's next enchant level and runs the enchant request, then
 * plays an animated success, fail or destroy result. SetPopupInfo sets the sprites and sorting
 * orders and loads the ad row, then calls Refresh. Refresh recomputes every label and the
 * m_lackGold and m_lackScroll flags, which onClickEnchant reads to choose between opening the shop
 * and calling onEnchant. onEnchant snapshots the dragon's stats, sends the request and hands the
 * result to showEnchantEffect. That method waits for a Spine event, then schedules Refresh and
 * showStatEffect; showStatEffect compares the snapshot with the new stats to highlight what
 * changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SA.Common.Pattern;
using Spine.Unity;

public class DragonEnchantPopup : PopupUI
{
    /// <summary>
    /// Shared stat panel; Refresh re-shows it for the current dragon, and showStatEffect recolours
    /// the rows that changed.
    /// </summary>
    public DragonInfoUI m_dragonInfoUI;

    public UISprite m_enchantEffectSprite;
    public UISprite m_enchantEffectOnSprite;

    public UILabel m_enchantScrollLabel;
    public UILabel m_enchantRateLabel;
    public UILabel m_enchantDescLabel;
    public UILabel m_priceLabel;

    public TweenAlpha m_enchantEffectTweenAlpha;

    public AlignTools m_priceAlignTools;

    public SkeletonAnimation m_enchantScrollSpine;

    public SkeletonAnimation m_enchantScrollEffectSpine;
    public SkeletonAnimation m_enchantScrollEffectSpine2;
    public SkeletonAnimation m_enchantFailEffectSpine;
    public SkeletonAnimation m_enchant10EffectSpine;
    public SkeletonAnimation m_ghostSpine;

    public SkeletonAnimation[] m_statEffectSpines;

    public BoxCollider2D m_enchantButtonCollider;
    public GameObject m_enchantButtonObject;
    public GameObject m_enchantOffButtonObject;
    public GameObject m_enchantInfoObject;
    public GameObject m_maxDescObject;

    public UIPanel m_infoPanel;

    [Header("AD")]
    public SkeletonAnimation m_adEffectSpine;
    public GameObject m_adOnObject;
    public GameObject m_adOffObject;
    public UILabel[] m_adRateLabels;
    public UILabel m_adOffCountLabel;

    /// <summary>
    /// Ad row for the dragon enchant ad id, loaded in SetPopupInfo; it supplies the bonus percent
    /// (RewardId[0]) and the daily limit (limitCount).
    /// </summary>
    private AdvertisementData m_adData = null;

    /// <summary>
    /// Holds the dragon being enchanted; the destroy result sets its dragon to null, which switches
    /// Refresh to the empty layout.
    /// </summary>
    private DragonEnchantPopupData m_popupData = null;

    /// <summary>
    /// Set by Refresh and read by onClickEnchant; m_lackScroll is only set when gold is enough, so
    /// a gold shortage always takes priority.
    /// </summary>
    private bool m_lackGold = false;
    private bool m_lackScroll = false;

    /// <summary>
    /// Stat values taken just before the enchant request, stored in DragonStatus order from HP up
    /// to Max, so the list can be indexed by (int)status.
    /// </summary>
    private List<float> preUnitStats = new List<float>();

    [Header("Particle")]
    public GameObject m_particleObject;
    public ParticleSystem m_particle;
    public ParticleSystem m_destroyParticle;

    /// <summary>
    /// Sorting orders for these are set lazily, once, on the first showEnchantEffect call (guarded
    /// by isInitDepth).
    /// </summary>
    public ParticleSystems[] m_particleSystems;

    private bool isInitDepth = false;

    /// <summary>
    /// Stacks the Spine layers above the popup's LowDepth. The scroll is at +1, the info panel at
    /// +2, the two scroll effects at +3 and +4, and all result, stat and ad effects at +5, so each
    /// result effect draws over the scroll animation.
    /// </summary>
    public override void SetPopupInfo(PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
    {
        m_popupData = popupData as DragonEnchantPopupData;

        // Sprite names are built from the lower-cased element name, e.g. an element named Fire
        // gives "attribute_fire_off" and "attribute_fire_on".
        if (m_popupData)
        {
            if (m_enchantEffectSprite)
            {
                m_enchantEffectSprite.spriteName = string.Format("attribute_{0}_off", m_popupData.dragon.UnitData.Elemental.ToString().ToLower());
            }

            if (m_enchantEffectOnSprite)
            {
                m_enchantEffectOnSprite.spriteName = string.Format("attribute_{0}_on", m_popupData.dragon.UnitData.Elemental.ToString().ToLower());
            }
        }

        if (m_enchantScrollSpine)
        {
            MeshRenderer meshRenderer = m_enchantScrollSpine.GetComponent<MeshRenderer>();

            if (meshRenderer)
            {
                meshRenderer.sortingOrder = LowDepth + 1;
            }
        }

        if (m_infoPanel)
        {
            m_infoPanel.sortingOrder = LowDepth + 2;
        }

        if (m_enchantScrollEffectSpine)
        {
            MeshRenderer meshRenderer = m_enchantScrollEffectSpine.GetComponent<MeshRenderer>();

            if (meshRenderer)
            {
                meshRenderer.sortingOrder = LowDepth + 3;
            }
        }

        if (m_enchantScrollEffectSpine2)
        {
            MeshRenderer meshRenderer = m_enchantScrollEffectSpine2.GetComponent<MeshRenderer>();

            if (meshRenderer)
            {
                meshRenderer.sortingOrder = LowDepth + 4;
            }
        }

        if (m_enchantFailEffectSpine)
        {
            MeshRenderer meshRenderer = m_enchantFailEffectSpine.GetComponent<MeshRenderer>();

            if (meshRenderer)
            {
                meshRenderer.sortingOrder = LowDepth + 5;
            }
        }

        Util.SetSpineDepth(m_enchant10EffectSpine, LowDepth + 5);

        if (m_ghostSpine)
        {
            MeshRenderer meshRenderer = m_ghostSpine.GetComponent<MeshRenderer>();

            if (meshRenderer)
            {
                meshRenderer.sortingOrder = LowDepth + 5;
            }
        }

        // Each stat effect spine is read here without a null check on the array element, so every
        // slot of m_statEffectSpines must be assigned in the scene.
        for (int i = 0; i < m_statEffectSpines.Length; ++i)
        {
            MeshRenderer meshRenderer = m_statEffectSpines[i].GetComponent<MeshRenderer>();

            if (meshRenderer)
            {
                meshRenderer.sortingOrder = LowDepth + 5;
            }
        }

        Util.SetSpineDepth(m_adEffectSpine, LowDepth + 5);


        m_adData = AdvertisementTable.GetData(Config.ADVERTISEMENT_DRAGON_ENCHANT_ID);

        // The same bonus text is written to every ad rate label; nothing is written when the row
        // or its RewardId is missing.
        if (m_adData && m_adData.RewardId != null)
        {
            for (int i = 0; i < m_adRateLabels.Length; ++i)
            {
                m_adRateLabels[i].text = string.Format(LangPack.Get("AdvertisementRateEnchant"), m_adData.RewardId[0]);
            }
        }

        // Refresh runs before base.SetPopupInfo, so the labels are filled before the base popup
        // logic runs.
        Refresh();

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    /// <summary>
    /// Rebuilds the whole view from the current dragon, inventory, wealth and ad-view state; it is
    /// safe to call repeatedly and is called after shop visits, ad views and enchant results.
    /// </summary>
    public override void Refresh()
    {
        base.Refresh();

        // True only when the ad bonus text is appended to the rate label; it drives the ad effect
        // spine at the end.
        bool adOn = false;

        if (m_popupData)
        {
            if (m_dragonInfoUI)
            {
                m_dragonInfoUI.Show(m_popupData.dragon, LowDepth);
            }

            m_lackGold = false;
            m_lackScroll = false;

            bool btnEnabled = false;
            bool isMaxEnchant = false;

            int itemCount = DDUser.Instance.GetInventoryDataCount(InventoryObject.Type.Item, ItemType.Enchant);

            if (m_popupData.dragon)
            {
                // Looks up the row for the next level (enchant + 1), so a dragon at +3 shows the
                // cost and rate of reaching +4. If no row exists (e.g. past the table's end), the
                // labels keep their previous text.
                DragonEnchantData enchantData = DragonEnchantTable.GetData(m_popupData.dragon.enchant + 1, m_popupData.dragon.UnitData.enchantType);

                if (enchantData)
                {
                    if (m_enchantScrollLabel)
                    {
                        // The scroll count is red when short and cyan otherwise, e.g. 2 scrolls
                        // against 3 required shows "(2/3)" in red.
                        m_enchantScrollLabel.text = string.Format((itemCount < enchantData.EnchantScroll) ? "([e33131]{0}[-]/{1})" : "([78e5ff]{0}[-]/{1})", itemCount, enchantData.EnchantScroll);
                    }

                    if (m_enchantScrollSpine)
                    {
                        m_enchantScrollSpine.Initialize(true);
                        m_enchantScrollSpine.state.SetAnimation(0, (enchantData.EnchantScroll > itemCount) ? "none" : "idle", true);
                    }

                    if (m_enchantRateLabel)
                    {
                        Buff enchantBuff = DDUser.Instance.BuffPool.GetBuff(BuffType.Enchant);

                        // The localized format receives the base rate and, only when an enchant
                        // buff exists, the buff value formatted with up to two decimals.
                        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(string.Format(LangPack.Get(enchantBuff ? "EnchantSuccessRateBuff" : "EnchantSuccessRate"), enchantData.EnchantRate, enchantBuff ? enchantBuff.value.ToString("0.##") : string.Empty));

                        float enchantRatePercent = enchantData.EnchantRate;

                        if (enchantBuff != null)
                        {
                            enchantRatePercent += enchantBuff.value;
                        }

                        // The ad bonus is appended only when the combined rate is below 100 and an
                        // ad view and a rate-up ticket are both on record. For example, a 60 rate
                        // with a 10 buff gives 70, so "+ N%" is shown; a 95 rate with a 10 buff
                        // gives 105, so it is not.
                        if (100.0f > enchantRatePercent &&
                            DDUser.Instance.Advertisements.ContainsKey(Config.ADVERTISEMENT_DRAGON_ENCHANT_ID) &&
                            0 < DDUser.Instance.Advertisements[Config.ADVERTISEMENT_DRAGON_ENCHANT_ID].viewCount &&
                            0 < Wealth.Instance.enchantRateUpTicket &&
                            m_adData &&
                            m_adData.RewardId != null)
                        {
                            adOn = true;

                            stringBuilder.Append(string.Format(" [21FF31FF]+ {0}%[-]", m_adData.RewardId[0]));
                        }

                        m_enchantRateLabel.text = stringBuilder.ToString();
                    }

                    if (m_priceLabel)
                    {
                        m_priceLabel.text = string.Format("{0}", enchantData.Price);
                    }

                    if (m_priceAlignTools)
                    {
                        m_priceAlignTools.SetAllign();
                    }

                    // Only a gold shortage turns the price red; a scroll shortage is shown through
                    // the scroll label colour instead.
                    Color priceColor = Color.white;

                    if (enchantData.Price > Wealth.Instance.Gold)
                    {
                        m_lackGold = true;

                        priceColor = new Color(227f / 255f, 49f / 255f, 49f / 255f, 1f);
                    }
                    else if (itemCount < enchantData.EnchantScroll)
                    {
                        m_lackScroll = true;
                    }

                    if (m_priceLabel)
                    {
                        m_priceLabel.color = priceColor;
                    }
                }

                // Max level is decided from the unit's MaxEnchant even when no table row was
                // found; at max, the enchant button and info are swapped for the off button and
                // max text.
                isMaxEnchant = (m_popupData.dragon.UnitData.MaxEnchant <= m_popupData.dragon.enchant);

                // The collider is re-enabled whenever a dragon is present, which undoes the
                // disable done by onEnchant once the delayed Refresh runs.
                buttonEnabled(true);
            }
            else
            {
                // The no-dragon layout shows the inventory count against a fixed 1 and disables
                // the enchant button. This is reached after a destroy result, which also closes
                // and forgets the detail popup.
                if (m_enchantScrollLabel)
                {
                    m_enchantScrollLabel.text = string.Format((itemCount < 1) ? "([e33131]{0}[-]/{1})" : "([78e5ff]{0}[-]/{1})", itemCount, 1);
                }

                buttonEnabled(btnEnabled);

                if (m_enchantRateLabel)
                {
                    m_enchantRateLabel.text = "...";
                }

                if (m_popupData.dragonDetailInfoPopup)
                {
                    m_popupData.dragonDetailInfoPopup.HideUI();
                    m_popupData.dragonDetailInfoPopup = null;
                }
            }

            if (m_enchantButtonObject)
            {
                m_enchantButtonObject.SetActive(!isMaxEnchant);
            }

            if (m_enchantOffButtonObject)
            {
                m_enchantOffButtonObject.SetActive(isMaxEnchant);
            }

            if (m_enchantInfoObject)
            {
                m_enchantInfoObject.SetActive(!isMaxEnchant);
            }

            if (m_maxDescObject)
            {
                m_maxDescObject.SetActive(isMaxEnchant);
            }
        }
        
        // The ad section runs even with no popup data; count and limit stay 0 when the ad row or
        // the user's ad record is missing.
        int count = 0;
        int limitCount = 0;

        if (m_adData)
        {
            limitCount = m_adData.limitCount;
        }

        if (DDUser.Instance.Advertisements.ContainsKey(Config.ADVERTISEMENT_DRAGON_ENCHANT_ID))
        {
            Lorneren.Advertisement advertisement = DDUser.Instance.Advertisements[Config.ADVERTISEMENT_DRAGON_ENCHANT_ID];

            if (advertisement)
            {
                count = advertisement.viewCount;
            }
        }

        // The two ad objects are mutually exclusive while a dragon is present. The "on" object
        // needs views left and no held ticket, e.g. a limit of 3 with 1 view shows it, while 3
        // views shows the off object with "(3/3)".
        if (m_adOnObject)
        {
            m_adOnObject.SetActive(limitCount > count && 0 >= Wealth.Instance.enchantRateUpTicket && m_popupData && m_popupData.dragon);
        }

        if (m_adOffObject)
        {
            m_adOffObject.SetActive((limitCount <= count || 0 < Wealth.Instance.enchantRateUpTicket) && m_popupData && m_popupData.dragon);
        }

        if (m_adOffCountLabel)
        {
            m_adOffCountLabel.text = string.Format("({0}/{1})", count, limitCount);
        }

        if (m_adEffectSpine)
        {
            m_adEffectSpine.gameObject.SetActive(adOn);
        }
    }

    /// <summary>
    /// When this popup goes away, the detail popup it came from, if still referenced, gets a
    /// Refresh.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_popupData && m_popupData.dragonDetailInfoPopup)
        {
            m_popupData.dragonDetailInfoPopup.Refresh();
        }
    }

    void buttonEnabled(bool b)
    {
        if (m_enchantButtonCollider)
            m_enchantButtonCollider.enabled = b;
    }

    /// <summary>
    /// Returns the statuses whose current value differs from the snapshot in either direction, null
    /// when no snapshot was taken, or an empty list when the dragon is gone.
    /// </summary>
    List<DragonStatus> getIncrementStat()
    {
        if (0 >= preUnitStats.Count)
        {
            return null;
        }

        List<DragonStatus> statusList = new List<DragonStatus>();

        if (m_popupData && m_popupData.dragon)
        {
            Unit unit = m_popupData.dragon;

            for (DragonStatus status = DragonStatus.HP; status < DragonStatus.Max; ++status)
            {
                if (preUnitStats[(int)status] != unit.GetStat(status))
                {
                    statusList.Add(status);
                }
            }
        }

        return statusList;
    }

    EnchantSuccessType m_enchantSuccess;

    /// <summary>
    /// Marks changed stats in cyan after a success and red otherwise; per-stat effect spines only
    /// play on success. Each one is picked by the DragonStatus index, so m_statEffectSpines must
    /// follow the enum order.
    /// </summary>
    void showStatEffect()
    {
        List<DragonStatus> statusList = getIncrementStat();

        if (m_dragonInfoUI)
        {
            m_dragonInfoUI.SetStatColor(statusList, m_enchantSuccess == EnchantSuccessType.success ? new Color(120f / 255f, 229f / 255f, 1, 1) : new Color(1, 84f / 255f, 84f / 255f, 1));
        }


        if (m_enchantSuccess == EnchantSuccessType.success)
        {
            for (int i = 0; i < statusList.Count; ++i)
            {
                SkeletonAnimation statEffectSpine = m_statEffectSpines[(int)statusList[i]];

                if (statEffectSpine)
                {
                    statEffectSpine.gameObject.SetActive(true);

                    statEffectSpine.Initialize(true);
                    statEffectSpine.state.SetAnimation(0, "animation", false);
                }
            }
        }
    }

    /// <summary>
    /// Starts the scroll animation and defers every result visual until that Spine animation raises
    /// an event named "event"; the handler reads the outcome captured in the closure.
    /// </summary>
    void showEnchantEffect(EnchantSuccessType enchantSuccess)
    {
        if (false == isInitDepth)
        {
            isInitDepth = true;

            for (int i = 0; i < m_particleSystems.Length; ++i)
            {
                m_particleSystems[i].SetOrder(LowDepth + 2);
            }
        }

        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "reinforce_ready", false);

        if (m_enchantScrollEffectSpine)
        {
            m_enchantScrollEffectSpine.gameObject.SetActive(true);

            m_enchantScrollEffectSpine.Initialize(true);
            m_enchantScrollEffectSpine.state.SetAnimation(0, "animation", false);
            m_enchantScrollEffectSpine.state.Event += delegate (Spine.TrackEntry trackEntry, Spine.Event e)
            {
                // Inside the handler, the dragon's enchant level is read as it is when the event
                // fires. Level 10 gets its own sound and effect spine, other levels get the
                // particle burst, and level 4 also plays the "open" sound.
                if (e.ToString().Equals("event"))
                {
                    if (enchantSuccess == EnchantSuccessType.success)
                    {
                        if (4 == m_popupData.dragon.enchant)
                        {
                            SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "open", false);
                        }

                        if (10 == m_popupData.dragon.enchant)
                        {
                            SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "reinforce_success_10", false);

                            if (m_enchant10EffectSpine)
                            {
                                m_enchant10EffectSpine.gameObject.SetActive(true);
                                m_enchant10EffectSpine.state.SetAnimation(0, "animation", false);
                            }
                        }
                        else
                        {
                            SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "reinforce_success", false);

                            if (m_particleObject)
                            {
                                m_particleObject.SetActive(true);
                            }

                            if (m_particle)
                            {
                                m_particle.Play();
                            }
                        }


                        if (m_enchantEffectTweenAlpha)
                        {
                            m_enchantEffectTweenAlpha.PlayForward();
                        }

                        // After 1.2 s, hideEnchantEffect fades the highlight back and fires the
                        // finished callback; Invoke finds methods by their string names, so
                        // renaming these methods silently breaks the calls.
                        Invoke("hideEnchantEffect", 1.2f);

                        if (m_enchantScrollEffectSpine2)
                        {
                            m_enchantScrollEffectSpine2.gameObject.SetActive(true);

                            m_enchantScrollEffectSpine2.timeScale = 2.0f;
                            m_enchantScrollEffectSpine2.Initialize(true);
                            m_enchantScrollEffectSpine2.state.SetAnimation(0, "animation", false);
                        }

                        // The chat notice uses m_memoryEnchant, the target level captured in
                        // onEnchant, not the dragon's level read at this moment.
                        UI_Singleton<ChatUI>.Instance.AddLocal(string.Format(LangPack.Get("NoticeSelfEnchantSuccess"), m_popupData.dragon.UnitData.ChatColor, m_popupData.dragon.UnitData.name, m_memoryEnchant));

                        // The 0.3 s delay lets the result effect start before the labels and stat
                        // colours change.
                        Invoke("Refresh", 0.3f);
                        Invoke("showStatEffect", 0.3f);
                    }
                    else if (EnchantSuccessType.fail == enchantSuccess)
                    {
                        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "reinforce_fail", false);

                        if (m_enchantFailEffectSpine)
                        {
                            m_enchantFailEffectSpine.gameObject.SetActive(true);

                            m_enchantFailEffectSpine.Initialize(true);
                            m_enchantFailEffectSpine.state.SetAnimation(0, "animation", false);
                        }

                        // On a fail, the highlight is reversed and the finished callback fires at
                        // once, with no 1.2 s wait.
                        hideEnchantEffect();
                        Invoke("Refresh", 0.3f);
                        Invoke("showStatEffect", 0.3f);

                        UI_Singleton<ChatUI>.Instance.AddLocal(string.Format(LangPack.Get("NoticeSelfEnchantFail"), m_popupData.dragon.UnitData.ChatColor, m_popupData.dragon.UnitData.name, m_memoryEnchant));
                    }
                    else if (EnchantSuccessType.destroy == enchantSuccess)
                    {
                        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "reinforce_extinct", false);

                        if (m_destroyParticle)
                        {
                            m_destroyParticle.gameObject.SetActive(true);
                            m_destroyParticle.Play();
                        }

                        if (m_ghostSpine)
                        {
                            m_ghostSpine.gameObject.SetActive(true);

                            m_ghostSpine.Initialize(true);
                            m_ghostSpine.state.SetAnimation(0, "animation", false);
                            // On a destroy, the finished callback fires when the ghost animation
                            // completes. It is only hooked up when m_ghostSpine exists.
                            m_ghostSpine.state.Complete += delegate (Spine.TrackEntry entry)
                            {
                                if (m_finishedCallback != null)
                                {
                                    m_finishedCallback(true);
                                }
                            };
                        }

                        UI_Singleton<ChatUI>.Instance.AddLocal(string.Format(LangPack.Get("NoticeSelfEnchantFail"), m_popupData.dragon.UnitData.ChatColor, m_popupData.dragon.UnitData.name, m_memoryEnchant));
                        // Clearing the dragon before Refresh makes it take the no-dragon branch,
                        // which disables the button and sets the rate label to "...".
                        m_popupData.dragon = null;
                        Refresh();

                        if (m_popupData.dragonDetailInfoPopup)
                        {
                            m_popupData.dragonDetailInfoPopup.HideUI();
                        }
                    }
                }
            };
        }
    }

    /// <summary>
    /// Closes an enchant result; it is called directly on a fail and by Invoke 1.2 s after a
    /// success.
    /// </summary>
    void hideEnchantEffect()
    {
        if (m_enchantEffectTweenAlpha)
        {
            m_enchantEffectTweenAlpha.PlayReverse();
        }

        if (m_finishedCallback != null)
        {
            m_finishedCallback(true);
        }
    }


    /// <summary>
    /// Set by onEnchant; onClickEnchant passes null, so the result paths check it before calling.
    /// </summary>
    Action<bool> m_finishedCallback = null;

    int m_memoryEnchant = 0;

    /// <summary>
    /// Checks only gold against the next level's price before sending. Every early exit and every
    /// failed response reports false through finishedCallback. On a parsed result, the outcome goes
    /// to showEnchantEffect, and the success paths report completion later through
    /// m_finishedCallback.
    /// </summary>
    public void onEnchant(Action<bool> finishedCallback)
    {
        m_finishedCallback = finishedCallback;

        if (m_popupData && m_popupData.dragon)
        {
            // This lookup passes the same enchantType as Refresh, so the price checked here comes
            // from the same row as the one shown.
            DragonEnchantData enchantData = DragonEnchantTable.GetData(m_popupData.dragon.enchant + 1, m_popupData.dragon.UnitData.enchantType);

            if (enchantData)
            {
                if (Wealth.Instance.Gold >= enchantData.Price)
                {
                    // The snapshot must be taken before the request so showStatEffect can compare
                    // it with the values after the response.
                    preUnitStats.Clear();

                    for (DragonStatus status = DragonStatus.HP; status < DragonStatus.Max; ++status)
                    {
                        preUnitStats.Add(m_popupData.dragon.GetStat(status));
                    }

                    // Disabling the collider blocks a second request while this one is pending;
                    // the next Refresh with a dragon re-enables it.
                    buttonEnabled(false);

                    m_memoryEnchant = (m_popupData.dragon.enchant + 1);

                    m_popupData.dragon.onEnchant(delegate (JSONObject data)
                    {
                        if (1 == data.GetInt("success"))
                        {
                            JSONObject result = data.GetJSONObject("result");

                            if (result != null)
                            {
                                // The server's integer is cast straight to EnchantSuccessType, and
                                // the value is also stored for showStatEffect, which runs later by
                                // Invoke.
                                EnchantSuccessType enchantSuccess = (EnchantSuccessType)result.GetInt("enchantSuccess");

                                m_enchantSuccess = enchantSuccess;

                                showEnchantEffect(enchantSuccess);

                                JSONObject rewardItemJson = result.GetJSONObject("rewardItem");

                                // A rewardItem entry in the result shows a reward popup 1.5 s
                                // after the effect starts.
                                if (rewardItemJson != null)
                                {
                                    StartCoroutine(showEnchantFailAlert(1.5f, rewardItemJson));
                                }
                            }
                            else
                            {
                                if (finishedCallback != null)
                                {
                                    finishedCallback(false);
                                }
                            }

                            // Player power is updated and the local dragon data is saved after
                            // every response; the save also runs when the request fails.
                            UI_Singleton<GameLayer>.Instance.PlayerUI.UpdatePower();
                        }
                        else
                        {
                            if (finishedCallback != null)
                            {
                                finishedCallback(false);
                            }
                        }

                        DDUser.Instance.SaveLocalDispositionDragonData();
                    });
                }
                else
                {
                    Debug.Log("Lack Gold");

                    if (finishedCallback != null)
                    {
                        finishedCallback(false);
                    }
                }
            }
            else
            {
                if (finishedCallback != null)
                {
                    finishedCallback(false);
                }
            }
        }
        else
        {
            if (finishedCallback != null)
            {
                finishedCallback(false);
            }
        }
    }

    /// <summary>
    /// After the delay, shows a message popup with the reward's itemId and count from the JSON.
    /// </summary>
    IEnumerator showEnchantFailAlert(float delay, JSONObject json)
    {
        yield return new WaitForSeconds(delay);

        CommonMessagePopupData popupData = new CommonMessagePopupData(LangPack.Get("EnchantFailReward"), json.GetInt("itemId"), json.GetInt("count"));

        ShowPopup(PopupType.CommonMessagePopup, popupData);
    }

    /// <summary>
    /// Toggles the info panel's visibility on each click.
    /// </summary>
    public void onClickInfo()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

        if (m_infoPanel)
        {
            m_infoPanel.cachedGameObject.SetActive(!m_infoPanel.cachedGameObject.activeSelf);
        }
    }

    /// <summary>
    /// Relies on the flags from the last Refresh, not on fresh checks. Gold shortage is handled
    /// first and opens the shop's Gold tab; a scroll shortage opens the Item tab. Either way,
    /// closing the shop flow calls Refresh to recompute the flags.
    /// </summary>
    public void onClickEnchant()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

        if (m_lackGold)
        {
            Debug.Log("Lack Gold");

            SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_fail.ToString(), false);

            CommonConfirmPopupData popupData = new CommonConfirmPopupData(LangPack.Get("Notice"), LangPack.Get("LackGoldDesc"), LangPack.Get("GotoShop"), LangPack.Get("Cancel"), CommonConfirmPopup.Type.YesNo);

            ShowPopup(PopupType.CommonConfirmPopup, popupData, () =>
            {
                ShopPopupData shopPopupData = new ShopPopupData(ShopPopup.ShopTabMenu.Gold);

                DDUser.ShowShopPopup(shopPopupData, null, () =>
                {
                    Refresh();
                });
            });
        }
        else if (m_lackScroll)
        {
            Debug.Log("Lack Scroll");

            CommonConfirmPopupData popupData = new CommonConfirmPopupData(LangPack.Get("Notice"), LangPack.Get("LackItemDesc"), LangPack.Get("GotoShop"), LangPack.Get("Cancel"), CommonConfirmPopup.Type.YesNo);

            ShowPopup(PopupType.CommonConfirmPopup, popupData, () =>
            {
				ShopPopupData shopPopupData = new ShopPopupData(ShopPopup.ShopTabMenu.Item);

				DDUser.ShowShopPopup(shopPopupData, null, () =>
				{
					Refresh();
				});
            });
        }
        else
        {
            onEnchant(null);
        }
    }


    /// <summary>
    /// The loading indicator stays up for the whole ad and is hidden in the callback whether or not
    /// the ad succeeded.
    /// </summary>
    public void onClickEnchantAd()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

        CommonIndicatorManager.instance.Show();
        AdvertisementManager.instance.ShowAd(AdvertisementData.Type.Enchant, delegate (bool success)
        {
            CommonIndicatorManager.instance.Hide();

            if (success)
            {
                SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, "open", false);

                // The view is reported to the server only when Config.isServer is set. Refresh
                // runs after any response, so the ad counters and rate bonus are re-read from the
                // user's ad records.
                if (Config.isServer && m_adData)
                {
                    Singleton<DDWWW>.Instance.Post(Config.URL_ADVERTISEMENT, new Dictionary<string, object>() { { "advertisementId", m_adData.id } }, delegate (DDWWW.HttpStatus httpStatus, JSONObject data)
                    {
                        if (1 == data.GetInt("success"))
                        {
                            JSONObject resultObject = data.GetJSONObject("result");
                        }

                        Refresh();
                    }, true);
                }
            }
        });
    }
}
