// Stand-in for PreviewLabs PlayerPrefs: PlayerPrefs (an in-memory store that travels inside the game's save XML).
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace PreviewLabs
{
	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in this dictionary. The PreviewLabs PlayerPrefs writes its table to a
		/// file when flushed; here the values leave memory only when Serialize writes them into the
		/// caller's XML.
		/// </summary>
		static readonly Dictionary<string, object> store = new Dictionary<string, object>();
		static readonly CultureInfo inv = CultureInfo.InvariantCulture;

		public static bool HasKey(string key) { return store.ContainsKey(key); }
		public static void DeleteAll() { store.Clear(); }   // for hosts/tests (not called by src)

		public static void SetInt(string key, int value) { store[key] = value; }
		public static void SetFloat(string key, float value) { store[key] = value; }
		public static void SetString(string key, string value) { store[key] = value ?? ""; }
		public static void SetBool(string key, bool value) { store[key] = value; }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return store.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
		public static string GetString(string key) { object v; return store.TryGetValue(key, out v) && v is string s ? s : ""; }
		public static bool GetBool(string key) { object v; return store.TryGetValue(key, out v) && v is bool b && b; }

		// Writes every entry as <Pref key=".." type="int|float|string|bool" value=".."/> under node.
		public static void Serialize(XmlDocument xml, XmlNode node)
		{
			foreach (KeyValuePair<string, object> kv in store)
			{
				XmlElement e = xml.CreateElement("Pref");
				e.SetAttribute("key", kv.Key);
				string type, value;
				switch (kv.Value)
				{
					case int i: type = "int"; value = i.ToString(inv); break;
					case float f: type = "float"; value = f.ToString("R", inv); break;
					case bool b: type = "bool"; value = b ? "true" : "false"; break;
					default: type = "string"; value = (string)kv.Value; break;
				}
				e.SetAttribute("type", type);
				e.SetAttribute("value", value);
				node.AppendChild(e);
			}
		}

		// Replaces the store with the <Pref> children of node.
		public static void Deserialize(XmlDocument xml, XmlNode node)
		{
			store.Clear();
			foreach (XmlNode n in node.ChildNodes)
			{
				XmlElement e = n as XmlElement;
				if (e == null || e.Name != "Pref" || !e.HasAttribute("key")) continue;
				string key = e.GetAttribute("key"), value = e.GetAttribute("value");
				switch (e.GetAttribute("type"))
				{
					case "int": store[key] = int.Parse(value, inv); break;
					case "float": store[key] = float.Parse(value, inv); break;
					case "bool": store[key] = value == "true"; break;
					default: store[key] = value; break;
				}
			}
		}
	}
}
