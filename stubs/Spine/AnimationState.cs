// Stand-in for spine-csharp's Spine.AnimationState: tracks advance with Update(delta); Start on set,
// Event for each key the played time passes, Complete each time the animation's duration passes, End when the entry is replaced or cleared.
using System;
using System.Collections.Generic;

namespace Spine
{
	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);
		public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

		public event TrackEntryDelegate Start, End, Complete;
		public event TrackEntryEventDelegate Event;

		public AnimationStateData data;
		public float timeScale = 1f;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public AnimationState(AnimationStateData data) { this.data = data; }

		public AnimationStateData Data { get { return data; } }

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			TrackEntry entry = NewEntry(trackIndex, animationName, loop);
			TrackEntry current = GetCurrent(trackIndex);
			tracks[trackIndex] = entry;
			if (current != null) RaiseEnd(current);
			if (tracks[trackIndex] == entry) RaiseStart(entry);
			return entry;
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null) return SetAnimation(trackIndex, animationName, loop);
			while (last.next != null) last = last.next;
			TrackEntry entry = NewEntry(trackIndex, animationName, loop);
			// A delay of 0 or less counts from the end of the previous entry's animation.
			entry.delay = delay > 0f ? delay : Math.Max(0f, last.animationEnd + delay);
			last.next = entry;
			return entry;
		}

		public void ClearTracks()
		{
			for (int i = 0; i < tracks.Count; ++i) ClearTrack(i);
		}

		public void ClearTrack(int trackIndex)
		{
			TrackEntry current = GetCurrent(trackIndex);
			if (current == null) return;
			tracks[trackIndex] = null;
			RaiseEnd(current);
		}

		public void Update(float delta)
		{
			delta *= timeScale;
			for (int i = 0; i < tracks.Count; ++i)
			{
				TrackEntry entry = tracks[i];
				if (entry == null) continue;
				float before = entry.trackTime;
				entry.trackTime += delta * entry.timeScale;
				float duration = entry.animationEnd;
				// Events and Complete fire during Update; spine-csharp raises them when the state
				// is applied to a skeleton.
				RaiseEvents(i, entry, before);
				if (duration > 0f)
				{
					int passes = (int)(entry.trackTime / duration) - (int)(before / duration);
					if (!entry.loop) passes = before < duration && entry.trackTime >= duration ? 1 : 0;
					for (int n = 0; n < passes && tracks[i] == entry; ++n) RaiseComplete(entry);
				}
				TrackEntry next = entry.next;
				if (tracks[i] == entry && next != null && entry.trackTime >= next.delay)
				{
					next.trackTime = entry.trackTime - next.delay;
					// The next entry takes over at once with no crossfade; spine-csharp can mix
					// the two over a mix duration.
					tracks[i] = next;
					RaiseEnd(entry);
					if (tracks[i] == next) RaiseStart(next);
				}
			}
		}

		TrackEntry NewEntry(int trackIndex, string animationName, bool loop)
		{
			Animation animation = data.skeletonData.FindAnimation(animationName);
			if (animation == null) throw new ArgumentException("Animation not found: " + animationName, "animationName");
			while (tracks.Count <= trackIndex) tracks.Add(null);
			return new TrackEntry
			{
				animation = animation,
				trackIndex = trackIndex,
				loop = loop,
				animationEnd = animation.duration,
				trackEnd = float.MaxValue,
			};
		}

		void RaiseEvents(int track, TrackEntry entry, float before)
		{
			float duration = entry.animationEnd;
			foreach (Event e in entry.animation.events.ToArray())
			{
				if (duration <= 0f || !entry.loop)
				{
					if (before < e.Time && e.Time <= entry.trackTime || before == 0f && e.Time == 0f) RaiseEvent(entry, e);
					continue;
				}
				for (float t = (float)System.Math.Floor(before / duration) * duration + e.Time; t <= entry.trackTime && tracks[track] == entry; t += duration)
					if (t > before || before == 0f && t == 0f) RaiseEvent(entry, e);
			}
		}

		void RaiseEvent(TrackEntry entry, Event e)
		{
			entry.OnEvent(e);
			if (Event != null) Event(entry, e);
		}

		void RaiseStart(TrackEntry entry)
		{
			entry.OnStart();
			if (Start != null) Start(entry);
		}

		void RaiseEnd(TrackEntry entry)
		{
			entry.OnEnd();
			if (End != null) End(entry);
		}

		void RaiseComplete(TrackEntry entry)
		{
			entry.OnComplete();
			if (Complete != null) Complete(entry);
		}
	}
}
