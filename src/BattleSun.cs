/*
 * Keeps this object horizontally aligned with the tk2d camera every frame, when one exists.
 */
using UnityEngine;

public class BattleSun : MonoBehaviour {

	void Update () {
		if(tk2dCamera.Instance != null) {
			transform.localPosition = new Vector3(tk2dCamera.Instance.transform.localPosition.x, transform.localPosition.y, 0);
		}
	}
}
