// Stand-in for NGUI's UIButton: keeps its onClick delegates; OnClick (or EventDelegate.Execute(onClick)) clicks it.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public Color defaultColor = Color.white;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	bool mEnabled = true;

	public bool isEnabled
	{
		get { return enabled && mEnabled; }
		set { mEnabled = value; }
	}

	public void OnClick()
	{
		if (!isEnabled) return;
		EventDelegate.Execute(onClick);
	}
}
