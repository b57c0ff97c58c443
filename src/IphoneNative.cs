/*
 * Declares native iOS functions resolved through the "__Internal" library name, meaning symbols
 * linked into the player binary itself, for Game Center, ads, message boxes, in-app purchases and
 * matchmaking. Several calls take a callback object name and function name as strings rather than
 * returning a result, while simple queries return strings, numbers or flags directly. The
 * MonoBehaviour methods hold no logic, so the class is used through its static externs.
 */
using System.Runtime.InteropServices;

using UnityEngine;


public class IphoneNative : MonoBehaviour
{
	[DllImport("__Internal")]
	public static extern void InitGameCenter(string callbackObject, string callbackFunction);
	
	/// <summary>
	/// A bool return is marshalled by default as a 4-byte integer, so the native function must
	/// return a 32-bit value where nonzero means true.
	/// </summary>
	[DllImport("__Internal")]
	public static extern bool isGameCenterAvailable();

	[DllImport("__Internal")]
	public static extern void showAchievements();
	
	[DllImport("__Internal")]
	public static extern void showLeaderboard();

	[DllImport("__Internal")]
	public static extern void showLeaderboard2(string category);
	
	[DllImport("__Internal")]
	public static extern void DestoryGameCenter();
	
	[DllImport("__Internal")]
	public static extern void submitScore(int score, string category, string callbackObject, string callbackFunction);
	
	[DllImport("__Internal")]
	public static extern void submitAchivement(string AchivementName, string callbackObject, string callbackFunction);
	
	/// <summary>
	/// The runtime copies the returned native C string into a managed string and frees the native
	/// buffer, so the native side must return heap memory it no longer owns.
	/// </summary>
	[DllImport("__Internal")]
	public static extern string getIphoneUDID();
	
	[DllImport("__Internal")]
	public static extern string getPlayerName();
	
	[DllImport("__Internal")]
	public static extern string getPlayerID();
	
	[DllImport("__Internal")]
	public static extern string getLocaleIdentifier();
	
	[DllImport("__Internal")]
	public static extern bool isAuthenticated();
	
	[DllImport("__Internal")]
	public static extern void authenticateLocalUser();

	[DllImport("__Internal")]
	public static extern void showMessageBox(string title, string message);
	
	[DllImport("__Internal")]
	public static extern void getHighScore(string callbackObject, string callbackFunction);

	[DllImport("__Internal")]
	public static extern void showBuyMessageBox(string url);

	[DllImport("__Internal")]
	public static extern void initBanner();

	[DllImport("__Internal")]
	public static extern void InitSmallBanner(int posX,int y);

	[DllImport("__Internal")]
	public static extern void ShowSmallBanner(bool b);




// Use this for initialization
	void Start ()
	{	

	
	}


	[DllImport("__Internal")]
	public static extern void RequestAppPurchase(string callbackObject, string callbackFunction);

	[DllImport("__Internal")]
	public static extern void BuyProductIdentifier(string id, string callbackObject, string callbackFunction);

	/// <summary>
	/// The product getters below take an index, so this count bounds which indices can be asked
	/// for.
	/// </summary>
	[DllImport("__Internal")]
	public static extern int getProdectCount();
	
	[DllImport("__Internal")]
	public static extern string getProductName(int index);

	[DllImport("__Internal")]
	public static extern string getProductIdentifier(int index);

	[DllImport("__Internal")]
	public static extern float getProductPrice(int index);

	[DllImport("__Internal")]
	public static extern string getProductPriceString(int index);

	[DllImport("__Internal")]
	public static extern bool isProductPurchased(string id);

	[DllImport("__Internal")]
	public static extern void restoreProduct(string callbackObject, string callbackFunction);


	[DllImport("__Internal")]
	public static extern void findMatchWithMinPlayers(int minPlayers,int maxPlayers, string callbackObject, string callbackFunction);

	[DllImport("__Internal")]
	public static extern void DoEndMatch(bool createdRoom);


	[DllImport("__Internal")]
	public static extern void setInviteCallBack(string callBackObject, string callBackFunction);


	[DllImport("__Internal")]
	public static extern void setInviteeAccepted(string playerID,bool accept);

	// Update is called once per frame
	void Update ()
	{
	
	}
}
