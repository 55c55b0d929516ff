// Stand-in for NGUI's EventDelegate: a callback or a (target, method name, parameters) triple, run by reflection.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	public bool oneShot;
	// The method's arguments: objects of the view (a GameObject stands for its component of the parameter's type).
	Object[] mParameters = new Object[0];
	Callback mCallback;

	public EventDelegate() { }
	public EventDelegate(Callback call) { mCallback = call; }
	public EventDelegate(MonoBehaviour target, string methodName, params Object[] parameters)
	{
		this.target = target;
		this.methodName = methodName;
		mParameters = parameters;
	}

	public bool Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		if (target == null || string.IsNullOrEmpty(methodName)) return false;
		for (System.Type t = target.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = System.Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), x => x.Name == methodName && x.GetParameters().Length == mParameters.Length);
			if (m != null)
			{
				ParameterInfo[] types = m.GetParameters();
				object[] args = new object[types.Length];
				for (int i = 0; i < args.Length; i++)
				{
					GameObject go = mParameters[i] as GameObject;
					args[i] = go != null && typeof(Component).IsAssignableFrom(types[i].ParameterType) ? go.GetComponent(types[i].ParameterType) : (object)mParameters[i];
				}
				m.Invoke(target, args);
				return true;
			}
		}
		Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName + " with " + mParameters.Length + " parameters");
		return false;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (del == null) continue;
			del.Execute();
			if (del.oneShot) list.Remove(del);
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		// A callback already in the list is added again here, since a new delegate never equals an
		// existing one; NGUI's Add returns the delegate already holding that callback and adds
		// nothing.
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		Add(list, del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate del)
	{
		if (list != null && del != null && !list.Contains(del)) list.Add(del);
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		EventDelegate del = new EventDelegate(callback);
		Set(list, del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return;
		list.Clear();
		if (del != null) list.Add(del);
	}
}
