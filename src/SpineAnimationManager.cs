/*
 * Wraps the SkeletonAnimation on the same GameObject and tracks its stopped and paused states and
 * the latest TrackEntry. It forwards Spine Event and Complete callbacks to the listeners set
 * through EventTrigger and EndEventTrigger. Play methods resume a stopped or paused skeleton
 * before setting an animation, and Stop clears all tracks and disables the component.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

[System.Serializable]
public class SpineAnimationManager : MonoBehaviour
{
    public delegate void AnimationEventListener(string eventName, int param);
    public delegate void AnimationEndListener();

    protected bool m_isActive = false;
	protected bool m_isPause = false;
	/// <summary>
	/// Base multiplier used in Play(float) and CrossFadeAuto; nothing in this class changes it from
	/// 1.
	/// </summary>
	private float m_timeScale = 1f;
	private bool m_isStop = true;

	private int m_currentTrackIndex = 0;

	private TrackEntry m_currentTrack = null;
	private SkeletonAnimation m_skeletonAnimation = null;

	private bool m_catchEvent = false;
	private AnimationEventListener m_eventTrigger = null;
	private AnimationEndListener m_endEventTrigger = null;
	
	public bool isActive 
	{
		get
		{
			return m_isActive;
		}
	}
	public bool isPause
	{
		get
		{
			return m_isPause;
		}
	}
	public float timeScale
	{
		get
		{
			return m_timeScale;
		}
	}
	public float currentTimeScale
	{
		get
		{
			return m_timeScale;
		}
	}
	public TrackEntry currentTrack
	{
		get
		{
			return m_currentTrack;
		}
	}

	public SkeletonAnimation skeletonAnimation
	{
		get
		{
			return m_skeletonAnimation;
		}
	}
	public Spine.AnimationState spineAnimationState
	{
		get
		{
			return m_skeletonAnimation.state;
		}
	}

	public AnimationEventListener EventTrigger
	{
		set
		{
			m_eventTrigger = value;
		}
	}
	public AnimationEndListener EndEventTrigger
	{
		set
		{
			m_endEventTrigger = value;
		}
	}

	void Awake()
	{
		m_skeletonAnimation = GetComponent<SkeletonAnimation>();
	}

	void Start()
	{
		// m_isStop starts true, so this call returns at once and leaves the component enabled.
		Stop();
	}

	void OnEnable()
	{
		if(spineAnimationState != null)
		{
			SetCatchEvent(true);
		}
	}

	void OnDisable()
	{
		if(spineAnimationState != null)
		{
			SetCatchEvent(false);
		}
	}

	public void SetCatchEvent(bool isCatch)
	{
		// The m_catchEvent flag keeps the handlers from being added twice, which would fire each
		// listener twice per event.
		if(m_catchEvent != isCatch)
		{
            if (isCatch)
            {
                spineAnimationState.Event += Track_Event;
                spineAnimationState.Complete += Track_Complete;
            }
            else
            {
				spineAnimationState.Event -= Track_Event;
				spineAnimationState.Complete -= Track_Complete;
            }

			m_catchEvent = isCatch;
		}
	}

	private bool AvailableAnimtion()
	{
		if(spineAnimationState == null)
		{
			return false;
		}
		
		return true;
	}

	public bool AvailableAnimtion(string animationName)
	{
		if(m_skeletonAnimation == null)
		{
			return false;
		}

		if(GetAnimation(animationName) == null)
		{
			return false;
		}
		
		return true;
	}

	public bool CrossFadeAuto(string animationName, bool loop = false, float speed = 1f, int track = 0)
	{
		if(m_currentTrack == null)
		{
			// With no current track this becomes a plain Play, where the speed is applied only if
			// the skeleton was stopped or paused.
			return Play(animationName, loop, speed, track);
		}

		if(AvailableAnimtion(animationName) == false)
		{
			return false;
		}

		if(m_isStop || m_isPause)
		{
			Play(1f);
		}
		m_currentTrack = spineAnimationState.SetAnimation(track, animationName, loop);
		// Unlike Play(string), this always applies the speed, so speed 2 gives a timeScale of 2.
		m_skeletonAnimation.timeScale = speed * currentTimeScale;

		return true;
	}
	
	public bool Play(float speed = 1f)
	{
		if(m_isStop)
		{
			m_skeletonAnimation.enabled = true;
		}
        if (spineAnimationState != null)
        {
            SetCatchEvent(true);
        }
		m_isPause = false;
		m_isStop = false;
		m_skeletonAnimation.timeScale = speed * currentTimeScale;

		// Playback resumes either way; false only reports that no animation has been set yet.
		if(m_currentTrack == null)
		{
			return false;
		}
		
		return true;
	}

	public bool Play(string animationName, bool loop = false, float speed = 1f, int track = 0)
	{
		if(AvailableAnimtion(animationName) == false)
		{
			return false;
		}
		// If the skeleton is already running, speed is ignored and the current timeScale is kept.
		if(m_isStop || m_isPause)
		{
			Play(speed);
		}
		
		m_currentTrack = spineAnimationState.SetAnimation(track, animationName, loop);
		
		
		return true;
	}

	public bool PlayQueued(string animationName, bool loop = false, float speed = 1f, int track = 0, float delay = 0f)
	{
		if(AvailableAnimtion(animationName) == false)
		{
			return false;
		}
		if(m_isStop || m_isPause)
		{
			Play(speed);
		}
		// The delay is passed to Spine as given; 0 or less queues it after the last entry ends.
		m_currentTrack = spineAnimationState.AddAnimation(track, animationName, loop, delay);
		
		// m_currentTrack now refers to the queued entry, so IsPlaying checks it even before it
		// starts.
		return true;
	}
	
	public bool IsPlaying()
	{
		if(m_currentTrack == null)
		{
			return false;
		}
		
		return m_currentTrack.loop ? true : m_currentTrack.TrackTime < m_currentTrack.animationEnd; //현재 트랙 위치가 마지막 위치를 지나가지 않으면 재생 중이라고 판단함.
	}

	public bool IsPlaying(string aniamtionName)
	{
		if(m_currentTrack == null)
		{
			return false;
		}
		
		// Only the latest entry is compared, so a name playing on another track reports false.
		if(m_currentTrack.animation.name != aniamtionName)
		{
			return false;
		}

		return m_currentTrack.loop ? true : m_currentTrack.TrackTime < m_currentTrack.animationEnd; //현재 트랙 위치가 마지막 위치를 지나가지 않으면 재생 중이라고 판단함.
	}

	public void Pause()
	{
		if(spineAnimationState != null)
		{
			// Pausing only zeroes timeScale; the tracks and their positions are kept for Play to
			// resume.
			m_skeletonAnimation.timeScale = 0f;
			m_isPause = true;
		}
	}

	public void SetTimeScale(float timeScale)
	{
		// Ignored while paused, so a scale change cannot undo Pause. SetSpeed has no such check
		// and leaves m_isPause set.
		if((spineAnimationState != null) && (!m_isPause))
		{
			m_skeletonAnimation.timeScale = timeScale;
		}
	}
	
	public void SetSpeed(float speed)
	{
		if(spineAnimationState != null)
		{
			m_skeletonAnimation.timeScale = speed;
		}
	}

	public void Stop()
	{
		if(m_isStop)
		{
			return;
		}
		if(spineAnimationState != null)
		{
			spineAnimationState.ClearTracks();
		}
		
		m_currentTrack = null;
		m_isStop = true;
		// Disabling the component stops its updates, and Play re-enables it only through the
		// m_isStop flag.
		m_skeletonAnimation.enabled = false;
	}

	public Spine.Animation GetAnimation(string animationName)
	{
		if(spineAnimationState == null)
		{
			return null;
		}

		return spineAnimationState.Data.skeletonData.FindAnimation(animationName);
	}

	public void Track_Event(TrackEntry trackEntry, Spine.Event e)
	{
		if(m_eventTrigger != null)
		{
			m_eventTrigger(e.Data.Name, e.Int);
		}
	}

	public void Track_End(TrackEntry trackEntry)
	{
		if(m_endEventTrigger != null)
		{
			m_endEventTrigger();
		}
	}

	/// <summary>
	/// Raised by Spine's Complete event, which also fires at the end of each loop of a looping
	/// animation, so the end listener can run repeatedly.
	/// </summary>
	void Track_Complete(TrackEntry trackEntry)
    {
		if(m_endEventTrigger != null)
		{
			m_endEventTrigger();
		}
	}
}
