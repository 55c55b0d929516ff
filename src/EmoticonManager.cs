/*
 * Forwards received emoticon IDs, once looked up in EmoticonTable, to one callback; nothing is
 * forwarded until Enalbed is set true, since it starts false.
 */
using UnityEngine;
using System;

public class EmoticonManager : Nullable
{
	
	public bool Enalbed { get; set; }
	
	public Action<EmoticonData> OnReceiveCallback = null;

	public void onReceive(int emoticonID)
	{
		if(Enalbed == false)
			return ;

		EmoticonData data = EmoticonTable.GetData(emoticonID);

		// IDs with no table entry are dropped silently.
		if(data != null && OnReceiveCallback != null)
			OnReceiveCallback(data);
	}

	#region Singleton
	private static EmoticonManager _instance = null;
	
	public static EmoticonManager Instance {
		get {
			if(_instance == null) {
				_instance = new EmoticonManager();
			}
			
			return _instance;
		}
	}
	#endregion
}
