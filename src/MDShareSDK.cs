/*
 * Wraps ShareSDK calls for the WeChat timeline platform: authorization, user info, a share menu
 * and a direct share view. Each call passes a result delegate that the SDK calls back. The auth
 * and user-info handlers branch on the state but take no action. The share handler hides the wait
 * overlay, logs the outcome and gives a one-time diamond reward on the first successful share.
 */
using UnityEngine;
using System.Collections;
using cn.sharesdk.unity3d;

public class MDShareSDK : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Closes the SDK session. Later share calls depend on how the SDK handles a closed session.
	/// </summary>
	public void Clear()
	{
 	    ShareSDK.close();
	}
	
	public void Authorize()
	{
		cn.sharesdk.unity3d.AuthResultEvent resultEvent = new cn.sharesdk.unity3d.AuthResultEvent(AuthResultHandler);
		ShareSDK.authorize(cn.sharesdk.unity3d.PlatformType.WeChatTimeline, resultEvent);
	}
	
    public void GetUserInfo()
	{
		cn.sharesdk.unity3d.GetUserInfoResultEvent resultEvent = new cn.sharesdk.unity3d.GetUserInfoResultEvent(GetUserInfoResultHandler);
		ShareSDK.getUserInfo(cn.sharesdk.unity3d.PlatformType.WeChatTimeline, resultEvent);
	}  
    
    public void ShowShareMenu()
    {
    	
		Hashtable content = new Hashtable();
		content["content"] = string.Empty;
		content["image"] = "http://bbs.studio-forum.example/metal_defense/MetalDefense_Icon.png";
		content["title"] = string.Empty;///*标题，仅QQ空间使用*/
		content["description"] = string.Empty;///*描述，仅QQ空间使用*/
		content["url"] = "http://www.game-maker.example/mmetaldefense";///*仅在微信（腾讯微博是秘密）使用*/
		content["type"] = System.Convert.ToString(2);///*微信分享时，设置内容类型为网址*/
		content["siteUrl"] = "http://www.game-maker.example/mmetaldefense";///*QQ空间分享是使用*/
		content["site"] = "Metal Defense";///*RenRen是使用*/
		content["musicUrl"] = "http://mp3.mwap8.com/destdir/Music/2009/20090601/ZuiXuanMinZuFeng20090601119.mp3";///*QQ空间和微信（吗、链接）分享时使用*/

		// The menu lists only the timeline platform and is anchored at 100,100 with its arrow
		// pointing up.
		cn.sharesdk.unity3d.PlatformType[] platforms = new cn.sharesdk.unity3d.PlatformType[]{ cn.sharesdk.unity3d.PlatformType.WeChatTimeline };
		ShareResultEvent resultEvent = new ShareResultEvent(ShareResultHandler);
		ShareSDK.showShareMenu(platforms, content, 100, 100, MenuArrowDirection.Up, resultEvent);
		
	}   
	
	public void ShowShareView(string title,string strContent)
	{
		// Shows the wait overlay before the share opens. ShareResultHandler hides it, so the
		// overlay stays up until the SDK reports a result.
		MDHelper.GetUIManager().uiControlWait.Show(true);
		Hashtable content = new Hashtable();
		
		content["content"] = string.Empty;
		content["image"] = "http://bbs.studio-forum.example/metal_defense/MetalDefense_Icon.png";
		content["title"] = strContent;///*标题，仅QQ空间使用*/
		content["description"] = string.Empty;///*描述，仅QQ空间使用*/
		content["url"] = "http://www.game-maker.example/hjtf";///*仅在微信（腾讯微博是秘密）使用*/
		content["type"] = System.Convert.ToString(2);///*微信分享时，设置内容类型为网址*/
		content["siteUrl"] = "http://www.game-maker.example/hjtf";///*QQ空间分享是使用*/
		content["site"] = "Metal Defense";///*RenRen是使用*/
		content["musicUrl"] = "http://mp3.mwap8.com/destdir/Music/2009/20090601/ZuiXuanMinZuFeng20090601119.mp3";///*QQ空间和微信（吗、链接）分享时使用*/
		ShareResultEvent resultEvent = new ShareResultEvent(ShareResultHandler);
		ShareSDK.showShareView(cn.sharesdk.unity3d.PlatformType.WeChatTimeline, content, resultEvent);
		 
	}

	void AuthResultHandler(ResponseState state,PlatformType type, Hashtable error)
    {		
		string strResult = string.Empty;
		if (state == ResponseState.Success)
		{		
		}
		else if (state == ResponseState.Fail)
		{		
		}
		else if (state == ResponseState.Cancel)
		{
		}		
    }
	
	void GetUserInfoResultHandler(ResponseState state, PlatformType type, Hashtable user, Hashtable error)
	{
		string strResult = string.Empty;
		if (state == ResponseState.Success)
		{		
		}
		else if (state == ResponseState.Fail)
		{
		}
		else if (state == ResponseState.Cancel)
		{	
		}		
	}
	
	void ShareResultHandler(ResponseState state, PlatformType type, Hashtable shareInfo, Hashtable error, bool end)
	{
		// Hides the wait overlay for every result state. This also happens for shares started from
		// ShowShareMenu, which does not show the overlay.
		MDHelper.GetUIManager().uiControlWait.Show(false);
		
		string strResult = string.Empty;
		if (state == ResponseState.Success)
		{
			print ("share result :");
			strResult = MiniJSON.jsonEncode(shareInfo);
			print (strResult);
			
			// The saved flag makes the reward one-time. For example, with 50 diamonds and a reward
			// of 10, the first success gives 60, sets the flag, shows the unlock tip and refreshes
			// the result board. Later successes leave 60.
			if(!PreviewLabs.PlayerPrefs.GetBool("guide_Facebook_Share_Bonus"))
			{
				int		rd = MDHelper.GetPlayer().shareDiamondReward;
				PreviewLabs.PlayerPrefs.SetBool("guide_Facebook_Share_Bonus",true);		
				MDHelper.GetPlayer().Diamonds = MDHelper.GetPlayer().Diamonds + rd ;
				
				MDHelper.GetUIManager().uiControlUnlockTipWnd.ShowUnlockDiamond(rd);	
				MDHelper.GetUIManager().uiControlResultBoard.UpdateUI();
			}		
		}
		else if (state == ResponseState.Fail)
		{
			// Builds the failure text from the error table's code and message entries.
			strResult = "fail! error code = " + error["error_code"] + "; error msg = " + error["error_msg"];
			print("fail! error code = " + error["error_code"] + "; error msg = " + error["error_msg"]);
		}
		else if (state == ResponseState.Cancel)
		{
			strResult = "cancel !";
			print("cancel !");
		}		
				
	}
 	
	
	/// <summary>
	/// Ignores result and shows a message box with fixed title and text.
	/// </summary>
	public void OnGarraRioCallBack(string result)
	{
		MDHelper.GetUIManager().ShowMessageBox( "OnGarraRioCallback","result2");
	}
	
}
