// Stand-in for spine-csharp's Spine.Skeleton: skin, tint, flip and slot attachments as names (nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class Skeleton
	{
		public SkeletonData data;
		public Skin skin;
		public float R = 1f, G = 1f, B = 1f, A = 1f;
		public bool FlipX;
		public readonly Dictionary<string, Attachment> attachments = new Dictionary<string, Attachment>();

		public Skeleton(SkeletonData data) { this.data = data; }

		public SkeletonData Data { get { return data; } }

		public void SetSkin(string skinName)
		{
			Skin s = data.FindSkin(skinName);
			if (s == null) throw new ArgumentException("Skin not found: " + skinName, "skinName");
			skin = s;
		}

		public void SetColor(Color color)
		{
			R = color.r;
			G = color.g;
			B = color.b;
			A = color.a;
		}

		public Attachment GetAttachment(string slotName, string attachmentName)
		{
			// Any non-null name gives a new Attachment; spine-csharp finds only attachments its
			// data holds, and SetAttachment throws for others.
			return attachmentName != null ? new Attachment(attachmentName) : null;
		}

		public void SetAttachment(string slotName, string attachmentName)
		{
			SetAttachment2(slotName, GetAttachment(slotName, attachmentName));
		}

		public void SetAttachment2(string slotName, Attachment attachment)
		{
			attachments[slotName] = attachment;
		}
	}
}
