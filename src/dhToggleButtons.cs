/*
 * Keeps one selected button in a group. Select restyles every button, either by swapping between
 * two sprite names or by tinting, and then passes the new index to changeCallback.
 */
using System;
using UnityEngine;
public class dhToggleButtons : MonoBehaviour {
	public enum Type {
		SpriteFileChange,
		SpriteColorChange,
		None
	}
	public string[] SpriteFileName = new string[]{"btn_gray","btn_yellow_m"};
	public delegate void ToggleChangeDelegate(int index);
	public Type type;
	public dhToggleButton[] m_buttons;
	/// <summary>
	/// -1 means nothing is selected yet, so the first Select of any index, including 0, is applied.
	/// </summary>
	private int m_selectIndex = -1;
	public ToggleChangeDelegate changeCallback;
	public void Select(int index) {
		// Selecting the current index again is ignored, with no restyle and no callback.
		if(m_selectIndex == index) {
			return;
		}
		m_selectIndex = index;
		for(int i=0;i<m_buttons.Length;i++) {
			_setButtonStatus(m_buttons[i],index == i);
		}
		if(changeCallback != null) {
			changeCallback(index);
		}
	}
	private void _setButtonStatus(dhToggleButton button,bool select) {
		// Type.None matches no case, so buttons keep whatever look they have.
		switch(type) {
		case Type.SpriteFileChange:{
			// SpriteFileName[0] is the unselected sprite and [1] the selected one; the name is
			// assigned only when it differs.
			if(select) {
				if(button.Sprite.spriteName != SpriteFileName[1]) {
					button.Sprite.spriteName = SpriteFileName[1];
				}
			} else {
				if(button.Sprite.spriteName != SpriteFileName[0]) {
					button.Sprite.spriteName = SpriteFileName[0];
				}
			}
		}
			break;
		case Type.SpriteColorChange:{
			Color c3;
			if(select) {
				c3 = Color.white;
			} else {
				c3 = new Color(0.764705896f,0.764705896f,0.764705896f);
			}
			// The UIButton default color is set as well, so the button's normal-state color
			// matches the tint.
			if(button.Sprite.color != c3) {
				button.Sprite.color = c3;
				button.Button.defaultColor = c3;
			}
		}
			break;
		}
		
	}
}
