// Stand-in for ShareSDK (cn.sharesdk.unity3d): PlatformType, ResponseState, MenuArrowDirection, AuthResultEvent, GetUserInfoResultEvent, ShareResultEvent.
using System.Collections;

namespace cn.sharesdk.unity3d
{
	/// <summary>
	/// ShareSDK's PlatformType lists many platforms; this stub defines only WeChatTimeline.
	/// </summary>
	public enum PlatformType { WeChatTimeline = 1 }
	public enum ResponseState { Success = 1, Fail = 2, Cancel = 3 }
	public enum MenuArrowDirection { Up = 1 }

	public delegate void AuthResultEvent(ResponseState state, PlatformType type, Hashtable error);
	public delegate void GetUserInfoResultEvent(ResponseState state, PlatformType type, Hashtable user, Hashtable error);
	public delegate void ShareResultEvent(ResponseState state, PlatformType type, Hashtable shareInfo, Hashtable error, bool end);
}
