// Stand-in for the Android billing SDK (the Java class GarrarioHelper that MDMMGarraRio drives through AndroidJavaClass).
using UnityEngine;

namespace AndroidBilling
{
	// Answers every purchase UNPAID. Only a test's own AnswerPaid call reports a payment.
	public static class GarrarioHelper
	{
		public static string deviceId { get; private set; }
		public static string callbackObject { get; private set; }
		public static string callbackFun { get; private set; }
		public static string lastBoughtId { get; private set; }

		public static void Init(string deviceId) { GarrarioHelper.deviceId = deviceId; }
		public static void SetCallBack(string callbackObject, string callbackFun) { GarrarioHelper.callbackObject = callbackObject; GarrarioHelper.callbackFun = callbackFun; }
		public static string GetMetaData(string key) { return ""; }

		public static void Buy(string id) { lastBoughtId = id; Answer("fail|" + id); }

		// Test-only: reports the product as paid.
		public static void AnswerPaid(string id) { Answer("succ|" + id); }

		public static void Reset() { deviceId = callbackObject = callbackFun = lastBoughtId = null; }

		static void Answer(string result)
		{
			var go = string.IsNullOrEmpty(callbackObject) ? null : GameObject.Find(callbackObject);
			if (go == null) { Debug.LogWarning("GarrarioHelper: callback object '" + callbackObject + "' not found; result " + result + " dropped."); return; }
			go.SendMessage(callbackFun, result);
		}
	}
}
