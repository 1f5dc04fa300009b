// Stand-in for the engine's social sign-in (UnityEngine.Social, ILocalUser), backed by Google Play Games on
// Android: Authenticate answers "not signed in" (false) unless a test set an account (Social.SetAccountForTest).
using System;

namespace UnityEngine
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
        string id { get; }
        string userName { get; }
    }

    public static class Social
    {
        static string testId, testName;
        static readonly LocalUser user = new LocalUser();

        public static ILocalUser localUser
        {
            get { return user; }
        }

        // Test-only: the account the next Authenticate answers with (null: not signed in).
        public static void SetAccountForTest(string id, string userName)
        {
            testId = id;
            testName = userName;
        }

        internal static void SignOut()
        {
            user.authenticated = false;
            user.id = user.userName = null;
        }

        internal static void ResetState()
        {
            testId = testName = null;
            SignOut();
        }

        class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
            public string id { get; set; }
            public string userName { get; set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = testId != null;
                id = testId;
                userName = testName;
                SdkLog.Record("Social.localUser.Authenticate", authenticated);
                callback(authenticated);
            }
        }
    }
}
