// Stand-in for the sign-in, analytics and billing services (Sdk): the one record of every call made into them.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

// Each call into a service appends "<Service>.<Member>:arg:arg…" (null → "", a list → "[a,b]",
// a dictionary → "{k=v,k=v}", numbers invariant). Reset() (also run by PlayerLoop.Reset) clears the
// record and every account or payment a test set.
public static class SdkLog
{
    public static readonly List<string> Events = new List<string>();

    // Hooked when this assembly loads, so a test's account set before any SDK call is also cleared.
#pragma warning disable CA2255
    [ModuleInitializer]
#pragma warning restore CA2255
    internal static void Hook()
    {
        UnityEngine.PlayerLoop.Resetting += Reset;
    }

    public static void Reset()
    {
        Events.Clear();
        Facebook.Unity.FB.ResetState();
        UnityEngine.Social.ResetState();
        GooglePlayGames.PlayGamesPlatform.ResetState();
        APaymentHelperDemo.ResetState();
    }

    internal static void Record(string what, params object[] args)
    {
        Events.Add(args.Length == 0 ? what : what + ":" + string.Join(":", args.Select(Format)));
    }

    static string Format(object o)
    {
        if (o == null)
            return "";
        if (o is string s)
            return s;
        if (o is IDictionary d)
            return "{" + string.Join(",", d.Keys.Cast<object>().Select(k => Format(k) + "=" + Format(d[k]))) + "}";
        if (o is IEnumerable e)
            return "[" + string.Join(",", e.Cast<object>().Select(Format)) + "]";
        return System.Convert.ToString(o, CultureInfo.InvariantCulture);
    }
}
