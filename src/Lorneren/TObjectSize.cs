using UnityEngine;

namespace Lorneren
{
	/// <summary>
	/// Sits on a model prefab: the anchor points of the model and its size in world units at scale 1.
	/// </summary>
	public class TObjectSize : MonoBehaviour
	{
		public Transform TopTransform;
		public Transform CenterTransform;
		public Transform BottomTransform;
		public Transform ActionPointTransform;

		public Vector3 centerPos = new Vector3(0f, 0.2f, 0f);
		public float width = 0.4f;
		public float height = 0.4f;
		public float leftXSize = 0.2f;
		public float rightXSize = 0.2f;

		public float halfHeight
		{
			get { return height * 0.5f; }
		}
	}
}
