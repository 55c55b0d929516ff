/*
 * Shows or hides an element by running its alpha tweens and sliding it with a dhTweenPosition, in
 * from (0,-40,0) to (1,1,1) and out from (1,1,1) to (0,40,0).
 */
using UnityEngine;
public class dhUIShowAndHideScript : MonoBehaviour {
	public TweenAlpha[] m_tweenAlphas;
	public dhTweenPosition m_tweenPosition;
	public void Show() {	
		// Show activates the object first, while Hide never deactivates it.
		gameObject.SetActive(true);
		foreach(TweenAlpha power in m_tweenAlphas) {
			power.PlayForward();
		}
		if(m_tweenPosition) {
			m_tweenPosition.from = new Vector3(0f,-40f,0f);
			m_tweenPosition.to = Vector3.one;
			m_tweenPosition.Play();
		}
	}

	public void Hide() {
		foreach(TweenAlpha power in m_tweenAlphas) {
			power.PlayReverse();
		}
		if(m_tweenPosition) {			
			m_tweenPosition.from = Vector3.one;
			m_tweenPosition.to = new Vector3(0f,40f,0f);
			m_tweenPosition.Play();
		}
	}

	public void FinishedCallback() {
		// Schedules Hide for one second later through Invoke by method name.
		Invoke("Hide", 1f);
	}
}
