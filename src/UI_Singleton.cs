/*
 * Base for scene singletons. Instance finds an existing T or creates a GameObject for it, and the
 * static reference is cleared on destroy or quit.
 */
using UnityEngine;

public abstract class UI_Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	/// <summary>
	/// This static field belongs to each closed generic type, so every T keeps its own instance.
	/// </summary>
	private static T _instance;
    private static bool applicationIsQuitting = false;

	protected Transform _cachedTransform;

	public static T Instance {
		get {
			// After quitting has begun, null is returned instead of creating a new object during
			// shutdown.
			if (applicationIsQuitting) {
				return null;
			}

			if (_instance == null) {
				_instance = FindObjectOfType(typeof (T)) as T;

				if (_instance == null) {
					var obj = new GameObject();
					_instance = obj.AddComponent<T>();
                    _instance.gameObject.name = _instance.GetType().FullName;
				}
			}

			return _instance;
		}
	}

	public static bool HasInstance {
		get {
			return !IsDestroyed;
		}
	}

	public static bool IsDestroyed {
		get {
			// Unity's == also treats a destroyed object as null.
			if (_instance == null) {
				return true;
			}
			return false;
		}
	}

	protected virtual void OnDestroy()
	{
		_instance = null;
		_cachedTransform = null;
        Resources.UnloadUnusedAssets();
        System.GC.Collect(0, System.GCCollectionMode.Forced);
	}

	protected virtual void OnApplicationQuit()
	{
		_instance = null;
		_cachedTransform = null;

		applicationIsQuitting = true;
	}

	public Transform cachedTransform {
		get {
			// This returns the singleton instance's transform, which is not necessarily this
			// object's transform.
			if (HasInstance && _cachedTransform == null)
				_cachedTransform = _instance.transform;

			return _cachedTransform;
		}
	}

	public virtual void ShowUI (params object[] param)
	{
		gameObject.SetActive (true);
	}

	public virtual void HideUI ()
	{
        // This destroys this component's object.
        Destroy(gameObject);
	}

	public virtual void Refresh ()
	{}
}
