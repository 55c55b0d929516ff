/*
 * Shows a value as "current/max" text plus a matching bar fill; for example, 7.9 and 10 give
 * "7/10" and 0.79.
 */
using UnityEngine;

public class dhUILabelProgressBar : MonoBehaviour {
	public UILabel m_valueLabel;
	public UIProgressBar m_progressBar;

	public void ShowUI(float current,int max) {
		if(m_valueLabel) {
			m_valueLabel.text = string.Format("{0}/{1}",(int)current,max);
		}
		if(m_progressBar ) {
			m_progressBar.Set(current / max);
		}
	}

}
