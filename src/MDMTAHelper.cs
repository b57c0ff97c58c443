/*
 * Wraps Umeng analytics for the game. Static string constants name events and parameters. StartMTA
 * starts Umeng.Analytics with an app key chosen by platform and the channel from
 * MDHelper.GetChannel. The level start, finish and fail hooks forward level names to Umeng.GA, and
 * the pay methods report real-money and virtual-currency purchases. Keyed custom events are routed
 * by event name to per-event checks that sort the player by star count into brackets from 20 up to
 * 183 and above. The tracking members are static, so callers need no instance of this component.
 */
using UnityEngine;
using System.Collections.Generic;

public class MDMTAHelper : MonoBehaviour {
	
	
	/// <summary>
	/// Event names passed as e to the tracking methods; MTATrackCustomEventWithKeyValue compares
	/// against KEY_SELECT_ACTOR, KEY_BUILD_ACTOR and KEY_SELECT_WEAPON by plain string equality.
	/// </summary>
	public static string KEY_BUTTON_CLICK_PLAY = "KEY_BUTTON_CLICK_PLAY";
	public static string KEY_BUTTON_CLICK_PLAYVS = "KEY_BUTTON_CLICK_PLAYVS";
	public static string KEY_BUTTON_CLICK_OPTION = "KEY_BUTTON_CLICK_OPTION";
	public static string KEY_BUTTON_CLICK_HELP = "KEY_BUTTON_CLICK_HELP";
	public static string KEY_BUTTON_CLICK_SOLDIER = "KEY_BUTTON_CLICK_SOLDIER";
	public static string KEY_BUTTON_CLICK_MACHINE = "KEY_BUTTON_CLICK_MACHINE";
	public static string KEY_BUTTON_CLICK_SKILL = "KEY_BUTTON_CLICK_SKILL";
	public static string KEY_BUTTON_CLICK_SELECT_SOLDIER = "KEY_BUTTON_CLICK_SELECT_SOLDIER";
	public static string KEY_BUTTON_CLICK_SELECT_MACHINE = "KEY_BUTTON_CLICK_SELECT_MACHINE";
	public static string KEY_BUTTON_CLICK_SELECT_SKILL = "KEY_BUTTON_CLICK_SELECT_SKILL";
	public static string KEY_BUTTON_CLICK_SELECT_LEVEL = "KEY_BUTTON_CLICK_SELECT_LEVEL";
	
	public static string KEY_BUTTON_CLICK_PAUSE = "KEY_BUTTON_CLICK_PAUSE";
	public static string KEY_BUTTON_CLICK_2X = "KEY_BUTTON_CLICK_2X";
	public static string KEY_BUTTON_CLICK_GAMECENTER = "KEY_BUTTON_CLICK_GAMECENTER";
	public static string KEY_BUTTON_CLICK_LEADERBOARD = "KEY_BUTTON_CLICK_LEADERBOARD";
	public static string KEY_BUTTON_CLICK_ACTIVITY = "KEY_BUTTON_CLICK_ACTIVITY";
	public static string KEY_START_2X = "KEY_START_2X";
	
	/// <summary>
	/// Star-bracket variants of the select, build and weapon events; the name suffixes match the
	/// lower star bounds tested in the Check methods.
	/// </summary>
	public static string KEY_SELECT_ACTOR = "KEY_SELECT_ACTOR";
	public static string KEY_SELECT_ACTOR_20 = "KEY_SELECT_ACTOR_20";
	public static string KEY_SELECT_ACTOR_50 = "KEY_SELECT_ACTOR_50";
	public static string KEY_SELECT_ACTOR_100 = "KEY_SELECT_ACTOR_100";
	public static string KEY_SELECT_ACTOR_150 = "KEY_SELECT_ACTOR_150";
	public static string KEY_SELECT_ACTOR_183 = "KEY_SELECT_ACTOR_183";
	
	public static string KEY_BUILD_ACTOR = "KEY_BUILD_ACTOR";
	public static string KEY_BUILD_ACTOR_20 = "KEY_BUILD_ACTOR_20";
	public static string KEY_BUILD_ACTOR_50 = "KEY_BUILD_ACTOR_50";
	public static string KEY_BUILD_ACTOR_100 = "KEY_BUILD_ACTOR_100";
	public static string KEY_BUILD_ACTOR_150 = "KEY_BUILD_ACTOR_150";
	public static string KEY_BUILD_ACTOR_183 = "KEY_BUILD_ACTOR_183";
	
	public static string KEY_SELECT_WEAPON = "KEY_SELECT_WEAPON";
	public static string KEY_SELECT_WEAPON_20 = "KEY_SELECT_WEAPON_50";
	public static string KEY_SELECT_WEAPON_50 = "KEY_SELECT_WEAPON_50";
	public static string KEY_SELECT_WEAPON_100 = "KEY_SELECT_WEAPON_100";
	public static string KEY_SELECT_WEAPON_150 = "KEY_SELECT_WEAPON_150";
	public static string KEY_SELECT_WEAPON_183 = "KEY_SELECT_WEAPON_180";
	
	public static string KEY_SHOOT_NORAML = "KEY_SHOOT_NORAML";
	public static string KEY_SHOOT_NORAML_BUTTON = "KEY_SHOOT_NORAML_BUTTON";
	public static string KEY_SHOOT_HARD = "KEY_SHOOT_HARD";
	public static string KEY_SHOOT_HARD_BUTTON = "KEY_SHOOT_HARD_BUTTON";
	
	public static string KEY_LOGIN = "KEY_LOGIN";
	
	public static string KEY_LEVEL_WIN = "KEY_LEVEL_WIN";
	public static string KEY_LEVEL_LOST = "KEY_LEVEL_LOST";
	public static string KEY_LEVEL_LOST_FIRST = "KEY_LEVEL_LOST_FIRST";
	
	public static string KEY_VERSION_MACHINE_VER = "KEY_VERSION_MACHINE_VER";
	public static string KEY_VERSION_MACHINE_VER_FIRST = "KEY_VERSION_MACHINE_VER_FIRST";
	public static string KEY_VERSION_IOS_VER = "KEY_VERSION_IOS_VER";
	public static string KEY_VERSION_IOS_VER_FIRST = "KEY_VERSION_IOS_VER_FIRST";
	
	public static string PARAM_TYPE = "PARAM_TYPE";
	public static string PARAM_BOOL = "PARAM_BOOL";
	public static string PARAM_NAME = "PARAM_NAME";
	public static string PARAM_INT = "PARAM_INT";
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public static void StartMTA()
	{
		string appKey = string.Empty;
		// The app key is picked by runtime platform, iPhone or Android; the channel id is the same
		// value that MTAPay reads.
		if ( Application.platform == RuntimePlatform.IPhonePlayer )
		{
			appKey = "YOUR_IOS_APP_KEY";
		}
		else if ( Application.platform == RuntimePlatform.Android )
		{
			appKey = "YOUR_ANDROID_APP_KEY";
		}
		
		string channelId = MDHelper.GetChannel();
		Umeng.Analytics.StartWithAppKeyAndChannelId(appKey, channelId);
		// Logging is switched on only after the session has been started with the key and channel.
		Umeng.Analytics.SetLogEnabled(true);
	}
	
	public static void MTATrackError(string error)
	{
	}
	
	public static void MTATrackCustomEvent(string e)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
	}
	
	// 统计带自定义字段事件
	public static void MTATrackCustomEventWithKeyValue(string e, string key, string v)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add(key, v);
		
		// Routes by exact event name; any other event name gets no further handling here.
		if ( e == KEY_SELECT_ACTOR )
		{
			CheckSelectActor(e, key, v);
		}
		else if ( e == KEY_BUILD_ACTOR )
		{
			CheckBuildActor(e, key, v);
		}
		else if ( e == KEY_SELECT_WEAPON )
		{
			CheckSelectWeapon(e, key, v);
		}
	}
	
	private static void CheckSelectActor(string e, string key, string v)
	{
		if ( e == KEY_SELECT_ACTOR )
		{
			// The star brackets are disjoint: 20 to 49, 50 to 99, 100 to 149, 150 to 182, and 183
			// or more. Below 20 stars, no bracket applies.
			int nStar = MDHelper.GetPlayer().Stars;
			Dictionary<string, string> dic = new Dictionary<string, string>();
			dic.Add(key, v);
			if ( nStar >= 20 && nStar < 50 )
			{
			}
			else if ( nStar >= 50 && nStar < 100 )
			{
			}
			if ( nStar >= 100 && nStar < 150 )
			{
			}
			if ( nStar >= 150 && nStar < 183 )
			{
			}
			if ( nStar >= 183 )
			{
			}
		}
	}
	
	private static void CheckBuildActor(string e, string key, string v)
	{
		if ( e == KEY_BUILD_ACTOR )
		{
			// Uses the same disjoint star brackets as CheckSelectActor, read from the current
			// player's Stars.
			int nStar = MDHelper.GetPlayer().Stars;
			Dictionary<string, string> dic = new Dictionary<string, string>();
			dic.Add(key, v);
			if ( nStar >= 20 && nStar < 50 )
			{
			}
			else if ( nStar >= 50 && nStar < 100 )
			{
			}
			if ( nStar >= 100 && nStar < 150 )
			{
			}
			if ( nStar >= 150 && nStar < 183 )
			{
			}
			if ( nStar >= 183 )
			{
			}
		}
	}
	
	private static void CheckSelectWeapon(string e, string key, string v)
	{
		if ( e == KEY_SELECT_WEAPON )
		{
			int nStar = MDHelper.GetPlayer().Stars;
			Dictionary<string, string> dic = new Dictionary<string, string>();
			dic.Add(key, v);
			string eventKey = string.Empty;
			// The ranges do not overlap, so even though only the first two tests are chained with
			// else, at most one key is chosen; under 20 stars no key is chosen.
			if ( nStar >= 20 && nStar < 50 )
			{
				eventKey = KEY_SELECT_WEAPON_20;
			}
			else if ( nStar >= 50 && nStar < 100 )
			{
				eventKey = KEY_SELECT_WEAPON_50;
			}
			
			if ( nStar >= 100 && nStar < 150 )
			{
				eventKey = KEY_SELECT_WEAPON_100;
			}
			if ( nStar >= 150 && nStar < 183 )
			{
				eventKey = KEY_SELECT_WEAPON_150;
			}
			if ( nStar >= 183 )
			{
				eventKey = KEY_SELECT_WEAPON_183;
			}
			if ( !string.IsNullOrEmpty(eventKey) )
			{
			}
		}
	}
	
	// 统计带自定义字段带时长事件的开始
	public static void MTATrackCustomEventBegin(string e)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
	}
	
	// 统计带自定义字段带时长事件的结束
	public static void MTATrackCustomEventEnd(string e)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
	}
	
	// 设置自定义账户
	public static void MTATrackGameUser(string name, string district, string level)
	{
	}
	
	// 关卡开始
	public static void MTALevelStart(string levelName)
	{
		// Each level hook forwards the level name unchanged to the matching Umeng.GA call.
		Umeng.GA.StartLevel(levelName);
	}
	
	// 关卡完成
	public static void MTALevelFinish(string levelName)
	{
		Umeng.GA.FinishLevel(levelName);
	}
	
	// 关卡失败
	public static void MTALevelFail(string levelName)
	{
		Umeng.GA.FailLevel(levelName);
	}
	
	// 用方式支付金额购买道具，例如微信支付两元购买1000钻石
	public static void MTAPay(float money, string item)
	{
		// The pay source defaults to MM and is switched only when the channel string matches one
		// of two names exactly, case included.
		Umeng.GA.PaySource source = Umeng.GA.PaySource.MM;
		string channel = MDHelper.GetChannel();
		if ( channel == "WOShop" )
		{
			source = Umeng.GA.PaySource.WOShop;
		}
		else if ( channel == "NJJD" )
		{
			source = Umeng.GA.PaySource.NJJD;
		}
		// 1为一份
		Umeng.GA.Pay(money, source, item, 1, money);
	}
	
	// 用虚拟币支付，例如1000钻石购买1000道具
	public static void MTAExchangePay(int diamond, string item)
	{
		// 1为一份
		Umeng.GA.Buy(item, 1, diamond);
	}
}
