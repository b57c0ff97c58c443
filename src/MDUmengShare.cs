/*
 * Shares a PNG of shareTexture to the WEIXIN_CIRCLE platform through the Social plugin. Start
 * calls Init to register app credentials. Share and ShowShareView then encode the texture, write
 * it to a file in persistentDataPath and call DirectShare with a callback. Share only reports the
 * outcome in a message box, while ShowShareView grants a one-time diamond reward on the first
 * successful share.
 */
using UnityEngine;
using System.IO;
using PreviewLabs;

public class MDUmengShare : MonoBehaviour
{
    public Texture2D shareTexture;
    static Social.ShareDelegate cb;
    static Social.ShareDelegate cc;

    // Use this for initialization
    void Start()
    {

        Init();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Credentials are registered here; Start calls this before any sharing.
    /// </summary>
    public void Init()
    {
        Social.SetAppKey("YOUR_UMENG_APP_KEY");
        Social.SetWechatAppId("YOUR_WECHAT_APP_ID");
        
    }

    public void Share()
    {
        //方法一
        Social.ShareDelegate fvv = (platform, stCode, errorMsg) =>
        {
            // Status 200 counts as success. Any other code logs errorMsg and shows the failure
            // box.
            if (stCode == 200)
            {
                Debug.Log("直接分享");
                MDHelper.GetUIManager().ShowMessageBox("share", "succ");
            }
            else
            {
                Debug.Log("直接分享" + errorMsg);
                MDHelper.GetUIManager().ShowMessageBox("share", "fail");
            }
        };

        byte[] bytes = shareTexture.EncodeToPNG();
        string localStoragePath = Application.persistentDataPath + "/shareTexture.png";
        // Both methods write the same file name, so each share overwrites the previous image.
        File.WriteAllBytes(localStoragePath, bytes);

        Social.SetShareContent("metal defense2", "metal defense2");
        Social.SetTargetUrl("http://www.gamestudio.example/share");
        Social.DirectShare(Platform.WEIXIN_CIRCLE, "metal defense",localStoragePath, fvv);
    }

    public void ShowShareView(string title, string strContent)
    {
        //方法一
        Social.ShareDelegate fvv = (platform, stCode, errorMsg) =>
        {
            if (stCode == 200)
            {
                Debug.Log("直接分享");

                // The PlayerPrefs flag makes the diamond bonus one-time; later successful shares
                // only log.
                if (!PreviewLabs.PlayerPrefs.GetBool("guide_Facebook_Share_Bonus"))
                {
                    int shareDiamond = MDHelper.GetPlayer().shareDiamondReward;
                    PreviewLabs.PlayerPrefs.SetBool("guide_Facebook_Share_Bonus", true);

                    // Adds shareDiamondReward to the player's diamonds, then shows the unlock tip
                    // and refreshes the result board.
                    MDHelper.GetPlayer().Diamonds += shareDiamond;

                    MDHelper.GetUIManager().uiControlUnlockTipWnd.ShowUnlockDiamond(shareDiamond);
                    MDHelper.GetUIManager().uiControlResultBoard.UpdateUI();
                }
            }
            else
            {
                Debug.Log("直接分享" + errorMsg);
            }
        };

        byte[] bytes = shareTexture.EncodeToPNG();
        string localStoragePath = Application.persistentDataPath + "/shareTexture.png";
        File.WriteAllBytes(localStoragePath, bytes);

        Social.SetShareContent(title, strContent);
        Social.SetTargetUrl("http://www.gamestudio.example/share");
        // The title doubles as the share text passed to DirectShare.
        Social.DirectShare(Platform.WEIXIN_CIRCLE, title, localStoragePath, fvv);
    }
}
