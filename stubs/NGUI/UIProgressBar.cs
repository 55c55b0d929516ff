// Stand-in for NGUI's UIProgressBar: holds a 0..1 value and notifies onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	float mValue = 1f;

	public void Set(float val, bool notify = true)
	{
		val = Mathf.Clamp01(val);
		if (mValue == val) return;
		mValue = val;
		if (notify) EventDelegate.Execute(onChange);
	}
}
