/*
 * One entry of a dhUIDropDownMenu: it shows a check icon when selected and, on click, reports its
 * Index and title to its menu and closes it.
 */
using System;
using UnityEngine;

public class dhUIDropDownMenuItem : MonoBehaviour {
	public int Index;
	public UISprite m_checkIconSprite;
	public UILabel m_titleLabel;
	private bool m_isSelected = false;
	public dhUIDropDownMenu m_dhUIDropDownMenu;
	public bool IsSelected {
		get { return m_isSelected; }
	}

	public virtual void Show(bool selected) {
		m_isSelected = selected;
		if(m_checkIconSprite) {
			m_checkIconSprite.gameObject.SetActive(selected);
		}
	}

	/// <summary>
	/// Binds the item to a menu with its index and text; clicks have no effect until a menu is set
	/// here or in the inspector.
	/// </summary>
	public void Show(int index,string s,dhUIDropDownMenu dhUIDropDownMenu) {
		Index = index;
		if(m_titleLabel) {
			m_titleLabel.text = s;
		}
		m_dhUIDropDownMenu = dhUIDropDownMenu;
	}

	public void SetText(string s) {
		if(m_titleLabel) {
			m_titleLabel.text = s;
		}
	}

	public void onClickButton() {
		if(m_dhUIDropDownMenu) {
			// A missing title label sends an empty string as the title.
			m_dhUIDropDownMenu.selectButton(Index,null == m_titleLabel ? string.Empty : m_titleLabel.text);
			m_dhUIDropDownMenu.Hide();
		}
	}
}
