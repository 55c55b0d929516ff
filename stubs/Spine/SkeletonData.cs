// Stand-in for spine-csharp's SkeletonData, Skin and Attachment. The data is blank (the art is a placeholder):
// every animation name exists with a fixed duration; the events keyed in Spine JSON ("animations" → name → "events") are kept.
using System.Collections.Generic;
using System.Text.Json;

namespace Spine
{
	public class Skin
	{
		public string name;
		public Skin(string name) { this.name = name; }
	}

	public class Attachment
	{
		public string Name;
		public Attachment(string name) { Name = name; }
	}

	public class SkeletonData
	{
		public const float BlankAnimationDuration = 1f;

		public string name;
		readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();
		readonly Dictionary<string, Skin> skins = new Dictionary<string, Skin>();

		public SkeletonData(string name, string json = null)
		{
			this.name = name;
			if (string.IsNullOrEmpty(json)) return;
			using JsonDocument doc = JsonDocument.Parse(json);
			if (!doc.RootElement.TryGetProperty("animations", out JsonElement anims)) return;
			foreach (JsonProperty anim in anims.EnumerateObject())
			{
				Animation a = new Animation(anim.Name, BlankAnimationDuration);
				if (anim.Value.TryGetProperty("events", out JsonElement keys))
					foreach (JsonElement key in keys.EnumerateArray())
					{
						Event e = new Event(new EventData(key.GetProperty("name").GetString()));
						if (key.TryGetProperty("time", out JsonElement t)) e.Time = t.GetSingle();
						if (key.TryGetProperty("int", out JsonElement i)) e.Int = i.GetInt32();
						a.events.Add(e);
						if (e.Time > a.duration) a.duration = e.Time;
					}
				animations[anim.Name] = a;
			}
		}

		public Animation FindAnimation(string animationName)
		{
			if (animationName == null) return null;
			Animation a;
			// An unknown name creates and keeps a new blank animation; spine-csharp's
			// FindAnimation returns null, so a non-null name never makes NewEntry throw here.
			if (!animations.TryGetValue(animationName, out a)) animations[animationName] = a = new Animation(animationName, BlankAnimationDuration);
			return a;
		}

		public Skin FindSkin(string skinName)
		{
			if (skinName == null) return null;
			Skin s;
			// An unknown skin is created on demand; spine-csharp returns null, which makes
			// Skeleton.SetSkin throw.
			if (!skins.TryGetValue(skinName, out s)) skins[skinName] = s = new Skin(skinName);
			return s;
		}
	}

	public class AnimationStateData
	{
		public SkeletonData skeletonData;

		public AnimationStateData(SkeletonData skeletonData) { this.skeletonData = skeletonData; }

		public SkeletonData SkeletonData { get { return skeletonData; } }
	}
}
