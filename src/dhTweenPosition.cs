/*
 * Moves the transform in a straight line at constant velocity for duration seconds, then snaps it
 * to the target and calls finishCallback. Motion is added as an offset to the current local
 * position each frame, so callers place the transform at the start point before playing.
 */
using System;
using UnityEngine;

public class dhTweenPosition : MonoBehaviour {
	private Transform m_cacheTransform;
	private GameObject m_cacheGameObject;
	public Transform cacheTransform {
		// Caches the transform lazily; the `!` test also refetches after the cached object is
		// destroyed.
		get { if(!m_cacheTransform) m_cacheTransform = transform; return m_cacheTransform; }
		protected set { m_cacheTransform = value; }
	}
	public GameObject cacheGameObject {
		get { if(!m_cacheGameObject) m_cacheGameObject = gameObject; return m_cacheGameObject; }
		protected set { m_cacheGameObject = value; }
	}

	private Transform mTrans;
	private UIRect mRect;

	public Vector3 from;
	public Vector3 to;
	public float duration;
	
	public Action finishCallback;

	private bool isPlay = false;
	private Vector3 mMove;
	private float mElapsedTime;
	private Vector3 targetPt;
	private bool isReverse = false;

	void Awake() {
		mRect = GetComponent<UIRect>();
	}

	void Update() {
		if(isPlay) {
			// Constant velocity set at play time: for example, from (0,0,0) to (500,0,0) over 0.25
			// s moves 2000 units per second.
			transform.localPosition += mMove*Time.deltaTime;
			mElapsedTime +=Time.deltaTime;
			// The last frame can overshoot the target, and the snap below removes that error.
			if(duration<mElapsedTime) {
				isPlay = false;
				transform.localPosition = targetPt;
				if(finishCallback!=null) {
					finishCallback();
				}
			}
		}
	}

	private void _play(Vector3 from,Vector3 to,float duration) {
		// A duration of zero divides by zero and gives an infinite or NaN velocity.
		mMove = (to-from)/duration;
		isPlay = true;
		targetPt = to;
		mElapsedTime = 0;
	}

	public void Play() {
		isReverse = false;
		mMove = (to-from)/duration;
		targetPt = to;
		isPlay = true;
		mElapsedTime = 0;
	}

	public void Play(Vector3 from,Vector3 to,float duration) {
		this.from = from;
		this.to = to;
		this.duration = duration;
		this.Play();
	}

	/// <summary>
	/// Alternates direction on each call, starting with to→from; from and to themselves stay
	/// unchanged.
	/// </summary>
	public void PlayToggle() {
		if(isReverse) {
			_play(from,to,duration);
		} else {
			_play(to,from,duration);
		}
		isReverse = !isReverse;

	}

	public void Reverse() {
		// Plays to→from without changing isReverse.
		_play(to,from,duration);
	}

	public void Stop() {
		// Stop and Resume only pause and continue the movement; elapsed time and velocity are
		// kept.
		isPlay = false;
	}

	public void Resume() {
		isPlay = true;
	}
	
}
