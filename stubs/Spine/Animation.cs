// Stand-in for spine-csharp's Spine.Animation: a named animation with a duration and its event keys.
using System.Collections.Generic;

namespace Spine
{
	public class Animation
	{
		public string name;
		public float duration;
		public readonly List<Event> events = new List<Event>();

		public float Duration { get { return duration; } }

		public Animation(string name, float duration)
		{
			this.name = name;
			this.duration = duration;
		}

	}
}
