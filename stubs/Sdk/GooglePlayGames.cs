// Stand-in for Google Play Games (GooglePlayGames): activation and sign-out, recorded in SdkLog;
// sign-in itself goes through UnityEngine.Social.localUser.
namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        internal static void ResetState()
        {
            instance = null;
        }

        public static PlayGamesPlatform Activate()
        {
            SdkLog.Record("PlayGamesPlatform.Activate");
            return Instance;
        }

        public void SignOut()
        {
            SdkLog.Record("PlayGamesPlatform.SignOut");
            UnityEngine.Social.SignOut();
        }
    }
}
