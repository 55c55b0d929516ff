/*
 * Collapsed button of a dhUIDropDownMenu: clicking toggles the menu, and the menu calls back to
 * set its title and turn its arrow icon.
 */
using UnityEngine;
public class dhUIDropDownMenuMoreItem : MonoBehaviour {
	public dhUIDropDownMenu m_dhUIDropDownMenu;
	public UISprite m_rotationIconSprite;
	public UILabel m_titleLabel;
	public void onClickButton() {
		if(m_dhUIDropDownMenu) {
			m_dhUIDropDownMenu.ToggleVisible();
		}
	}

	public void setTitle(string s) {
		if(m_titleLabel) {
			m_titleLabel.text = s;
		}
	}


	public void rotationIcon(dhUIDropDownMenu.Status status) {
		if(m_rotationIconSprite) {
			// Sets the raw quaternion's z component to 180 when shown and 0 when hidden, keeping
			// x, y and w.
			m_rotationIconSprite.transform.localRotation = new Quaternion(m_rotationIconSprite.transform.localRotation.x,m_rotationIconSprite.transform.localRotation.y,(int)status == (int)dhUIDropDownMenu.Status.Show ? 180 : 0 ,m_rotationIconSprite.transform.localRotation.w);
		}
	}

}
