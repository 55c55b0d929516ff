// Stand-in for NGUI's UIDrawCall: only its Clipping modes are used.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping
	{
		None,
		SoftClip,
	}
}
