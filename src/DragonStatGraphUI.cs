using UnityEngine;

/// <summary>
/// Bars of a dragon's zimon stat levels (accuracy, evasion, skill chance, fixed damage, attack speed, critical).
/// </summary>
public class DragonStatGraphUI : MonoBehaviour
{
    public const int MAX_LEVEL = 10;

    public UIProgressBar[] m_bars = new UIProgressBar[0];

    public void Show(Unit unit, int depth)
    {
        if (!unit)
        {
            return;
        }
        int[] levels = { unit.AccuracyLevel, unit.EvasionLevel, unit.SkillActicationChanceLevel, unit.FixedDamageLevel, unit.AttackSpeedLevel, unit.CriticalLevel };
        for (int i = 0; i < m_bars.Length && i < levels.Length; ++i)
        {
            if (m_bars[i])
            {
                m_bars[i].Set(Mathf.Clamp01((float)levels[i] / MAX_LEVEL));
            }
        }
    }
}
