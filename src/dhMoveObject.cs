/*
 * Slides a panel in or out horizontally by setting up and playing a linked dhTweenPosition between
 * three preset local positions. Each call does nothing if no tween is assigned.
 */
using System;
using UnityEngine;
public class dhMoveObject : MonoBehaviour {
	public dhTweenPosition m_dhTweenPosition;
	public Vector3 m_leftPosition = new Vector3(-547,0,0);
	public Vector3 m_centerPosition = Vector3.zero;
	public Vector3 m_rightPosition = new Vector3(547,0,0);
	public Vector2 m_panelSize = new Vector2(508,0);
	public float m_duration = 0.25f;
	private Action finishCallback;
	/// <summary>
	/// Stores the callback on the tween itself, which calls it once the movement reaches its
	/// target.
	/// </summary>
	public void setMoveFinishCallback ( Action callback ) {
		if(m_dhTweenPosition) {
			m_dhTweenPosition.finishCallback = callback;
		}
	}
	/// <summary>
	/// Always moves leftward: hiding goes from center to left, and showing comes in from the right
	/// to center. The transform is snapped to the start point first because the tween adds a
	/// per-frame offset to the current position.
	/// </summary>
	public void Left(bool isHide) {
		if(m_dhTweenPosition) {
			m_dhTweenPosition.transform.localPosition = isHide ? m_centerPosition : m_rightPosition;
			m_dhTweenPosition.from = isHide ? m_centerPosition : m_rightPosition;
			m_dhTweenPosition.to = isHide ? m_leftPosition : m_centerPosition;
			m_dhTweenPosition.duration = m_duration;
			m_dhTweenPosition.Play();
		}
	}
	/// <summary>
	/// Mirror of Left that always moves rightward: hiding goes from center to right, and showing
	/// comes in from the left to center.
	/// </summary>
	public void Right(bool isHide) {
		if(m_dhTweenPosition) {
			m_dhTweenPosition.transform.localPosition = isHide ? m_centerPosition : m_leftPosition;
			m_dhTweenPosition.from = isHide ? m_centerPosition : m_leftPosition;
			m_dhTweenPosition.to = isHide ? m_rightPosition : m_centerPosition;
			m_dhTweenPosition.duration = m_duration;
			m_dhTweenPosition.Play();
		}
	}
}
