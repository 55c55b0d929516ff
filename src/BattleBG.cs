/*
 * Scrolls one background tile and wraps it: after each move, once its local x passes left of
 * -bgSize it jumps right by mapSize, the total width of its strip as set by its owner.
 */
using UnityEngine;

public class BattleBG : MonoBehaviour
{
	public float bgSize;

	protected Transform m_cachedTransform = null;
	public Transform cachedTransform {
		get {
			if (m_cachedTransform == null) {
				m_cachedTransform = transform;
			}
			return m_cachedTransform;
		}
	}

	public float mapSize { get; private set; }

	public void SetMapSize(float mapSize)
	{
		this.mapSize = mapSize;
	}

	public void Translate(Vector3 translation)
	{
		cachedTransform.Translate(translation);
		if (cachedTransform.localPosition.x < -bgSize) {
			cachedTransform.localPosition = new Vector3(cachedTransform.localPosition.x + mapSize, cachedTransform.localPosition.y, cachedTransform.localPosition.z);
		}
	}
}
