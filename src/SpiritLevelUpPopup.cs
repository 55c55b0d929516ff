/*
 * Shows a spirit's level-up requirements and sends the level-up request. SetPopupInfo stores the
 * data, picks elemental effect sprites, sets depths and calls Refresh. Refresh reads the next
 * level's row and the grade's material costs, shows each requirement as have/need in red or green,
 * and records in m_valid and m_lackType whether the level-up can go ahead. onClick relies on that
 * state: a shortage shows a message; otherwise it posts the request, and on success
 * showEnchantEffect plays a scroll animation whose event starts particles, sound, a glow and a
 * delayed Refresh. Closing the exp point popup also refreshes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SA.Common.Pattern;
using Spine.Unity;
using Spine;

public class SpiritLevelUpPopup : PopupUI
{
    public LevelUI m_levelUI = null;
    public SpiritInfoUI m_spiritInfoUI = null;
    public SpiritStatUI m_spiritStatUI = null;
    public UILabel m_pointValueLabel = null;
    public UILabel m_eggValueLabel = null;
    public UILabel m_divineStoneValueLabel = null;
    public dhUIButton m_buttonUI = null;

    [Header("Effect")]
    public UISprite m_enchantEffectSprite = null;
    public UISprite m_enchantEffectOnSprite = null;
    public TweenAlpha m_enchantEffectTweenAlpha = null;
    public SkeletonAnimation m_enchantScrollEffectSpine = null;
    public SkeletonAnimation m_enchantScrollEffectSpine_main = null;

    [Header("Particle")]
    public GameObject m_particleObject = null;
    public ParticleSystem m_particle = null;
    /// <summary>
    /// Each entry gets its sorting order set once, on the first showEnchantEffect call, to LowDepth
    /// + 3: one above the Spine effects and two above the info UI.
    /// </summary>
    public ParticleSystems[] m_particleSystems = null;
    bool isInitDepth = false;

    /// <summary>
    /// Set by SetPopupInfo; Refresh and onClickExpPointPlus read its spirit without checking the
    /// data itself, so they expect a SpiritLevelUpPopupData to have been passed in.
    /// </summary>
    SpiritLevelUpPopupData m_popupData = null;
    
    /// <summary>
    /// True only after a Refresh in which no shown requirement was short; onClick clears it when it
    /// sends a request, so repeated taps post nothing until the next Refresh.
    /// </summary>
    bool m_valid = false;
    /// <summary>
    /// Holds the last short resource found by Refresh, which checks exp point, then egg piece, then
    /// divine stone; if exp points and divine stones are both short, the popup reports DivineStone.
    /// </summary>
    LackType m_lackType = LackType.None;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
    {
        var _popupData = popupData as SpiritLevelUpPopupData;
        m_popupData = _popupData;
        if (_popupData)
        {
            if (m_spiritInfoUI)
            {
                m_spiritInfoUI.Show(_popupData.spirit);
            }
            if (m_enchantEffectSprite)
            {
                m_enchantEffectSprite.spriteName = string.Format("attribute_{0}_off", _popupData.spirit.SpiritData.Elemental.ToString().ToLower());
            }
            if (m_enchantEffectOnSprite)
            {
                m_enchantEffectOnSprite.spriteName = string.Format("attribute_{0}_on", _popupData.spirit.SpiritData.Elemental.ToString().ToLower());
            }
        }

        if (m_spiritInfoUI)
        {
            m_spiritInfoUI.SetDepth(LowDepth + 1);
        }

        Util.SetSpineDepth(m_enchantScrollEffectSpine, LowDepth + 2);
        Util.SetSpineDepth(m_enchantScrollEffectSpine_main, LowDepth + 2);
        
        Refresh();

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public override void Refresh()
    {
        base.Refresh();

        var spirit = m_popupData.spirit;
        if (spirit)
        {
            if (m_levelUI)
            {
                m_levelUI.Show(spirit);
            }
            if (m_spiritStatUI)
            {
                m_spiritStatUI.Show(spirit.stats, spirit.Enchant);
            }
            
            m_valid = true;
            m_lackType = LackType.None;
            
            // Requirements come from the next level's row for this grade; when no row exists every
            // need is 0 and the button is disabled below. Material costs depend only on grade.
            var levelupData = SpiritLevelUpTable.GetData(spirit.Level + 1, spirit.SpiritData.grade);
            var materialData = SpiritMaterialTable.GetData(SpiritMaterialData.Type.LevelUp, spirit.SpiritData.grade);
            if (materialData)
            {
                // Each check runs only when its label is assigned, so m_valid and m_lackType
                // reflect just the requirements on screen.
                if (m_pointValueLabel)
                {
                    // Exp needed is the remaining gap, floored at 0. With a table exp of 500 and
                    // spirit.Exp of 320, need is 180; with 100 points in hand the label reads
                    // (100/180) in red and the step is marked short.
                    var need = Mathf.Max(0, levelupData ? levelupData.exp - spirit.Exp : 0);
                    var have = spirit.ExpPoint;
                    m_pointValueLabel.text = string.Format(need > have ? "([E33131]{0}[-]/{1})" : "([21ff31]{0}[-]/{1})", have, need);
                    if (need > have)
                    {
                        m_lackType = LackType.ExpPoint;
                        m_valid = false;
                    }
                }
                if (m_eggValueLabel)
                {
                    var have = DDUser.Instance.GetInventoryItemCount(ItemType.EggPiece);
                    var need = levelupData ? materialData.GetValue(MessageTakeType.item, Config.ITEM_ID_EGG_PIECE) : 0;
                    m_eggValueLabel.text = string.Format(need > have ? "([E33131]{0}[-]/{1})" : "([21ff31]{0}[-]/{1})", have, need);
                    if (need > have)
                    {
                        m_lackType = LackType.EggPiece;
                        m_valid = false;
                    }
                }
                if (m_divineStoneValueLabel)
                {
                    var have = DDUser.Instance.GetInventoryItemCount(ItemType.DivineStone);
                    var need = levelupData ? materialData.GetValue(MessageTakeType.item, Config.ITEM_ID_DIVINE_STONE) : 0;
                    m_divineStoneValueLabel.text = string.Format(need > have ? "([E33131]{0}[-]/{1})" : "([21ff31]{0}[-]/{1})", have, need);
                    if (need > have)
                    {
                        m_lackType = LackType.DivineStone;
                        m_valid = false;
                    }
                }
                if (m_buttonUI)
                {
                    // Shows the gold cost on the button; gold is not compared with the player's
                    // balance here.
                    m_buttonUI.SetValue(string.Format("{0}", materialData.GetValue(MessageTakeType.gold, 0)));
                }
            }

            if (m_buttonUI)
            {
                // Relies on levelupData's conversion to bool, so the button turns off when there
                // is no next level.
                m_buttonUI.Enabled = levelupData;
            }
        }
    }
    void showEnchantEffect(EnchantSuccessType enchantSuccess)
    {
        if (!isInitDepth)
        {
            isInitDepth = true;
            for (var i = 0; i < m_particleSystems.Length; ++i)
            {
                m_particleSystems[i].SetOrder(LowDepth + 3);
            }
        }

        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "reinforce_ready");
        if (m_enchantScrollEffectSpine)
        {
            m_enchantScrollEffectSpine.gameObject.SetActive(true);
            m_enchantScrollEffectSpine.Initialize(true);
            m_enchantScrollEffectSpine.state.SetAnimation(0, "animation", false);
            // The success effects start on the scroll animation's custom event named event, not
            // when the request returns.
            m_enchantScrollEffectSpine.state.Event += delegate (TrackEntry trackEntry, Spine.Event e)
            {
                if (e.ToString().Equals("event"))
                {
                    if (enchantSuccess == EnchantSuccessType.success)
                    {
                        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "reinforce_success");

                        if (m_particleObject)
                        {
                            m_particleObject.SetActive(true);
                        }
                        if (m_particle)
                        {
                            m_particle.gameObject.SetActive(true);
                            m_particle.Play();
                        }
                        if (m_enchantEffectTweenAlpha)
                        {
                            m_enchantEffectTweenAlpha.PlayForward();
                        }
                        // hideEnchantEffect and Refresh are called by name through Invoke, so
                        // renaming either breaks these delayed calls. The glow fades back after
                        // 1.2 s.
                        Invoke("hideEnchantEffect", 1.2f);

                        if (m_enchantScrollEffectSpine_main)
                        {
                            m_enchantScrollEffectSpine_main.gameObject.SetActive(true);
                            m_enchantScrollEffectSpine_main.timeScale = 2.0f;
                            m_enchantScrollEffectSpine_main.Initialize(true);
                            m_enchantScrollEffectSpine_main.state.SetAnimation(0, "animation", false);
                        }

                        // Refresh after 0.3 s redraws the new level and requirements and sets
                        // m_valid again, which lets onClick send a request again.
                        Invoke("Refresh", 0.3f);
                    }
                }
            };
        }
    }
    void hideEnchantEffect()
    {
        if (m_enchantEffectTweenAlpha)
        {
            m_enchantEffectTweenAlpha.PlayReverse();
        }
    }
    /// <summary>
    /// 강화버튼
    /// </summary>
    public void onClick()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());

        // A short resource takes precedence: the message fills LackDesc with the localized name
        // keyed by the lack type's enum name.
        if (m_lackType != LackType.None)
        {
            var data = new CommonMessagePopupData(string.Format(LangPack.Get("LackDesc"), LangPack.Get(m_lackType.ToString())));
            PopupUI.ShowPopup(PopupType.CommonMessagePopup, data);
        }
        else if (m_popupData && m_popupData.spirit && m_valid)
        {
            m_valid = false;
            // Posts the owned spirit's Key as hasSoulId. The effect plays only when success is 1
            // and a result object is present; otherwise m_valid stays false until a later Refresh.
            Singleton<DDWWW>.Instance.Post(Config.URL_SOUL_LEVELUP, new Dictionary<string, object>() { { "hasSoulId", m_popupData.spirit.Key } }, delegate (DDWWW.HttpStatus httpStatus, JSONObject data)
            {
                if (data.GetInt("success") == 1)
                {
                    var result = data.GetJSONObject("result");
                    if (result != null)
                    {
                        showEnchantEffect(EnchantSuccessType.success);
                    }
                }
            }, true);
        }
    }
    public void onClickExpPointPlus()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());

        if (m_popupData.spirit)
        {
            var popupData = new SpiritExpPointPopupData(m_popupData.spirit);
            var popup = PopupUI.ShowPopup(PopupType.SpiritExpPointPopup, popupData);
            // Refreshing when the exp point popup closes picks up points the player added there.
            popup.onDestoryCallback = delegate ()
            {
                Refresh();
            };
        }
    }
}
