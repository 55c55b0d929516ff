// Stand-in for NGUI's UICamera: the list of interface cameras and which inputs they take.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static List<UICamera> list = new List<UICamera>();

	public bool useMouse = true;
	public bool useTouch = true;
	public bool useKeyboard = true;
	public bool useController = true;

	protected void OnEnable() { list.Add(this); }
	protected void OnDisable() { list.Remove(this); }
}
