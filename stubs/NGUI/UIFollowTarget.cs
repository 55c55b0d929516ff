// Stand-in for UIFollowTarget (NGUI HUD Text add-on): keeps this interface object over a world object.
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
	public Transform target;
	public Camera gameCamera;
	public Camera uiCamera;

	protected virtual void LateUpdate()
	{
		if (target == null || gameCamera == null || uiCamera == null) return;
		Vector3 pos = uiCamera.ViewportToWorldPoint(gameCamera.WorldToViewportPoint(target.position));
		transform.position = pos;
		Vector3 local = transform.localPosition;
		local.z = 0f;
		transform.localPosition = local;
	}
}
