// Stand-in for spine-csharp's Spine.Animation: a named animation with a duration.
namespace Spine
{
	public class Animation
	{
		public string name;
		public float duration;

		public Animation(string name, float duration)
		{
			this.name = name;
			this.duration = duration;
		}

		public string Name { get { return name; } }
		public float Duration { get { return duration; } }
	}
}
