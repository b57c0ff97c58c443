// Stand-in for Umeng social sharing (global namespace): Social, Social.ShareDelegate, Platform.
public enum Platform { WEIXIN_CIRCLE }

public class Social
{
	public delegate void ShareDelegate(Platform platform, int stCode, string errorMsg);
	const int SuccessCode = 200, FailCode = -1;   // the status codes the service answers a finished / failed share with
	static ShareDelegate pending;                 // the callback of the share still waiting for its answer
	static Platform pendingPlatform;

	public static string appKey, wechatAppId, shareTitle, shareContent, targetUrl;

	public static void SetAppKey(string appKey) { Social.appKey = appKey; Umeng.Analytics.calls.Add(new Umeng.Call("Social.SetAppKey", appKey)); }
	public static void SetWechatAppId(string appId) { wechatAppId = appId; Umeng.Analytics.calls.Add(new Umeng.Call("Social.SetWechatAppId", appId)); }
	public static void SetShareContent(string title, string content) { shareTitle = title; shareContent = content; Umeng.Analytics.calls.Add(new Umeng.Call("Social.SetShareContent", title, content)); }
	public static void SetTargetUrl(string url) { targetUrl = url; Umeng.Analytics.calls.Add(new Umeng.Call("Social.SetTargetUrl", url)); }

	// Records the share and keeps its callback: only a test's own AnswerShared / AnswerFailed call answers it.
	public static void DirectShare(Platform platform, string text, string imagePath, ShareDelegate callback)
	{
		Umeng.Analytics.calls.Add(new Umeng.Call("Social.DirectShare", platform, text, imagePath));
		pending = callback; pendingPlatform = platform;
	}

	// Test-only: the service reports the waiting share finished, or failed with the message.
	public static void AnswerShared() { Answer(SuccessCode, ""); }
	public static void AnswerFailed(string errorMsg) { Answer(FailCode, errorMsg); }

	static void Answer(int stCode, string errorMsg)
	{
		ShareDelegate callback = pending;
		pending = null;
		if (callback != null) callback(pendingPlatform, stCode, errorMsg);
	}
}
