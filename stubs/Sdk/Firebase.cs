// Stand-in for Firebase Analytics (Firebase.Analytics): events are not sent anywhere, they are recorded in SdkLog.
namespace Firebase.Analytics
{
    /// <summary>
    /// Only string and long values are taken here; the real Parameter also has a double
    /// constructor, and the real LogEvent has a double overload.
    /// </summary>
    public class Parameter
    {
        readonly string name;
        readonly object value;

        public Parameter(string parameterName, string parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }

        public Parameter(string parameterName, long parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }

        public override string ToString()
        {
            return name + "=" + System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public static class FirebaseAnalytics
    {
        public const string EventAddPaymentInfo = "add_payment_info";
        public const string EventEarnVirtualCurrency = "earn_virtual_currency";
        public const string EventJoinGroup = "join_group";
        public const string EventLevelUp = "level_up";
        public const string EventPostScore = "post_score";
        public const string EventSignUp = "sign_up";
        public const string EventTutorialBegin = "tutorial_begin";
        public const string EventTutorialComplete = "tutorial_complete";
        public const string EventUnlockAchievement = "unlock_achievement";
        public const string ParameterAchievementId = "achievement_id";
        public const string ParameterCharacter = "character";
        public const string ParameterCheckoutOption = "checkout_option";
        public const string ParameterCheckoutStep = "checkout_step";
        public const string ParameterCurrency = "currency";
        public const string ParameterGroupId = "group_id";
        public const string ParameterLevel = "level";
        public const string ParameterScore = "score";
        public const string ParameterSignUpMethod = "sign_up_method";
        public const string ParameterValue = "value";

        public static void LogEvent(string name)
        {
            SdkLog.Record("FirebaseAnalytics.LogEvent", name);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            SdkLog.Record("FirebaseAnalytics.LogEvent", name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, string parameterName, long parameterValue)
        {
            SdkLog.Record("FirebaseAnalytics.LogEvent", name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            object[] args = new object[parameters.Length + 1];
            args[0] = name;
            parameters.CopyTo(args, 1);
            SdkLog.Record("FirebaseAnalytics.LogEvent", args);
        }
    }
}
