// Stand-in for the payment channel's helper (APaymentHelperDemo, the YiJie channel SDK): billing is not
// reached, so sign-in answers "not signed in" and Pay answers unpaid, unless a test's own call set otherwise
// (SetAccountForTest / SetPaidForTest). Every call is recorded in SdkLog.
using UnityEngine;

public class APaymentHelperDemo : MonoBehaviour
{
    static string testUserId;
    static bool testPaid;

    // The channel account after LoginYiJie; null while not signed in.
    public string UserId { get; private set; }

    // What the last Pay answered: false (unpaid) unless a test called SetPaidForTest(true).
    public bool LastPayPaid { get; private set; }

    public static void SetAccountForTest(string userId)
    {
        testUserId = userId;
    }

    public static void SetPaidForTest(bool paid)
    {
        testPaid = paid;
    }

    internal static void ResetState()
    {
        testUserId = null;
        testPaid = false;
    }

    public void LoginYiJie()
    {
        UserId = testUserId;
        SdkLog.Record("APaymentHelperDemo.LoginYiJie", UserId ?? "not signed in");
    }

    public void SetUserData(string funName)
    {
        SdkLog.Record("APaymentHelperDemo.SetUserData", funName);
    }

    public void Pay(string name, string productId, int num)
    {
        LastPayPaid = testPaid;
        SdkLog.Record("APaymentHelperDemo.Pay", name, productId, num, LastPayPaid ? "paid" : "unpaid");
    }
}
