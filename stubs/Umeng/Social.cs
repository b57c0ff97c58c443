// Stand-in for Umeng social sharing (global namespace): Social, Social.ShareDelegate, Platform.
public enum Platform { WEIXIN_CIRCLE }

public class Social
{
	public delegate void ShareDelegate(Platform platform, int stCode, string errorMsg);
	const int SuccessCode = 200;   // the status code the service answers a finished share with

	public static string appKey, wechatAppId, shareTitle, shareContent, targetUrl;

	public static void SetAppKey(string appKey) { Social.appKey = appKey; Umeng.Analytics.calls.Add(new Umeng.Call("Social.SetAppKey", appKey)); }
	public static void SetWechatAppId(string appId) { wechatAppId = appId; Umeng.Analytics.calls.Add(new Umeng.Call("Social.SetWechatAppId", appId)); }
	public static void SetShareContent(string title, string content) { shareTitle = title; shareContent = content; Umeng.Analytics.calls.Add(new Umeng.Call("Social.SetShareContent", title, content)); }
	public static void SetTargetUrl(string url) { targetUrl = url; Umeng.Analytics.calls.Add(new Umeng.Call("Social.SetTargetUrl", url)); }

	// Records the share and answers at once as the service does after a finished share.
	public static void DirectShare(Platform platform, string text, string imagePath, ShareDelegate callback)
	{
		Umeng.Analytics.calls.Add(new Umeng.Call("Social.DirectShare", platform, text, imagePath));
		if (callback != null) callback(platform, SuccessCode, "");
	}
}
