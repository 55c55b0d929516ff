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
		if (ConnectionSate == UM_ConnectionState.CONNECTED)
		{
			return;
		}
		Player = new UM_Player("g" + SystemInfo.deviceUniqueIdentifier);
		ConnectionSate = UM_ConnectionState.CONNECTED;
		OnPlayerConnected();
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
