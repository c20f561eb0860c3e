/*
 * Holds the single NetworkBase instance, which starts the session and answers mode queries from
 * other components. Awake destroys any later duplicate. It then acts on connectionType: it
 * connects as a client to ipAddress, starts a server, or in stand-alone mode instantiates the
 * gameControl prefab locally. A server creates gameControl with Network.Instantiate only once
 * OnServerInitialized fires, so connected clients get it as well.
 */
using UnityEngine;

public class NetworkBase : BaseController
{
	public enum ConnectionType
	{
		StandAlone,
		Server,
		Client,
	};

	public Transform[] playerKeyboard;
	public ConnectionType connectionType;
	public int maxConnections;
	public int listenPort;
	public string ipAddress;
	public string playerName;
	public bool toDebug;

	public Transform gameControl;

	public static NetworkBase instance = null;

	public static bool isServerOrStandAlone()
	{
		return instance.connectionType == ConnectionType.Server || instance.connectionType == ConnectionType.StandAlone;
	}

	public static bool isStandAlone()
	{
		return instance.connectionType == ConnectionType.StandAlone;
	}

	public static bool isClient()
	{
		return instance.connectionType == ConnectionType.Client;
	}

	public static bool isServer()
	{
		return instance.connectionType == ConnectionType.Server;
	}

	public void Awake()
	{
		base.Awake();
		Network.sendRate = 0f;
		if (instance != null) {
			// Removes only this component; its GameObject stays.
			DestroyImmediate(this);
			return;
		}
		instance = this;
		
		if (connectionType == ConnectionType.Client) {
			ConnectToServer(ipAddress);
		} else if (connectionType == ConnectionType.Server) {
			StartServer();
		} else {
			Instantiate(gameControl, Vector3.zero, Quaternion.identity);
		}
	}
	
	public void StartServer()
	{
		// Sets the mode, so StartServer can also be called from code that began in another mode.
		connectionType = ConnectionType.Server;
		Network.InitializeServer(maxConnections, listenPort, false);
	}

	public void OnServerInitialized()
	{
		Network.Instantiate(gameControl, Vector3.zero, Quaternion.identity, 0);
	}
	
	public void ConnectToServer(string ip)
	{
		Network.Connect(ip, listenPort);
	}
	
	public void OnConnectedToServer()
	{}
}
