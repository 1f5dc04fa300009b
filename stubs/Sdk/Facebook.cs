// Stand-in for the Facebook SDK (Facebook.Unity): init, sign-in and app events. The service is not reached:
// events are recorded in SdkLog; sign-in answers "not signed in" unless a test set an account (FB.SetAccountForTest).
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result);

    public interface ILoginResult
    {
    }

    class LoginResult : ILoginResult
    {
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; private set; }
        public string TokenString { get; private set; }

        internal AccessToken(string userId, string tokenString)
        {
            UserId = userId;
            TokenString = tokenString;
        }
    }

    public static class FB
    {
        static string testUserId, testToken;

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        // Test-only: the account the next sign-in answers with (null: not signed in).
        public static void SetAccountForTest(string userId, string token)
        {
            testUserId = userId;
            testToken = token;
        }

        internal static void ResetState()
        {
            testUserId = testToken = null;
            IsInitialized = false;
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// Completes at once, calling onInitComplete before returning; onHideUnity and authResponse
        /// are ignored, whereas the real SDK calls onHideUnity when its UI shows or hides.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            SdkLog.Record("FB.Init");
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void ActivateApp()
        {
            SdkLog.Record("FB.ActivateApp");
        }

        /// <summary>
        /// Shows no dialog, and the callback runs at once with an empty result, whereas the real
        /// ILoginResult carries the access token, an error and a cancelled flag.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            SdkLog.Record("FB.LogInWithReadPermissions", permissions);
            if (testUserId != null)
                AccessToken.CurrentAccessToken = new AccessToken(testUserId, testToken);
            if (callback != null)
                callback(new LoginResult());
        }

        public static void LogOut()
        {
            SdkLog.Record("FB.LogOut");
            AccessToken.CurrentAccessToken = null;
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            SdkLog.Record("FB.LogAppEvent", logEvent, valueToSum, parameters);
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            SdkLog.Record("FB.LogPurchase", logPurchase, currency, parameters);
        }
    }

    public static class AppEventName
    {
        public const string ActivatedApp = "fb_mobile_activate_app";
        public const string CompletedRegistration = "fb_mobile_complete_registration";
        public const string AchievedLevel = "fb_mobile_level_achieved";
        public const string AddedPaymentInfo = "fb_mobile_add_payment_info";
        public const string UnlockedAchievement = "fb_mobile_achievement_unlocked";
        public const string ViewedContent = "fb_mobile_content_view";
    }

    public static class AppEventParameterName
    {
        public const string Level = "fb_level";
        public const string Currency = "fb_currency";
    }
}
