// Stand-in for Photon PUN: Photon.MonoBehaviour, PhotonView.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		// The PhotonView on the same GameObject, or null.
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}

public class PhotonView : Photon.MonoBehaviour
{
	static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
	static int lastId;
	int id;

	public int viewID
	{
		get { return id; }
		set { if (id != 0 && Find(id) == this) views.Remove(id); id = value; if (value != 0) views[value] = this; }
	}
	public PhotonPlayer owner { get; internal set; }       // null for a scene view (owned by the master client)
	public object[] instantiationData { get; set; }
	public bool isMine { get { return owner != null ? owner == PhotonNetwork.player : PhotonNetwork.isMasterClient; } }

	public void RPC(string methodName, PhotonTargets target, params object[] parameters) { PhotonNetwork.RPC(this, methodName, target, parameters); }

	void Awake() { EnsureId(); }
	void OnDestroy() { if (Find(id) == this) views.Remove(id); }

	// Gives this view a fresh id unless it already holds one no other live view uses.
	internal void EnsureId()
	{
		if (id != 0 && (Find(id) == null || Find(id) == this)) { views[id] = this; return; }
		do lastId++; while (Find(lastId) != null);
		viewID = lastId;
	}

	internal static PhotonView Find(int viewID)
	{
		PhotonView v;
		if (!views.TryGetValue(viewID, out v)) return null;
		if (v == null) { views.Remove(viewID); return null; }      // destroyed (Unity null)
		return v;
	}
	internal static void ResetIds() { views.Clear(); lastId = 0; }

	// Runs the [RPC] method of that name on every component of this object whose parameters take the
	// arguments as they are (a trailing PhotonMessageInfo is optional). Logs an error when none does.
	internal void Execute(string methodName, object[] args, PhotonMessageInfo info)
	{
		int found = 0;
		foreach (var comp in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
		{
			if ((object)comp == null) continue;
			foreach (var m in RpcMethods(comp.GetType()))
			{
				if (m.Name != methodName) continue;
				var ps = m.GetParameters();
				bool withInfo = ps.Length == args.Length + 1 && ps[args.Length].ParameterType == typeof(PhotonMessageInfo);
				if (ps.Length != args.Length && !withInfo) continue;
				bool ok = true;
				for (int i = 0; i < args.Length && ok; i++)
					ok = args[i] == null ? !ps[i].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[i].ParameterType) != null
					                     : ps[i].ParameterType.IsInstanceOfType(args[i]);
				if (!ok) continue;
				found++;
				object[] call = withInfo ? args.Concat(new object[] { info }).ToArray() : args;
				try { m.Invoke(comp, call); }
				catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
				break;
			}
		}
		if (found == 0)
			Debug.LogError("PhotonView with ID " + id + " has no method \"" + methodName + "\" marked with the [RPC] attribute that takes the arguments ("
				+ string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)) + ") on GameObject " + gameObject.name);
	}

	static readonly Dictionary<Type, MethodInfo[]> rpcCache = new Dictionary<Type, MethodInfo[]>();
	static MethodInfo[] RpcMethods(Type t)
	{
		MethodInfo[] ms;
		if (rpcCache.TryGetValue(t, out ms)) return ms;
		var list = new List<MethodInfo>();
		for (var k = t; k != null && k != typeof(UnityEngine.MonoBehaviour); k = k.BaseType)
			list.AddRange(k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.Where(m => m.IsDefined(typeof(RPC), false)));
		return rpcCache[t] = list.ToArray();
	}
}
