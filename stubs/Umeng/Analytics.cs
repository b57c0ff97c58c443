// Stand-in for Umeng analytics (Umeng): Analytics, GA, GA.PaySource, Call (the shared record of calls).
using System.Collections.Generic;

namespace Umeng
{
	// One recorded call: name ("GA.StartLevel", "Social.DirectShare", ...) and its arguments.
	public class Call
	{
		public string name; public object[] args;
		public Call(string name, params object[] args) { this.name = name; this.args = args; }
		public override string ToString() { return name + "(" + string.Join(", ", args) + ")"; }
	}

	public class Analytics
	{
		public static readonly List<Call> calls = new List<Call>();   // every call, in order (GA.calls is the same list)
		public static string appKey, channelId;
		public static bool logEnabled;
		protected static void Record(string name, params object[] args) { calls.Add(new Call(name, args)); }

		public static void StartWithAppKeyAndChannelId(string appKey, string channelId) { Analytics.appKey = appKey; Analytics.channelId = channelId; Record("Analytics.StartWithAppKeyAndChannelId", appKey, channelId); }
		public static void SetLogEnabled(bool value) { logEnabled = value; Record("Analytics.SetLogEnabled", value); }
	}

	public class GA : Analytics
	{
		public enum PaySource { MM, WOShop, NJJD }
		public static void StartLevel(string level) { Record("GA.StartLevel", level); }
		public static void FinishLevel(string level) { Record("GA.FinishLevel", level); }
		public static void FailLevel(string level) { Record("GA.FailLevel", level); }
		public static void Pay(double cash, PaySource source, string item, int amount, double price) { Record("GA.Pay", cash, source, item, amount, price); }
		public static void Buy(string item, int amount, double price) { Record("GA.Buy", item, amount, price); }
	}
}
