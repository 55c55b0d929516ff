// Stands in for 2D Toolkit's camera: the last enabled one is Instance; ScreenCamera is its Camera.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public static tk2dCamera Instance;

	public Camera ScreenCamera
	{
		get { return GetComponent<Camera>(); }
	}

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
