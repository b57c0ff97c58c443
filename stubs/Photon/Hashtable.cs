// Stand-in for Photon3Unity3D (ExitGames.Client.Photon): Hashtable, ConnectionProtocol.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public Hashtable() { }
		// A missing key reads as null instead of throwing.
		public new object this[object key]
		{
			get { object v; return key != null && TryGetValue(key, out v) ? v : null; }
			set { base[key] = value; }
		}
	}

	public enum ConnectionProtocol { Udp, Tcp }
}
