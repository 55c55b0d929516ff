// Stand-in for spine-csharp's Spine.Event and Spine.EventData: a keyed event raised by an animation.
namespace Spine
{
	public class EventData
	{
		public string name;

		public EventData(string name) { this.name = name; }

		public string Name { get { return name; } }
		public override string ToString() { return name; }
	}

	public class Event
	{
		public EventData data;
		public int Int;
		public float Time;

		public Event(EventData data) { this.data = data; }

		public EventData Data { get { return data; } }
		public override string ToString() { return data.name; }
	}
}
