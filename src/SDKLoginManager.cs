/*
 * Holds the result of a Facebook or Google Play Games sign-in and hands it to script-side UI code.
 * Init looks up two script callbacks through GameData.scriptEnv and starts both SDKs. The login
 * and bind calls then run each platform's sign-in. On success they store user id, token and
 * channel through InitSDKInfo, then invoke the script's login or bind callback. The getters expose
 * the stored values, and the single instance is created on the first use of Instance.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using GooglePlayGames;

public class SDKLoginManager
{
    private static SDKLoginManager _instance;

    //玩家ID
    private string userId;
    //玩家token
    private string tokenId;
    //渠道id
    private string channel;

     //SDK登录完成函数
    private Action sdkLoginSend;
     //SDK绑定完成函数
    private Action sdkBindSend;

    string mStatusText = string.Empty;

    public SDKLoginManager()
    {
        
    }

    public static SDKLoginManager Instance  {
        get
        {
            if (_instance == null)
            {
                _instance = new SDKLoginManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// 游戏登录socket连接后,初始化SDK
    /// </summary>
    public void Init()
    {
        // Either delegate may still be null here. Every auth callback repeats this lookup when it
        // is null, just before invoking it.
        sdkLoginSend = GameData.scriptEnv.GetInPath<Action>("ui.sdkLoginUI.sdkSDKLoginSend");
        sdkBindSend = GameData.scriptEnv.GetInPath<Action>("ui.sdkBindUI.sdkBindSend");

        //FaceBook初始化
        InitFaceBookSDK();

		// Google play初始化
		InitGooglePlay();
    }

    //断开链接
    public void SdkQuit()
    {
        // Signs out of both platforms but leaves the stored id, token and channel in place.
        PlayGamesPlatform.Instance.SignOut();
        //退出FaceBook账号

        if (FB.IsLoggedIn)
        {
            FB.LogOut();
        }
    }



    #region  FaceBook相关
    /// <summary>
    /// FaceBook的初始化
    /// </summary>
    public void InitFaceBookSDK()
    {
        // On the first call FB.Init completes later and InitCallBack activates the app. When the
        // SDK is already initialized, the app is activated at once.
        if (!FB.IsInitialized)
        {
           FB.Init(this.InitCallBack,OnHideUnity);

        }
        else
        {
            FB.ActivateApp();
        }
    }

    //初始化回调函数
    private void InitCallBack()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
    }

    //游戏显示隐藏时的回调
    void OnHideUnity(bool isGameShown)
    {
        // Game time stops while the game is hidden. It resumes at exactly 1, replacing any other
        // time scale that was set.
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    //调用FB的登陆
    public void CallFBLogin()
    {
        //需要读取的权限
        List<string> permissions = new List<string>() { "public_profile", "email", "user_friends"};
        // Login and bind ask for the same permissions and differ only in which callback handles
        // the result.
        FB.LogInWithReadPermissions(permissions, this.AuthFBCallBack);
    }

    //授权登陆的回调
    private void AuthFBCallBack(ILoginResult result)
    {
        // Success is judged by FB.IsLoggedIn, not by the result object. A cancelled or failed
        // login returns without calling the script.
        if (FB.IsLoggedIn)
		{
			AccessToken aToken = AccessToken.CurrentAccessToken;

            string fbAuthToken = aToken.TokenString;
            string fbUserId = aToken.UserId;

   			// The values are stored before the script callback runs, so the getters already return
   			// them when it does.
   			InitSDKInfo(fbUserId, fbAuthToken, "facebook");


            if(sdkLoginSend == null)
            {
                sdkLoginSend = GameData.scriptEnv.GetInPath<Action>("ui.sdkLoginUI.sdkSDKLoginSend");
            }

            sdkLoginSend();
		}

    }

    public void CallFBBind()
    {
        //需要读取的权限
        List<string> permissions = new List<string>() { "public_profile", "email", "user_friends"};
        FB.LogInWithReadPermissions(permissions, this.AuthFBBind);
    }

    //授权登陆的回调
    private void AuthFBBind(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            AccessToken aToken = AccessToken.CurrentAccessToken;

            string fbAuthToken = aToken.TokenString;
            string fbUserId = aToken.UserId;

            InitSDKInfo(fbUserId, fbAuthToken, "facebook");
            if(sdkBindSend == null)
            {
                sdkBindSend = GameData.scriptEnv.GetInPath<Action>("ui.sdkBindUI.sdkBindSend");
            }

            sdkBindSend();
        }
    }

    public void InitGooglePlay()
    {
        // 渠道安装与初始化
        // SDK初始化
        GooglePlayGames.PlayGamesPlatform.Activate();

    }

    public void CallGoogleLogin()
    {
        // When the local user is already authenticated nothing happens, so neither the stored data
        // nor the script callback is refreshed.
        if (!Social.localUser.authenticated)
        {
            // Authenticate and register a ProcessAuthentication callback
            // This call needs to be made before we can proceed to other calls in the Social API  
            Social.localUser.Authenticate((bool success) =>
            {
                //返回帳戶訊息後，執行。
                if (success)
                {
                    // Only the id comes from Google Play. The token stored for this channel is
                    // this fixed literal.
                    String token = "googleTokenTemp";
                    String id = Social.localUser.id;

                    InitSDKInfo(id, token, "google");


                    if(sdkLoginSend == null)
                    {
                        sdkLoginSend = GameData.scriptEnv.GetInPath<Action>("ui.sdkLoginUI.sdkSDKLoginSend");
                    }
                    sdkLoginSend();
                }
                return;
            });
        }
    }

    public void CallGoogleBind()
    {
        // Same flow as CallGoogleLogin, ending in the bind callback instead.
        if (!Social.localUser.authenticated)
        {
            // Authenticate and register a ProcessAuthentication callback
            // This call needs to be made before we can proceed to other calls in the Social API  
            Social.localUser.Authenticate((bool success) =>
            {
                //返回帳戶訊息後，執行。
                if (success)
                {
                    String token = "googleTokenTemp";
                    String id = Social.localUser.id;

                    InitSDKInfo(id, token, "google");


                    if(sdkBindSend == null)
                    {
                        sdkBindSend = GameData.scriptEnv.GetInPath<Action>("ui.sdkBindUI.sdkBindSend");
                    }

                    sdkBindSend();
                }
                return;
            });
        }
    }
    #endregion

    #region SDK通用处理逻辑
    //渠道登录成功后初始化到SDK参数
    public void InitSDKInfo(string id, string token, string channel)
    {
        // Each call replaces all three values, so the most recent sign-in on either platform wins.
        SetSDKUserId(id);
        SetSDKToken(token);
        SetSDKChannel(channel);
    }

    //设置token
    private void SetSDKToken(string token)
    {
        this.tokenId = token;
    }

    //设置渠道
    private void SetSDKChannel(string channel)
    {
        this.channel = channel;
    }

    //设置玩家ID
    private void SetSDKUserId(string id)
    {
        this.userId = id;
    }

    /// <summary>
    /// Returns null until a sign-in has called InitSDKInfo.
    /// </summary>
    public string GetSDKToken()
    {
        return this.tokenId;
    }

    //获取渠道
    public string GetSDKChannel()
    {
        return this.channel;
    }

    //获取玩家ID
    public string GetSDKUserId()
    {
        return this.userId;
    }
    #endregion
}
