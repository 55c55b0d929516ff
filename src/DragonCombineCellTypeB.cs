/*
 * Draws one candidate dragon in a combine screen and compares it with the main dragon. Set stores
 * both units, draws the icon and info panel, and tints each inherent stat where the candidate
 * beats the main unit. Left and Right slide the cell one SwitchScrollView.INTERVAL_WIDTH with a
 * short position tween. Clicks are forwarded through OnClickAction, and Select and Unselect toggle
 * the highlight.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DragonCombineCellTypeB : RHMonoBehaviour
{
    public Action<DragonCombineCellTypeB> OnClickAction;
    public DragonInfoUI m_infoUI;
    public TweenPosition m_tweenPosition;

    private Unit m_unit;
    public Unit Unit { get { return m_unit; } }

    private Unit m_mainUnit;

    [Header("Icon")]
    public UISprite m_dragonTexture;
    public UISprite m_colorBgSprite;
    public UILabel m_enchantLabel;
    public GameObject m_selectObject;
    public GameObject m_useObject;
    public GameObject m_coverObject;

    private const float DEFAULT_DURATION = 0.2f;

    /// <summary>
    /// m_mainUnit is assigned before ShowIcon runs, because the cover logic in ShowIcon compares
    /// against it.
    /// </summary>
    public void Set(Unit unit, Unit mainUnit, int depth)
    {
        m_unit = unit;
        m_mainUnit = mainUnit;

        ShowIcon(unit);

        if (m_infoUI)
        {
            m_infoUI.Show(unit, depth);

            // Lists each inherent stat where the candidate is strictly higher than the main unit.
            // The list stays empty if either unit is missing, and SetStatColor is still called
            // with it.
            List<DragonStatus> enriched = new List<DragonStatus>();

            if (mainUnit && unit)
            {
                if (mainUnit.InherentAccuracy < unit.InherentAccuracy)
                    enriched.Add(DragonStatus.Accuracy);

                if (mainUnit.InherentEvasion < unit.InherentEvasion)
                    enriched.Add(DragonStatus.Evasion);

                if (mainUnit.InherentSkillActicationChance < unit.InherentSkillActicationChance)
                    enriched.Add(DragonStatus.SkillActicationChance);

                if (mainUnit.InherentFixedDamage < unit.InherentFixedDamage)
                    enriched.Add(DragonStatus.FixedDamage);

                if (mainUnit.InherentAttackSpeed < unit.InherentAttackSpeed)
                    enriched.Add(DragonStatus.AttackSpeed);
            }

            m_infoUI.SetStatColor(enriched, new Color(120f/255f, 229f/255f, 1f));
        }
    }

    public void ShowIcon(Unit unit)
    {
        if (m_dragonTexture)
            m_dragonTexture.spriteName = unit.IconFileName;

        if (m_enchantLabel)
            m_enchantLabel.text = string.Format("+{0}", unit.enchant);

        if (m_colorBgSprite)
            m_colorBgSprite.spriteName = string.Format("cha_back_{0}", unit.UnitData.grade.ToString());

        // The cover appears when the unit is already placed, or when its enchant exceeds the main
        // unit's. For example, a main unit at +3 and a candidate at +5 shows the cover.
        bool isDisposition = DDUser.Instance.isAllDispositionDragon(unit);
        if (m_useObject)
            m_useObject.SetActive(isDisposition);

        if (m_coverObject)
            m_coverObject.SetActive(isDisposition || (m_mainUnit && m_mainUnit.enchant < unit.enchant));
    }

    /// <summary>
    /// 왼쪽으로 이동(연출)
    /// </summary>
    public void Left(EventDelegate.Callback FinishedCallback = null)
    {
        if (m_tweenPosition)
        {
            // The start point is captured from the cell's current position before the reset, so
            // repeated moves chain from wherever the cell sits.
            m_tweenPosition.from = cacheTransform.localPosition;
            m_tweenPosition.ResetToBeginning();

            m_tweenPosition.to = m_tweenPosition.from + new Vector3(-SwitchScrollView.INTERVAL_WIDTH, 0);
            m_tweenPosition.duration = DEFAULT_DURATION;

            m_tweenPosition.PlayForward();

            // NGUI's SetOnFinished replaces any earlier finished handler, so only the latest
            // move's callback fires.
            m_tweenPosition.SetOnFinished(FinishedCallback);        
        }
    }

    /// <summary>
    /// 오른쪽으로 이동(연출)
    /// </summary>
    public void Right(EventDelegate.Callback FinishedCallback = null)
    {
        if (m_tweenPosition)
        {
            m_tweenPosition.from = cacheTransform.localPosition;
            m_tweenPosition.ResetToBeginning();

            m_tweenPosition.to = m_tweenPosition.from + new Vector3(SwitchScrollView.INTERVAL_WIDTH, 0);
            m_tweenPosition.duration = DEFAULT_DURATION;

            m_tweenPosition.PlayForward();

            m_tweenPosition.SetOnFinished(FinishedCallback);
        }
    }

    public void Select()
    {
        if (m_selectObject)
            m_selectObject.SetActive(true);
    }

    public void Unselect()
    {
        if (m_selectObject)
            m_selectObject.SetActive(false);
    }

    public void onClick()
    {
        // The click does nothing unless a handler is subscribed.
        if (OnClickAction != null)
            OnClickAction(this);
    }
}
