/*
 * A cell of a switch scroll view that slides one interval left or right with a position tween and
 * passes clicks to OnClickAction. Select and Unselect are empty hooks for subclasses.
 */
using UnityEngine;

public class GenericSwitchScrollCell : RHMonoBehaviour
{
	public TweenPosition m_tweenPosition;

	public System.Action<GenericSwitchScrollCell> OnClickAction;
	const float DEFAULT_DURATION = 0.2f;

	public void Left(EventDelegate.Callback FinishedCallback = null)
	{
		if (m_tweenPosition)
		{
			// The tween starts from the current local position, so moves stack. From x = 0, two
			// Left calls made after each slide finishes end at -2 *
			// SwitchScrollView.INTERVAL_WIDTH.
			m_tweenPosition.from = cacheTransform.localPosition;
			m_tweenPosition.ResetToBeginning();
			m_tweenPosition.to = m_tweenPosition.from + new Vector3(-SwitchScrollView.INTERVAL_WIDTH, 0f);

			m_tweenPosition.duration = DEFAULT_DURATION;
			m_tweenPosition.PlayForward();

			m_tweenPosition.SetOnFinished(FinishedCallback);
		}
	}

	public void Right(EventDelegate.Callback FinishedCallback = null)
	{
		if (m_tweenPosition)
		{
			m_tweenPosition.from = cacheTransform.localPosition;
			m_tweenPosition.ResetToBeginning();
			m_tweenPosition.to = m_tweenPosition.from + new Vector3(SwitchScrollView.INTERVAL_WIDTH, 0f);

			m_tweenPosition.duration = DEFAULT_DURATION;
			m_tweenPosition.PlayForward();

			m_tweenPosition.SetOnFinished(FinishedCallback);
		}
	}

	public virtual void Select()
	{
	}

	public virtual void Unselect()
	{
	}

	public void onClick()
	{
		// With no listener assigned, a click does nothing.
		if (null != OnClickAction) 
		{
			OnClickAction (this);
		}
	}
}
