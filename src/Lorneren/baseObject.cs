using UnityEngine;

namespace Lorneren
{
	/// <summary>
	/// Base of every battle object: active and paused flags that the object's update obeys.
	/// </summary>
	public class baseObject : MonoBehaviour
	{
		protected bool m_isActive = false;
		protected bool m_isPause = false;

		public virtual bool isActive
		{
			get { return m_isActive; }
		}
	}
}
