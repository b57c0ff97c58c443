// Stand-in for ShareSDK (cn.sharesdk.unity3d): MiniJSON (JSON text of tables, lists, strings, numbers, booleans).
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace cn.sharesdk.unity3d
{
	public class MiniJSON
	{
		/// <summary>
		/// Only encoding is given here; ShareSDK's MiniJSON also offers jsonDecode, which this stub
		/// lacks.
		/// </summary>
		public static string jsonEncode(object json) { StringBuilder sb = new StringBuilder(); Write(sb, json); return sb.ToString(); }

		static void Write(StringBuilder sb, object v)
		{
			switch (v)
			{
				case null: sb.Append("null"); return;
				case string s: WriteString(sb, s); return;
				case char c: WriteString(sb, c.ToString()); return;
				case bool b: sb.Append(b ? "true" : "false"); return;
				case Enum e: WriteString(sb, e.ToString()); return;
				case IDictionary d:
					sb.Append('{'); bool first = true;
					foreach (DictionaryEntry kv in d) { if (!first) sb.Append(','); first = false; WriteString(sb, Convert.ToString(kv.Key, CultureInfo.InvariantCulture)); sb.Append(':'); Write(sb, kv.Value); }
					sb.Append('}'); return;
				case IEnumerable list:
					sb.Append('['); bool f = true;
					foreach (object o in list) { if (!f) sb.Append(','); f = false; Write(sb, o); }
					sb.Append(']'); return;
				case float fl: sb.Append(fl.ToString("R", CultureInfo.InvariantCulture)); return;
				case double db: sb.Append(db.ToString("R", CultureInfo.InvariantCulture)); return;
				case IConvertible n when v is sbyte || v is byte || v is short || v is ushort || v is int || v is uint || v is long || v is ulong || v is decimal:
					sb.Append(n.ToString(CultureInfo.InvariantCulture)); return;
				default: WriteString(sb, v.ToString()); return;
			}
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default: if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c); break;
				}
			}
			sb.Append('"');
		}
	}
}
