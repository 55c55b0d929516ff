/*
 * Shows a combine slot that holds either a unit's info panel or an empty placeholder.
 */
using UnityEngine;

public class DragonCombineCellTypeA : MonoBehaviour
{
    public DragonInfoUI m_dragonInfoUI;
    public GameObject m_emptyObject;

    public Unit Unit { get; protected set; }

    public void Set(Unit unit, int depth)
    {
        this.Unit = unit;

        if (m_dragonInfoUI)
        {
            // The info panel and the empty placeholder are mutually exclusive, keyed on whether
            // unit is null.
            m_dragonInfoUI.cacheGameObject.SetActive(null != unit);

            if (unit != null)
                m_dragonInfoUI.Show(unit, depth);
        }

        if (m_emptyObject)
            m_emptyObject.SetActive(null == unit);
    }
}
