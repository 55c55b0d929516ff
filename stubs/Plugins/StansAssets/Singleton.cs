// Stands in for Stan's Assets' SA.Common.Pattern.Singleton<T>: a MonoBehaviour made on first Instance and kept across scenes.
using UnityEngine;

namespace SA.Common.Pattern
{
	public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T s_instance;

		public static T Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = FindObjectOfType<T>();
					if (s_instance == null)
					{
						GameObject obj = new GameObject(typeof(T).Name);
						DontDestroyOnLoad(obj);
						s_instance = obj.AddComponent<T>();
					}
				}
				return s_instance;
			}
		}

	}
}
