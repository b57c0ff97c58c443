/*
 * Static helpers for ads, message boxes and the device ID; every entry point first calls
 * PrepareAdModObject, and GetPhoneID returns Unity's SystemInfo.deviceUniqueIdentifier.
 */
using UnityEngine;

public class AndroidNative : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public static void PrepareAdModObject ()
	{
	}

	public static void InitBanner ()
	{
		PrepareAdModObject ();
	}

	public static void RequestAd ()
	{
		PrepareAdModObject ();
	}

	public static string GetPhoneID ()
	{
		PrepareAdModObject ();

		string id = SystemInfo.deviceUniqueIdentifier;
		return id;
	}

	public static void ShowMessageBox (string strTitle, string strMessage)
	{
		PrepareAdModObject ();
	}
}
