/*
 * Drop-down menu controller: the more button switches between a collapsed state showing the
 * current title and an open content box of items. Items call selectButton with their index and
 * text, then Hide. selectButton can be vetoed by SelectButtonCallback; otherwise it stores the
 * index, updates both title displays and notifies the select callback. m_status tracks visibility
 * so ToggleVisible can flip it, and the more button's icon is rotated to match.
 */
using System;
using UnityEngine;
public class dhUIDropDownMenu : MonoBehaviour {
	public enum Status {
		Show,
		Hide
	}
	public GameObject m_moreButton;
	public GameObject m_contentBox;
	public dhUIDropDownMenuItem[] m_items;
	public dhUIDropDownMenuMoreItem m_moreOriginButton;
	public UILabel m_contentSelectTitleLabel;
	private int m_selectIndex = 0;

	private Status m_status = Status.Hide;

    public bool m_isHidingMoreButton = true;
	public delegate void dhUIDropDownDelegate(int index);
    public delegate bool SelectButtonDelegate();
	private dhUIDropDownDelegate m_selectCallback;
    public SelectButtonDelegate SelectButtonCallback;
	public int SelectIndex {
		get { return m_selectIndex; }
		protected set { m_selectIndex = value; }
	}

	public void setSelectCallback ( dhUIDropDownDelegate callback ) {
		m_selectCallback = callback;
	}
	void Start() {
		if(m_moreButton) {
			// When m_moreButton is set, this replaces any inspector-assigned m_moreOriginButton
			// with that object's component.
			m_moreOriginButton = m_moreButton.GetComponent<dhUIDropDownMenuMoreItem>();
		}
	}

	/// <summary>
	/// Only sets the displayed title; it neither opens the menu nor changes SelectIndex.
	/// </summary>
	public void Show(string s) {
		setSelectString(s);
	}

	public void ShowUI () {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        foreach (dhUIDropDownMenuItem item in m_items) {
            if (item) {
                // Only the item whose Index equals SelectIndex is checked, and null entries are
                // skipped.
                item.Show(item.Index == SelectIndex);
            }
        }
        setVisible(true);
        m_status = Status.Show;
        if (m_moreOriginButton) {
            m_moreOriginButton.rotationIcon(m_status);
        }
    }
	
	public void Hide() {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        setVisible(false);
        m_status = Status.Hide;
        if (m_moreOriginButton) {
            m_moreOriginButton.rotationIcon(m_status);
        }
    }

	public void ToggleVisible () {
		if(m_status == Status.Hide) {
            ShowUI();
		} else {
			Hide();
		}
	}

	public void setVisible(bool visible){
		// With m_isHidingMoreButton set, the more button and the content box are never shown
		// together.
		if(m_isHidingMoreButton) {
			if(m_moreButton) {
				m_moreButton.SetActive(!visible);
			}
		}
		if(m_contentBox){
			m_contentBox.SetActive(visible);
		}
	}

	public void setSelectString(string s){
		if(m_moreOriginButton) {
			m_moreOriginButton.setTitle(s);
		}
		if(m_contentSelectTitleLabel){
			m_contentSelectTitleLabel.text = s;
		}
	}

	public void selectButton(int index,string title){
        if (SelectButtonCallback != null) {
            // A callback returning false cancels the selection, leaving the index, title and
            // select callback untouched.
            if (!SelectButtonCallback()) return;
        }
		m_selectIndex = index;
		setSelectString(title);
		if(m_selectCallback != null){
			m_selectCallback(index);
		}
	}


}
