// Stand-in for NGUI's UIRoot: the interface's root (virtual height) and Broadcast to everything below it.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	public int manualHeight = 640;

	protected void OnEnable() { list.Add(this); }
	protected void OnDisable() { list.Remove(this); }

	// Sends funcName to every active object below each root, as SendMessage does.
	public static void Broadcast(string funcName)
	{
		foreach (UIRoot root in list.ToArray())
		{
			if (root != null) root.BroadcastMessage(funcName, null, SendMessageOptions.DontRequireReceiver);
		}
	}
}
