/*
 * Drives one row of a buff detail list, showing a buff's icon, its localized name and its value.
 * Show and ShowTeamBuff both activate the row and fill its sprite and labels, and Hide deactivates
 * it. The Status value records whether the row is shown or parked for reuse. Transform and
 * GameObject lookups are cached lazily.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuffDetailCell : MonoBehaviour
{
    /// <summary>
    /// Filled on first access. A missing or destroyed reference tests false, so the getter fetches
    /// it again.
    /// </summary>
    private Transform m_cacheTransform = null;
    private GameObject m_cacheGameObject = null;
    public new Transform cacheTransform
    {
        get
        {
            if (!m_cacheTransform)
                m_cacheTransform = base.transform;
            return m_cacheTransform;
        }
        protected set
        {
            m_cacheTransform = value;
        }
    }
    public new GameObject cacheGameObject
    {
        get
        {
            if (!m_cacheGameObject)
                m_cacheGameObject = base.gameObject;
            return m_cacheGameObject;
        }
        protected set
        {
            m_cacheGameObject = value;
        }
    }

    /// <summary>
    /// Buff types in this list show a flat "+value" and all other types show "value%". For example,
    /// Attack with 15 shows "+15", and PercentAttack with 15 shows "15%".
    /// </summary>
    private static List<BuffType> m_fixedBuffTypeList = new List<BuffType>(new BuffType[]{
        BuffType.Attack,
        BuffType.HP,
        BuffType.AttackSpeed,
        BuffType.Defence,
        BuffType.TeamAttack,
        BuffType.TeamHP,
        BuffType.TeamDefence,
    });


    public UISprite m_iconSprite;
    public UILabel m_nameLabel;
    public UILabel m_valueLabel;

    public enum Status
    {
        Cache,
        Show,
    }

    private Status m_status = Status.Cache;
    public Status status
    {
        get
        {
            return m_status;
        }
    }

    /// <summary>
    /// 출력
    /// </summary>
    public void Show(BuffType buffType, float value)
    {
        m_status = Status.Show;

        cacheGameObject.SetActive(true);

        if (m_valueLabel)
            m_valueLabel.text = string.Format(m_fixedBuffTypeList.Contains(buffType) ? "+{0}" : "{0}%", value);

        // This remap runs after the value label is formatted. Percent variants therefore keep the
        // "%" format but share the icon and name key of their flat type.
        if (buffType == BuffType.PercentAttack)
            buffType = BuffType.Attack;
        else
        if (buffType == BuffType.PercentDefence)
            buffType = BuffType.Defence;

        if (m_iconSprite)
            m_iconSprite.spriteName = string.Format("passive_{0}", (int)buffType + 1);

        if (m_nameLabel)
            m_nameLabel.text = LangPack.Get(string.Format("Buff{0}", buffType.ToString()));
    }

    /// <summary>
    /// The caller supplies the display name. The value always shows as "+value%", and no
    /// percent-to-flat remap is applied to the icon.
    /// </summary>
    public void ShowTeamBuff(BuffType buffType, float value, string s)
    {
        m_status = Status.Show;

        cacheGameObject.SetActive(true);

        if (m_iconSprite)
            m_iconSprite.spriteName = string.Format("passive_{0}", (int)buffType + 1);

        if (m_nameLabel)
            m_nameLabel.text = s;

        if (m_valueLabel)
            m_valueLabel.text = string.Format("+{0}%", value);
    }

    /// <summary>
    /// 숨김
    /// </summary>
    public void Hide()
    {
        // Cache marks the row as hidden and free to reuse.
        m_status = Status.Cache;

        cacheGameObject.SetActive(false);
    }
}
