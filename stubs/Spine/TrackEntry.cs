// Stand-in for spine-csharp's Spine.TrackEntry: one animation playing (or queued) on a track.
namespace Spine
{
	public class TrackEntry
	{
		public Animation animation;
		public int trackIndex;
		public bool loop;
		// Seconds after the previous entry started at which this queued entry replaces it.
		public float delay;
		public float trackTime;
		public float trackEnd;
		public float animationEnd;
		public float timeScale = 1f;
		internal TrackEntry next;

		public event AnimationState.TrackEntryDelegate Start, End, Complete;
		public event AnimationState.TrackEntryEventDelegate Event;

		public Animation Animation { get { return animation; } }
		public float TrackTime { get { return trackTime; } set { trackTime = value; } }
		// float.MaxValue unless set: an entry plays until another replaces it.
		public float TrackEnd { get { return trackEnd; } set { trackEnd = value; } }

		internal void OnStart() { if (Start != null) Start(this); }
		internal void OnEnd() { if (End != null) End(this); }
		internal void OnComplete() { if (Complete != null) Complete(this); }
		internal void OnEvent(Event e) { if (Event != null) Event(this, e); }

		public override string ToString() { return animation != null ? animation.name : "<none>"; }
	}
}
