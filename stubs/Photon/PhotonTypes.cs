// Stand-in for Photon PUN: PhotonTargets, ConnectionState, CloudServerRegion, PhotonPlayer, PhotonMessageInfo, PhotonStream, RoomInfo, Room, PingCloudRegions.
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public enum PhotonTargets { Others, MasterClient }

public enum ConnectionState { Disconnected, Connecting, Connected }

public enum CloudServerRegion { EU, US, Asia, Japan }

public class PhotonPlayer
{
	internal int id;
	public string name { get; set; }
	internal PhotonPlayer(int id, string name) { this.id = id; this.name = name; }
	public override string ToString() { return "#" + id + " '" + name + "'"; }
}

public class PhotonMessageInfo
{
	public readonly PhotonPlayer sender;
	public readonly double timestamp;
	public readonly PhotonView photonView;
	public PhotonMessageInfo(PhotonPlayer sender, double timestamp, PhotonView view) { this.sender = sender; this.timestamp = timestamp; photonView = view; }
}

public class PhotonStream
{
	readonly List<object> data = new List<object>();
	int readPos;
	public PhotonStream(bool write, object[] incomingData = null) { isWriting = write; if (incomingData != null) data.AddRange(incomingData); }
	public bool isWriting { get; private set; }
	public void SendNext(object obj) { data.Add(obj); }
	public object ReceiveNext() { return readPos < data.Count ? data[readPos++] : null; }
	public object[] ToArray() { return data.ToArray(); }
}

public class RoomInfo
{
	readonly Hashtable props = new Hashtable();
	public string name { get; private set; }
	public int maxPlayers { get; private set; }
	public Hashtable customProperties { get { return props; } }
	internal RoomInfo(string name, int maxPlayers, Hashtable customProperties)
	{
		this.name = name; this.maxPlayers = maxPlayers;
		if (customProperties != null) foreach (var kv in customProperties) props[kv.Key] = kv.Value;
	}
}

public class Room : RoomInfo
{
	internal PhotonPlayer master;
	internal readonly List<PhotonPlayer> others = new List<PhotonPlayer>();   // players a test let join
	internal Room(string name, int maxPlayers, Hashtable customProperties, PhotonPlayer master) : base(name, maxPlayers, customProperties) { this.master = master; }
}

public class PingCloudRegions : UnityEngine.MonoBehaviour
{
	internal static CloudServerRegion? overriddenRegion;
	/// <summary>
	/// Only stored here; in PUN the override makes the next cloud connect use this region without
	/// pinging.
	/// </summary>
	public static void OverrideRegion(CloudServerRegion region) { overriddenRegion = region; }
	public static void StopAllPing() { }
}
