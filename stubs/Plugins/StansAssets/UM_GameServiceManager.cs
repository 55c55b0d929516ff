// Stands in for Ultimate Mobile's game service (Google Play Games / Game Center): signs in an account made from the device id.
using System;
using UnityEngine;

public enum UM_ConnectionState
{
	UNDEFINED,
	CONNECTING,
	CONNECTED,
	DISCONNECTED
}

public class UM_Player
{
	public string PlayerId;

	public UM_Player(string playerId)
	{
		PlayerId = playerId;
	}
}

public class UM_GameServiceManager
{
	public static UM_GameServiceManager Instance = new UM_GameServiceManager();

	public static event Action OnPlayerConnected = delegate { };
	public static event Action OnPlayerDisconnected = delegate { };

	public UM_ConnectionState ConnectionSate = UM_ConnectionState.UNDEFINED;
	public UM_Player Player;

	public void Connect()
	{
		if (ConnectionSate == UM_ConnectionState.CONNECTED || ConnectionSate == UM_ConnectionState.CONNECTING)
		{
			return;
		}
		// The service answers on a later frame, as the real one does.
		ConnectionSate = UM_ConnectionState.CONNECTING;
		new GameObject("UM_GameServiceConnection").AddComponent<Connection>();
	}

	class Connection : MonoBehaviour
	{
		void Update()
		{
			Destroy(gameObject);
			Instance.Player = new UM_Player("g" + SystemInfo.deviceUniqueIdentifier);
			Instance.ConnectionSate = UM_ConnectionState.CONNECTED;
			OnPlayerConnected();
		}
	}

	public void Disconnect()
	{
		if (ConnectionSate != UM_ConnectionState.CONNECTED)
		{
			return;
		}
		Player = null;
		ConnectionSate = UM_ConnectionState.DISCONNECTED;
		OnPlayerDisconnected();
	}
}
