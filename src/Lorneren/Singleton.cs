/*
 * Gives each MonoBehaviour type T one instance, found in the scene or created on first use, and
 * cleared when destroyed.
 */
using UnityEngine;

namespace Lorneren
{
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T _instance;
		protected static bool applicationIsQuitting = false;

		public static T Instance
		{
			get
			{
				// After quit, returns null instead of creating an object during teardown.
				if (applicationIsQuitting)
				{
					return null;
				}

				if (_instance == null)
				{
					_instance = FindObjectOfType(typeof(T)) as T;

					if (_instance == null)
					{
						var obj = new GameObject();
						_instance = obj.AddComponent<T>();
						_instance.gameObject.name = typeof(T).FullName;
					}
				}

				return _instance;
			}
		}

		protected virtual void OnDestroy()
		{
			// Only the held instance clears the field, so destroying a duplicate keeps it.
			if (_instance == this)
			{
				_instance = null;
			}
		}

		protected virtual void OnApplicationQuit()
		{
			applicationIsQuitting = true;
		}
	}
}
