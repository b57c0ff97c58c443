/*
 * Exposes a static sharing and social-login API that forwards each call to the AndroidUtils
 * singleton. Every method first checks the runtime platform and returns at once off Android, where
 * hasAuthorized reports false, so nothing reaches the native side on other platforms. Platform
 * types are passed on as their int values, and result handlers are handed over with the request.
 */
using UnityEngine;
using System.Collections;

namespace cn.sharesdk.unity3d
{
	public class ShareSDK :  MonoBehaviour{
		/// <summary>
		/// Passes the raw data string to AndroidUtils.onActionCallback; it is ignored off Android.
		/// </summary>
		void _callback(string data){
			if (Application.platform != RuntimePlatform.Android) {
				return;
			}
			AndroidUtils.getInstance ().onActionCallback (data);
		}
		public static void setCallbackObjectName(string objectName){
			// A null name becomes "Main Camera" before the platform check; the name is then handed
			// to AndroidUtils.setGameObject.
			if (objectName == null) {
				objectName = "Main Camera";
            }
            if (Application.platform != RuntimePlatform.Android)
            {  
				return;
			}
			AndroidUtils.getInstance().setGameObject(objectName);
            
        }
		/// <summary>
		/// Starts the native SDK with the app key; close stops it.
		/// </summary>
		public static void open(string appKey){
			if (Application.platform != RuntimePlatform.Android) {
				return;
			}
			AndroidUtils.getInstance().initSDK(appKey);
			

		}
		public static void close(){
            if (Application.platform != RuntimePlatform.Android)
            {  
				return;
			}
			AndroidUtils.getInstance ().stopSDK ();
		}
		public static void setPlatformConfig(PlatformType type,Hashtable configInfo){
            if (Application.platform != RuntimePlatform.Android)
            {  
				return;
			}
			AndroidUtils.getInstance().setPlatformConfig((int)type,configInfo);
		}
		public static void authorize(PlatformType type,  AuthResultEvent resultHandler){
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
			}
			AndroidUtils.getInstance().authorize((int)type,resultHandler);
		}

		/// <summary>
		/// Removes the stored account for the platform.
		/// </summary>
		public static void cancelAuthorie(PlatformType type){
            if (Application.platform != RuntimePlatform.Android)
            {  
				return;
			}
			AndroidUtils.getInstance().removeAccount((int)type);
		}
		public static bool hasAuthorized(PlatformType type){
            if (Application.platform != RuntimePlatform.Android)
            {  
				return false;
			}
			return AndroidUtils.getInstance().isValid ((int)type);
		}

		public static void getUserInfo(PlatformType type,  GetUserInfoResultEvent resultHandler){
            if (Application.platform != RuntimePlatform.Android)
            {  
				return;
			}
			AndroidUtils.getInstance().showUser((int)type,resultHandler);
		}

		public static void shareContent(PlatformType type, Hashtable content, ShareResultEvent resultHandler){
            if (Application.platform != RuntimePlatform.Android)
            {  
				return;
			}
			AndroidUtils.getInstance().share ((int)type, content, resultHandler);
		}

		//via allplatform
		public static void oneKeyShareContent(PlatformType[] types, Hashtable content, ShareResultEvent resultHandler)
		{
            if (Application.platform != RuntimePlatform.Android)
            {  
				return;
			}
			// Issues a separate share for each platform with the same content and handler; an
			// empty array shares nothing.
			foreach (PlatformType type in types) {
				AndroidUtils.getInstance().share((int)type, content, resultHandler);
			}		
		}

		public static void showShareMenu(PlatformType[] types, Hashtable content, int x, int y,MenuArrowDirection direction, ShareResultEvent resultHandler){
            if (Application.platform != RuntimePlatform.Android)
            {  
				return;
			}
			// Opens the one-key share flow with just the content and handler.
			AndroidUtils.getInstance().onekeyShare(content, resultHandler);
		}

		public static void showShareView(PlatformType type, Hashtable content, ShareResultEvent resultHandler){
            if (Application.platform != RuntimePlatform.Android)
            {  
				return;
			}
			// Shares through the same one-key flow as showShareMenu, without passing the platform
			// type.
			AndroidUtils.getInstance().onekeyShare(content, resultHandler);
		}
	}
}
