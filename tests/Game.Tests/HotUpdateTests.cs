/*
 * Exercises the patch download path against a local Cdn server. Patches are zips of bundles served
 * as cdn/android/N.zip, and version.txt gives the target version and the size of each patch, while
 * the start objects run the check. The tests cover accepting an update and a patch missing from
 * the server. They also cover a package version that opens the update message instead, and a
 * hotfix script fetched before the splashes and the start.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class HotUpdateTests : ResTest
{
    /// <summary>The patch N.zip on the CDN: Zip.PackFiles of a folder of bundles.</summary>
    void Patch(int n, string bundles)
    {
        Directory.CreateDirectory(Path.Combine(Temp, "cdn", "android"));
        // Patch n is served as n.zip under the android folder.
        Zip.PackFiles(Path.Combine(Temp, "cdn", "android", n + ".zip"), bundles);
    }

    [Fact]
    public void HotUpdateDownloadsThePatchesAfterYesAndStartsOnThem()
    {
        string patched = "{\"20000001\":{\"id\":20000001,\"text\":\"Patched sea.\"}}";
        // Patch 1 carries every shipped static data file as a bundle, plus the ScriptCalculation
        // text named by ss.
        StaticDataBundles(Dir("patch1"), "{\"sd\":\"Text_1,Tips_1,Loading_1\",\"ss\":\"ScriptCalculation\"}",
            "ScriptCalculation.txt", "ScriptCalculation = { }");
        Patch(1, Dir("patch1"));
        // Patch 2 replaces only the Text_1 bundle, which now holds the patched text.
        Bundle(Path.Combine(Dir("patch2"), "staticdata~text_1"), "Text_1.json", patched);
        Patch(2, Dir("patch2"));
        // The target is version 2, with 1024000 given for each patch; their sum appears in the
        // label as 2.00MB.
        Write("cdn/android/version.txt", "{\"version\":2,\"1\":1024000,\"2\":1024000}");
        Write("cdn/android/packageVer.txt", "1");
        // This sets the global table for the ScriptCalculation named in the patch's ss list.
        Launch.Script.SetObject("ScriptCalculation", Table());
        GameData.usingLocalRes = false;
        using var cdn = new Cdn(Dir("cdn"));
        StartTests.CreateStartObjects();

        var update = GameObject.Find("UI Root/HotUpdateUI").GetComponent<UpdateMethod>();
        Assert.True(FramesUntil(() => update.UpdateObj != null && update.UpdateObj.activeSelf, 20));
        // The prompt text reports the total size of both patches.
        Assert.StartsWith("檢測到有更新檔案大小為2.00MB", update.UpdateLabel.text);
        // Until yes is clicked, the persisted version stays at 0.
        Assert.Equal("{\"version\":0}", File.ReadAllText(Persistent("version.txt")).Trim());

        Frames(2);
        // The yes button is clicked by sending its OnClick message.
        update.UpdateYesBtn.SendMessage("OnClick");
        Assert.True(FramesUntil(Started, 20));

        Assert.Equal("{\"version\":2}", File.ReadAllText(Persistent("version.txt")).Trim());
        var resinfo = GameData.StrToJson(File.ReadAllText(Persistent("resinfo.txt")));
        Assert.Equal(Directory.GetFiles(Dir("patch1")).Select(Path.GetFileName).OrderBy(n => n), resinfo.Keys.OrderBy(n => n));
        // resinfo records 1 for staticdata~text_1 even though patch 2 overwrote that file.
        Assert.Equal(1, System.Convert.ToInt32(resinfo.TryGet("staticdata~text_1")));
        // The later patch wins: the persisted bundle matches patch 2's bytes.
        Assert.Equal(File.ReadAllBytes(Path.Combine(Dir("patch2"), "staticdata~text_1")), File.ReadAllBytes(Persistent("staticdata~text_1")));
        Assert.Equal("2.00/2.00MB", update.PercentageLabel.GetComponent<UILabel>().text);
        Assert.False(update.gameObject.activeSelf);
        // The text lookup now returns patch 2's line.
        Assert.Equal("Patched sea.", GameData.GetTextById(20000001));
        // version.txt is requested with a ?p= query, while 2.zip is requested by its plain path.
        Assert.Contains(cdn.Requests, r => r.StartsWith("http://cdn.game.example/android/version.txt?p="));
        Assert.Contains("http://cdn.game.example/android/2.zip", cdn.Requests);
    }

    [Fact]
    public void AMissingPatchShowsTheNetErrorAndKeepsTheVersionReached()
    {
        StaticDataBundles(Dir("patch1"), "{\"sd\":\"Text_1\",\"ss\":\"\"}");
        Patch(1, Dir("patch1"));
        // No 2.zip is written, so the server answers 404 for it.
        Write("cdn/android/version.txt", "{\"version\":2,\"1\":1024000,\"2\":1024000}");
        using var cdn = new Cdn(Dir("cdn"));
        GameData.usingLocalRes = false;
        StartTests.CreateStartObjects();
        var update = GameObject.Find("UI Root/HotUpdateUI").GetComponent<UpdateMethod>();
        Assert.True(FramesUntil(() => update.UpdateObj != null && update.UpdateObj.activeSelf, 20));

        Frames(2);
        update.UpdateYesBtn.SendMessage("OnClick");
        Frames(20);

        // Patch 1 was applied and version 1 was kept.
        Assert.Equal("{\"version\":1}", File.ReadAllText(Persistent("version.txt")).Trim());
        Assert.True(File.Exists(Persistent("staticdata~text_1")));
        Assert.False(File.Exists(Persistent("2.zip")));
        // The network error object netLintk is shown and the start is not reached.
        Assert.True(Res.netLintk.activeSelf);
        Assert.False(Started());
    }

    [Fact]
    public void FirstStartCopiesTheShippedVersionAndANewerPackageOpensTheUpdateMessage()
    {
        // The package version is 2, while the CDN's version.txt from BundleStart is at 0.
        int opened = 0;
        using Cdn cdn = BundleStart("2", Table("OpenUpdateMsg", new Scorpio.ScorpioFunction(a => ++opened)));

        Assert.True(FramesUntil(() => opened > 0, 20));
        // Five more frames confirm that the message opens only once.
        Frames(5);

        // The first start writes version 0 and an empty resinfo, each followed by a newline.
        Assert.Equal("{\"version\":0}\n", File.ReadAllText(Persistent("version.txt")));
        Assert.Equal("{}\n", File.ReadAllText(Persistent("resinfo.txt")));
        Assert.Equal(1, opened);
        Assert.False(Started());
        // The patch prompt's TweenObject stays hidden.
        Assert.False(GameObject.Find("UI Root").transform.Find("HotUpdateUI/TweenObject").gameObject.activeSelf);
        Assert.Contains(cdn.Requests, r => r.StartsWith("http://cdn.game.example/android/packageVer.txt?p="));
    }

    [Fact]
    public void HotfixIsSavedAndRunThenTheSplashesAndTheStart()
    {
        string script = "// hotfix 3\nHotfixScript = {\n}";
        Write("cdn/hotfix/hotfix.txt", "3");
        Write("cdn/hotfix/HotfixScript.txt", script);
        int inits = 0;
        Launch.Script.SetObject("HotfixScript", Table("Init", new Scorpio.ScorpioFunction(a => ++inits)));
        using var cdn = new Cdn(Dir("cdn"));
        // Both objects are renamed so that the path lookups below find them.
        Object.Instantiate(Resources.Load("Start/Main Camera")).name = "Main Camera";
        Object.Instantiate(Resources.Load("Start/UI Root")).name = "UI Root";
        GameObject splash0 = GameObject.Find("UI Root/Splash/Splash0"), splash1 = GameObject.Find("UI Root/Splash/Splash1");

        // as the launching script does: the URLs, the hotfix address, the check (which ends in Init, the start)
        Res._InitUrl();
        Res.hotfixUrl = "http://cdn.game.example/hotfix/";
        Res._CheckHotfix();
        Assert.True(FramesUntil(() => inits > 0, 10));

        // The script is saved with a newline added, and the same text is put in ScriptCache.
        Assert.Equal(script + "\n", File.ReadAllText(Persistent("HotfixScript.txt")));
        Assert.Equal(script + "\n", Scorpio.ScriptCache.Get("HotfixScript"));
        // Res keeps the global HotfixScript table and gains a ScriptComponent.
        Assert.Same(Launch.Script.GetValue("HotfixScript"), Res.hotfixScript);
        Assert.NotNull(Res.GetComponent<ScriptComponent>());
        // After 21 frames, which is 2.1 s, both splashes are up and Res is not inited yet; 20 more
        // frames, 4.1 s in all, hide them and set inited.
        Frames(21);
        Assert.True(splash0.activeSelf && splash1.activeSelf);
        Assert.False(Res.inited);
        Frames(20);
        Assert.True(Res.inited);
        Assert.False(splash0.activeSelf || splash1.activeSelf);
        Assert.True(FramesUntil(Started, 5));
        // Init ran only once across the whole start.
        Assert.Equal(1, inits);
        // Exactly two requests are made, in this order, and neither has a query string.
        Assert.Equal(new[] { "http://cdn.game.example/hotfix/hotfix.txt", "http://cdn.game.example/hotfix/HotfixScript.txt" }, cdn.Requests);
    }
}
