// Stand-in for ShareSDK (cn.sharesdk.unity3d): AndroidUtils (the Android bridge; keeps what it is told, answers nothing by itself).
using System.Collections;
using System.Collections.Generic;

namespace cn.sharesdk.unity3d
{
	public class AndroidUtils
	{
		static AndroidUtils instance;
		public static AndroidUtils getInstance() { return instance ?? (instance = new AndroidUtils()); }

		public string appKey, gameObjectName;
		public bool started;
		public readonly Dictionary<int, Hashtable> platformConfigs = new Dictionary<int, Hashtable>();
		public readonly HashSet<int> authorizedPlatforms = new HashSet<int>();
		public readonly List<string> actionCallbacks = new List<string>();
		// The last request of each kind, with the callback the caller handed over (a host/test may answer it).
		public int lastPlatform = -1;
		public Hashtable lastContent;
		public AuthResultEvent authCallback;
		public GetUserInfoResultEvent userInfoCallback;
		public ShareResultEvent shareCallback;
		public int shareCount;

		public void initSDK(string appKey) { this.appKey = appKey; started = true; }
		public void stopSDK() { started = false; }
		public void setGameObject(string gameObject) { gameObjectName = gameObject; }
		public void setPlatformConfig(int platform, Hashtable configs) { platformConfigs[platform] = configs; }
		/// <summary>
		/// The ShareSDK bridge passes this to its Java side to log in to the platform. Here it only
		/// records the platform and callback, and authCallback runs only if a host calls it.
		/// </summary>
		public void authorize(int platform, AuthResultEvent callback) { lastPlatform = platform; authCallback = callback; }
		public void removeAccount(int platform) { authorizedPlatforms.Remove(platform); }
		public bool isValid(int platform) { return authorizedPlatforms.Contains(platform); }
		public void showUser(int platform, GetUserInfoResultEvent callback) { lastPlatform = platform; userInfoCallback = callback; }
		public void share(int platform, Hashtable content, ShareResultEvent callback) { lastPlatform = platform; lastContent = content; shareCallback = callback; shareCount++; }
		public void onekeyShare(Hashtable content, ShareResultEvent callback) { lastPlatform = -1; lastContent = content; shareCallback = callback; shareCount++; }
		public void onActionCallback(string data) { actionCallbacks.Add(data); }
	}
}
