// Stand-in for Photon PUN: PhotonNetwork, NetworkingPeer; plus the local stand-in server (PhotonServerSettings).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

// The stand-in for the Photon server side. Nothing ever dials out: every Connect* call ignores the address the
// game names and "connects" to Host, which answers as a server with no other player on it (no rooms to join,
// a created room holds only this player unless a test's own call lets another join). Replies arrive one frame
// later, through a hidden "PhotonMono" object.
public static class PhotonServerSettings
{
	public static string Host = Environment.GetEnvironmentVariable("PHOTON_HOST") ?? "127.0.0.1";
	public static string connectedHost { get; internal set; }     // Host at the last connect, null before any
	public static string gameVersion { get; internal set; }
	public class SentRPC { public int viewID; public string method; public PhotonTargets target; public object[] args; }
	public static readonly List<SentRPC> received = new List<SentRPC>();   // RPCs sent to the server, in order
	public static void Reset() { PhotonNetwork.ResetAll(); received.Clear(); connectedHost = null; gameVersion = null; }

	// Test hooks: a test's own call plays the server's part for another player (nothing here calls them).
	// Another player enters the room this client is in; the server tells this client (OnPhotonPlayerConnected).
	public static PhotonPlayer OtherPlayerJoins(string name) { return PhotonNetwork.OtherJoins(name); }
	// An RPC reaches this client's view of that id, as the server forwards it from sender.
	public static void Deliver(PhotonPlayer sender, int viewID, string method, params object[] args)
	{
		PhotonView view = PhotonView.Find(viewID);
		if (view == null) { Debug.LogError("Received RPC \"" + method + "\" for view ID " + viewID + " but this PhotonView does not exist!"); return; }
		view.Execute(method, args ?? new object[0], new PhotonMessageInfo(sender, Time.time, view));
	}
	// A prefab another player instantiated over the network appears here, owned by that player.
	public static GameObject OtherPlayerInstantiates(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation, object[] data)
	{ return PhotonNetwork.Instantiate(owner, prefabName, position, rotation, data); }
}

public class NetworkingPeer
{
	internal NetworkingPeer() { }
	public PhotonView GetPhotonView(int viewID) { return PhotonView.Find(viewID); }
}

internal class PhotonHandler : UnityEngine.MonoBehaviour
{
	void Update() { PhotonNetwork.Service(); }
}

public static class PhotonNetwork
{
	static bool offline;
	static ConnectionState state = ConnectionState.Disconnected;
	static Room currentRoom;
	static PhotonPlayer local = new PhotonPlayer(-1, "");
	static readonly NetworkingPeer peer = new NetworkingPeer();
	static ConnectionProtocol protocol = ConnectionProtocol.Udp;
	static List<Action> pending = new List<Action>();
	static int session;                       // bumped by Disconnect/Reset so replies still on their way are dropped
	static PhotonHandler handler;
	static bool roomOpInFlight;               // a create/join request awaits the server's answer
	static readonly List<GameObject> roomObjects = new List<GameObject>();   // made by Instantiate in the current room

	public static bool connected { get { return offline || state == ConnectionState.Connected; } }
	public static ConnectionState connectionState { get { return offline ? ConnectionState.Connected : state; } }
	public static NetworkingPeer networkingPeer { get { return peer; } }
	public static PhotonPlayer player { get { return local; } }
	public static string playerName { get { return local.name; } set { local.name = value; } }
	public static Room room { get { return currentRoom; } }
	public static PhotonPlayer masterClient { get { return offline ? local : currentRoom != null ? currentRoom.master : null; } }
	public static bool isMasterClient { get { return offline || (currentRoom != null && currentRoom.master == local); } }
	public static PhotonPlayer[] playerList { get { return currentRoom != null ? new[] { local }.Concat(currentRoom.others).ToArray() : new PhotonPlayer[0]; } }
	public static int countOfPlayers { get { return !offline && state == ConnectionState.Connected ? 1 + (currentRoom != null ? currentRoom.others.Count : 0) : 0; } }

	public static bool offlineMode
	{
		get { return offline; }
		set
		{
			if (value == offline) return;
			if (value && state != ConnectionState.Disconnected) { Debug.LogError("Can't start OFFLINE mode while connected!"); return; }
			offline = value; currentRoom = null; local.id = -1;
			if (value) Broadcast("OnConnectedToMaster");
		}
	}

	public static bool SwitchToProtocol(ConnectionProtocol cp) { protocol = cp; return true; }

	public static void ConnectToMaster(string serverAddress, int port, string appID, string gameVersion) { Connect(gameVersion); }
	public static void ConnectUsingSettings(string gameVersion) { Connect(gameVersion); }
	public static bool ConnectToBestCloudServer(string gameVersion) { return Connect(gameVersion); }

	static bool Connect(string gameVersion)
	{
		if (offline) { Debug.LogWarning("Connect ignored: PhotonNetwork.offlineMode is on."); return false; }
		if (state != ConnectionState.Disconnected) { Debug.LogWarning("Connect ignored: can only connect while disconnected (state " + state + ")."); return false; }
		state = ConnectionState.Connecting;
		PhotonServerSettings.connectedHost = PhotonServerSettings.Host;
		PhotonServerSettings.gameVersion = gameVersion;
		Post(() => { state = ConnectionState.Connected; Broadcast("OnJoinedLobby"); });   // auto-joins the lobby
		return true;
	}

	public static void Disconnect()
	{
		if (offline) { offline = false; Left(); Broadcast("OnDisconnectedFromPhoton"); return; }
		if (state == ConnectionState.Disconnected) return;
		session++; pending.Clear(); roomOpInFlight = false;
		state = ConnectionState.Disconnected; Left();
		Broadcast("OnDisconnectedFromPhoton");
	}

	// True when a room operation may go to the server now; logs why not otherwise.
	static bool ReadyForRoomOp(string op)
	{
		if (currentRoom != null) { Debug.LogError(op + " failed: already in room " + currentRoom.name + "."); return false; }
		if (roomOpInFlight) { Debug.LogError(op + " failed: another room operation is still in progress."); return false; }
		if (!offline && state != ConnectionState.Connected) { Debug.LogError(op + " failed: client is not on the master server or not yet ready."); return false; }
		return true;
	}

	public static void CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers, Hashtable customRoomProperties, string[] propsToListInLobby)
	{
		if (!ReadyForRoomOp("CreateRoom")) return;
		if (string.IsNullOrEmpty(roomName)) roomName = Guid.NewGuid().ToString();
		var r = new Room(roomName, maxPlayers, customRoomProperties, local);
		if (offline) Enter(r, true); else ToServer(() => Enter(r, true));
	}

	public static void JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
	{
		if (!ReadyForRoomOp("JoinRandomRoom")) return;
		if (offline) Enter(new Room("offline room", expectedMaxPlayers, null, local), false);
		else ToServer(() => Broadcast("OnPhotonRandomJoinFailed"));      // the server has no room to offer
	}

	public static void JoinRoom(string roomName)
	{
		if (!ReadyForRoomOp("JoinRoom")) return;
		if (offline) Enter(new Room(roomName, 0, null, local), false);
		else ToServer(() => Broadcast("OnPhotonJoinRoomFailed"));        // no such room on the server
	}

	static void ToServer(Action reply) { roomOpInFlight = true; Post(() => { roomOpInFlight = false; reply(); }); }

	static void Enter(Room r, bool created)
	{
		currentRoom = r; local.id = 1;
		if (created) Broadcast("OnCreatedRoom");
		Broadcast("OnJoinedRoom");
	}

	public static void LeaveRoom()
	{
		if (currentRoom == null) { Debug.LogWarning("LeaveRoom ignored: not in a room."); return; }
		Left();
		if (offline) Broadcast("OnLeftRoom");
		else Post(() => { Broadcast("OnLeftRoom"); Broadcast("OnJoinedLobby"); });   // back on the master, in the lobby
	}

	// Out of the room: as PUN, the objects that Instantiate made in it are destroyed.
	static void Left()
	{
		currentRoom = null; local.id = -1;
		foreach (var go in roomObjects) if (go != null) UnityEngine.Object.Destroy(go);
		roomObjects.Clear();
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
	{ return Instantiate(local, prefabName, position, rotation, data); }

	internal static PhotonPlayer OtherJoins(string name)
	{
		if (currentRoom == null || offline) { Debug.LogError("No player can join: this client is not in an online room."); return null; }
		var p = new PhotonPlayer(2 + currentRoom.others.Count, name);
		currentRoom.others.Add(p);
		Broadcast("OnPhotonPlayerConnected", p);
		return p;
	}

	internal static GameObject Instantiate(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation, object[] data)
	{
		if (!connected) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be connected or in offline mode."); return null; }
		var prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
		if (prefab == null) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the prefab is in a Resources folder."); return null; }
		var prefabViews = ViewsIn(prefab);
		if (prefabViews.Count == 0) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". It has no PhotonView."); return null; }
		// The data rides on the prefab's views while cloning, so the copies already hold it in Awake.
		var saved = prefabViews.Select(v => v.instantiationData).ToArray();
		foreach (var v in prefabViews) v.instantiationData = data;
		GameObject go;
		try { go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation); }
		finally { for (int i = 0; i < prefabViews.Count; i++) prefabViews[i].instantiationData = saved[i]; }
		foreach (var v in ViewsIn(go)) { v.owner = owner; v.instantiationData = data; v.EnsureId(); }
		roomObjects.Add(go);
		go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(owner, Time.time, go.GetComponent<PhotonView>()), SendMessageOptions.DontRequireReceiver);
		return go;
	}

	// The PhotonViews on the object and its children, active or not.
	static List<PhotonView> ViewsIn(GameObject go)
	{
		var list = new List<PhotonView>(go.GetComponents<PhotonView>());
		foreach (Transform child in go.transform) list.AddRange(ViewsIn(child.gameObject));
		return list;
	}

	public static void Destroy(GameObject targetGo)
	{
		if (targetGo == null) return;
		var view = targetGo.GetComponent<PhotonView>();
		if (view == null) { Debug.LogError("Failed to network-remove GameObject " + targetGo.name + ": it has no PhotonView."); return; }
		if (!view.isMine && !isMasterClient) { Debug.LogError("Failed to network-remove GameObject " + targetGo.name + ": client is neither owner nor master client."); return; }
		UnityEngine.Object.Destroy(targetGo);
	}

	public static void RPC(PhotonView view, string methodName, PhotonTargets target, params object[] parameters)
	{
		if (!connected) { Debug.LogError("Cannot send RPC \"" + methodName + "\" when not connected."); return; }
		if (currentRoom == null) { Debug.LogWarning("Cannot send RPC \"" + methodName + "\" outside a room. RPC dropped."); return; }
		if (parameters == null) parameters = new object[0];
		// Others goes to the server (recorded; a test may Deliver it); MasterClient runs here when this player is master.
		if (target == PhotonTargets.MasterClient && isMasterClient)
			view.Execute(methodName, parameters, new PhotonMessageInfo(local, Time.time, view));
		else if (!offline)
			PhotonServerSettings.received.Add(new PhotonServerSettings.SentRPC { viewID = view.viewID, method = methodName, target = target, args = (object[])parameters.Clone() });
	}

	// Sends a PUN callback to every live, active GameObject (receivers optional).
	static void Broadcast(string message, object arg = null)
	{
		foreach (var go in Engine.AllGameObjects().ToList())
			if (go != null && go.activeInHierarchy) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}

	static void Post(Action a)
	{
		int s = session;
		pending.Add(() => { if (s == session) a(); });
		if (handler == null)
		{
			var go = new GameObject("PhotonMono");
			UnityEngine.Object.DontDestroyOnLoad(go);
			handler = go.AddComponent<PhotonHandler>();
		}
	}

	// Delivers the replies posted before this frame.
	internal static void Service()
	{
		if (pending.Count == 0) return;
		var now = pending; pending = new List<Action>();
		foreach (var a in now) a();
	}

	internal static void ResetAll()
	{
		session++; pending.Clear(); roomOpInFlight = false; offline = false; roomObjects.Clear(); state = ConnectionState.Disconnected; currentRoom = null;
		local = new PhotonPlayer(-1, ""); protocol = ConnectionProtocol.Udp; PingCloudRegions.overriddenRegion = null;
		if (handler != null) UnityEngine.Object.Destroy(handler.gameObject);
		handler = null; PhotonView.ResetIds();
	}
}
