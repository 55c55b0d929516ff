/*
 * Slides a bottom menu in or out on each toggle click, playing the button sound first and running
 * the position and arrow tweens forward to show or in reverse to hide.
 */
using UnityEngine;

public class BottomMenuUI : MonoBehaviour
{
	public enum Status
	{
		Show,
		Hide,
		None,
	}

	public TweenPosition m_tweenPosition;
	public TweenRotation m_arrowTweenRotation;

	public Status status = Status.Hide;

	public void onClickToggle()
	{
		SoundManager.instance.PlayUISound(
			SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

		if( m_tweenPosition && m_arrowTweenRotation ) {
			// Only Hide counts as closed, so None is treated like Show and the next click hides;
			// without both tweens assigned, status never changes.
			if( status == Status.Hide ) {
				status = Status.Show;
				m_tweenPosition.PlayForward();
				m_arrowTweenRotation.PlayForward();
			}
			else {
				status = Status.Hide;
				m_tweenPosition.PlayReverse();
				m_arrowTweenRotation.PlayReverse();
			}
		}
	}
}
