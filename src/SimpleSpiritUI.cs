/*
 * Shows one spirit's icon, enchant level and grade stars by activating its object; the label and
 * star widgets are optional and skipped when unassigned.
 */
using UnityEngine;

public class SimpleSpiritUI : RHMonoBehaviour {
	public UISprite				m_iconSprite;
	public UILabel				m_enchantLabel;
	public GradeStarUI			m_gradeStarUI;

	private Spirit				m_spirit;
	
	public void Show(Spirit spirit) {
		cacheGameObject.SetActive(true);

		m_spirit = spirit;

		Util.SetUISpriteFileName(m_iconSprite, spirit.Data.IconFileName);

		if (m_enchantLabel) {
			// An enchant of 3 shows as "+3".
			m_enchantLabel.text = string.Format("+{0}", spirit.Enchant);
		}

		if (m_gradeStarUI)
			m_gradeStarUI.Show(spirit.SpiritData.grade);
	}
	
	public void Hide() {
		cacheGameObject.SetActive(false);
	}
}
