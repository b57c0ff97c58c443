/*
 * A lazily created singleton that wraps a Java helper class through Unity's Android bridge; Init
 * must run first because it sets the class reference that Buy and GetChannel use.
 */
using UnityEngine;

public class MDMMGarraRio
{
	AndroidJavaClass javaClass;
	static MDMMGarraRio _instance = null;

	public static MDMMGarraRio Instance {
		get {
			if (_instance == null) {
				_instance = new MDMMGarraRio ();
			}

			return _instance;
		}		
	}

	void Start ()
	{
	
	}

	void Update ()
	{
	
	}

	public void Init (string callbackObject, string callbackFun)
	{
		javaClass = new AndroidJavaClass ("com.selnolia.metaldefense.garrario.GarrarioHelper");
		AndroidJavaClass cs = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = cs.GetStatic<AndroidJavaObject> ("currentActivity");
		// Helper calls run on the Android UI thread via the current activity; javaClass is set
		// before this, so GetChannel works as soon as Init returns.
		jo.Call ("runOnUiThread", new AndroidJavaRunnable (() =>
		{
			javaClass.CallStatic ("Init", SystemInfo.deviceUniqueIdentifier);
			javaClass.CallStatic ("SetCallBack", callbackObject, callbackFun);
		}));
	}

	public void Buy (string identifier)
	{
		AndroidJavaClass cs = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = cs.GetStatic<AndroidJavaObject> ("currentActivity");
		jo.Call ("runOnUiThread", new AndroidJavaRunnable (() =>
		{
			javaClass.CallStatic ("Buy", identifier);
		}));
	}

	public string GetChannel ()
	{
		string channel = string.Empty;

		if (javaClass != null) {
			// Asks the helper for metadata under this key; before Init the result stays an empty
			// string.
			channel = javaClass.CallStatic<string> ("GetMetaData", "UMENG_CHANNEL"); 
		}
		return channel;
	}

	public bool IsOpenMusic ()
	{
		bool ret = true;

		return ret;

	}

	public void DestoryGarraRio ()
	{
	}

	public void ShowExitComfirm (string callbackObject, string callbackFun)
	{
	}

}
