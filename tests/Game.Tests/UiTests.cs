/*
 * Drives the game's screen stack, screen setup, UI helpers, input listeners, script-bridging
 * components and castle camera through xUnit tests on a scene built in code. UiTest builds the
 * shared scene for each test: a UI root with a touch-block child and a camera child, a tagged main
 * camera, and a Lua state installed as the script environment. Screens are JSON prefab
 * descriptions registered as resources, each paired with a Scorpio table stored under the screen's
 * name. Tests call manager methods, send Unity messages and advance Frames, then compare the
 * scene, the open screens and the recorded script calls. Static GameData flags are reset in the
 * constructor, and the castle script is cleared where a test sets it, so tests do not inherit each
 * other's state.
 */
using System;
using System.Collections.Generic;
using Scorpio;
using UnityEngine;
using XLua;
using Xunit;

/// <summary>
/// The UI fixture: "UI Root" (UIRoot, the UICollider touch block, a UI camera), the main camera,
/// a Lua state as GameData.scriptEnv, and screen views under Resources "UI/Name.prefab" (a UIPanel
/// and a ScriptComponent whose script is the global table "Name" that the test makes).
/// </summary>
public abstract class UiTest : EngineTest
{
    /// <summary>
    /// The Lua state whose global table becomes GameData.scriptEnv; tests define Lua globals
    /// through it and read them back with LuaGet.
    /// </summary>
    protected readonly LuaEnv Lua = new LuaEnv();
    protected readonly GameObject Root;
    protected readonly Camera MainCam;

    protected UiTest()
    {
        // Each fixture gets its own Lua state, so globals defined by one test are not seen by the
        // next.
        GameData.scriptEnv = Lua.Global;
        // These flags live in static GameData and would otherwise keep whatever an earlier test
        // set; the camera and head tests switch several of them on.
        foreach (string flag in new[] { "OnDrag", "OnCamMove", "OnCamSpring", "ShowCircle", "ShowCircleBtn" })
            GameData.SetBool(flag, false);
        Root = new GameObject("UI Root");
        Root.AddComponent<UIRoot>();
        // The touch-block child: the fullscreen test watches it toggle, and BackToLogin is
        // expected to leave it and the Camera child in place.
        Child(Root, "UICollider");
        Child(Root, "Camera").AddComponent<Camera>();
        // The MainCamera tag lets Camera.main find this camera; tests read its rect, enabled flag
        // and field of view.
        GameObject main = new GameObject("Main Camera");
        main.tag = "MainCamera";
        MainCam = main.AddComponent<Camera>();
        // Runs after the root and both cameras exist; the setup test then expects the root at 1173
        // by 660, fitting height.
        UI.Init_Simple();
    }

    /// <summary>
    /// The manager is a singleton, so every test reaches the same instance through this property.
    /// </summary>
    protected static UIManager UI => Singleton<UIManager>.Instance;

    protected static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays false the child keeps its default local transform instead of
        // compensating for the parent's pose.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>The view UI/name.prefab (and another component if given) and its script table.</summary>
    protected ScriptTable View(string name, int depth = 0, bool fullscreen = false, string children = "", string component = null)
    {
        // Builds the prefab as JSON: a UIPanel with the given depth and fullscreen flag, the
        // optional extra component, then a ScriptComponent whose package is the screen name;
        // children is raw JSON spliced into the array, so {"name":"Circle"} gives one child named
        // Circle.
        Resource("UI/" + name + ".prefab", "{\"name\":\"" + name + "\",\"components\":[{\"type\":\"UIPanel\",\"fields\":{\"depth\":" + depth
            + ",\"fullscreen\":" + (fullscreen ? "true" : "false") + "}}," + (component == null ? "" : "{\"type\":\"" + component + "\"},")
            + "{\"type\":\"ScriptComponent\",\"fields\":{\"package\":\"" + name + "\"}}],\"children\":[" + children + "]}");
        // The table is stored in the Scorpio script under the screen name that ScriptComponent's
        // package field gives; tests put recording functions on it.
        ScriptTable table = Table();
        Launch.Script.SetObject(name, table);
        return table;
    }

    /// <summary>A script function (as the Scorpio scripts pass them) running a C# action.</summary>
    protected static ScriptFunction Fn(Action<object[]> body)
    {
        // The wrapper always returns null to the script, so callers get no result.
        return new ScriptFunction(Launch.Script, args => { body(args); return null; });
    }

    protected T LuaGet<T>(string name)
    {
        // Reads a Lua global, such as the counter tags or the function onLoaded.
        Lua.Global.Get(name, out T value);
        return value;
    }
}

public class UiStackTests : UiTest
{
    [Fact]
    public void PushPopAndTheHideAllMarker()
    {
        // HomeUI has depth 0, ShopUI 5 and BagUI 10; refreshTag is a Lua global that counts its
        // own calls in tags, which is checked at the end.
        View("HomeUI");
        ScriptTable shop = View("ShopUI", 5);
        View("BagUI", 10);
        Lua.DoString("tags = 0 function refreshTag() tags = tags + 1 end");
        object[] got = null;

        UI.Push("HomeUI");
        // The push callback receives the screen's GameObject first and its Scorpio table second.
        UI.Push("ShopUI", Fn(a => got = a));
        Assert.Same(UI.GetUI("ShopUI"), got[0]);
        Assert.Same(shop, got[1]);
        // Pushed screens are parented directly under UI Root.
        Assert.Same(Root.transform, UI.GetUI("ShopUI").transform.parent);
        Assert.True(UI.IsTop("ShopUI"));
        Assert.Equal(2, UI.OpenUICount());

        UI.Push("BagUI");
        // hideall is a marker, not a screen: it hides the three open screens, so the count drops
        // from 3 to 0 while BagUI still exists, and popping the marker shows all three again.
        UI.Push("hideall");
        Assert.Equal(0, UI.OpenUICount());
        Assert.NotNull(UI.GetUI("BagUI"));
        UI.Pop();
        Assert.Equal(3, UI.OpenUICount());
        Assert.True(UI.IsTop("BagUI"));

        GameObject bag = UI.GetUI("BagUI");
        // Popping a real screen destroys it; Unity destroys objects at the end of a frame, so the
        // check waits one frame and uses == null, which a destroyed object satisfies.
        UI.Pop();
        Frames(1);
        Assert.True(bag == null);
        Assert.Null(UI.GetUI("BagUI"));
        Assert.True(UI.IsTop("ShopUI"));
        // The first pop removes ShopUI; after the second, HomeUI is still the one open screen.
        UI.Pop();
        UI.Pop();
        Assert.Equal(new[] { "HomeUI" }, OpenNames());
        // Over the whole sequence refreshTag is expected to have run exactly once.
        Assert.Equal(1, LuaGet<int>("tags"));
    }

    [Fact]
    public void DestroyAllPopAllCutAndTheHomeScreen()
    {
        View("HomeUI");
        View("ShopUI", 5);
        View("BagUI", 10);
        View("LoginUI", 1);
        View("LoadingUI", 30);
        UI.Push("HomeUI");
        UI.Push("ShopUI");
        GameObject shop = UI.GetUI("ShopUI");
        // CreateUI opens screens outside the stack; destroyall must still destroy BagUI made this
        // way, yet keep LoadingUI alive.
        GameObject overlay = UI.CreateUI("BagUI");
        GameObject loading = UI.CreateUI("LoadingUI");

        // destroyall leaves no open screens, and popping the marker rebuilds HomeUI and ShopUI,
        // ShopUI as a new object since the old one was destroyed.
        UI.Push("destroyall");
        Frames(1);
        Assert.True(shop == null && overlay == null);
        Assert.False(loading == null);
        Assert.Equal(0, UI.OpenUICount());
        UI.Pop();
        Assert.Equal(new[] { "HomeUI", "ShopUI" }, OpenNames());

        UI.Push("BagUI");
        // Cut removes a screen below the top: ShopUI is gone while BagUI stays on top.
        UI.Cut("ShopUI");
        Assert.Null(UI.GetUI("ShopUI"));
        Assert.True(UI.IsTop("BagUI"));
        UI.Push("ShopUI");
        UI.PopAllExceptHomeUI();
        Assert.Equal(new[] { "HomeUI" }, OpenNames());

        UI.Push("popall");
        Assert.Empty(OpenNames());
        // RegHome makes LoginUI the home screen; after ShopUI is pushed and cut, LoginUI is the
        // one open screen.
        UI.RegHome("LoginUI");
        UI.Push("ShopUI");
        UI.Cut("ShopUI");
        Assert.Equal(new[] { "LoginUI" }, OpenNames());
        UI.PopAllExceptHomeUI();
        Assert.Empty(OpenNames());
        // A second call with nothing open is expected to complete without throwing.
        UI.PopAllExceptHomeUI();
    }

    [Fact]
    public void ShowCloseBattleEndAndBackToLogin()
    {
        View("HomeUI");
        View("BattleUI", 3);
        ScriptTable shopTable = View("ShopUI", 5);
        UI.Push("HomeUI");
        GameObject home = UI.GetUI("HomeUI");
        // Hiding everything before BattleUI lets PushAll later restore the same HomeUI object
        // rather than a new one.
        UI.Push("hideall");
        UI.Push("BattleUI");
        Assert.Equal(new[] { "BattleUI" }, OpenNames());
        // PopBattleEnd destroys the battle screen, and PushAll then reopens what hideall hid.
        UI.PopBattleEnd();
        Assert.Null(UI.GetUI("BattleUI"));
        UI.PushAll();
        Assert.Same(home, UI.GetUI("HomeUI"));
        Assert.Equal(new[] { "HomeUI" }, OpenNames());

        UI.ShowUI("ShopUI");
        GameObject shop = UI.GetUI("ShopUI");
        // With false the object is kept: ShowUI afterwards reuses it, while ShowUIUnique replaces
        // it with a new instance.
        UI.CloseUI("ShopUI", false);
        Assert.False(UI.IsOpen("ShopUI"));
        UI.ShowUI("ShopUI");
        Assert.Same(shop, UI.GetUI("ShopUI"));
        UI.ShowUIUnique("ShopUI", null);
        Assert.NotSame(shop, UI.GetUI("ShopUI"));
        object[] got = null;
        // The close callback gets the screen's table as its second argument, as Push's callback
        // does.
        UI.CloseUINoAni("ShopUI", true, Fn(a => got = a));
        Assert.Same(shopTable, got[1]);
        // Asking for a screen that does not exist still calls back, with two nulls.
        UI.GetUI("ShopUI", Fn(a => got = a));
        Assert.Equal(new object[] { null, null }, got);

        // BackToLogin destroys the open screens but leaves the root's UICollider and Camera
        // children.
        UI.BackToLogin();
        Frames(1);
        Assert.True(home == null);
        Assert.NotNull(Root.transform.Find("UICollider"));
        Assert.NotNull(Root.transform.Find("Camera"));
        Assert.Empty(OpenNames());
    }

    [Fact]
    public void TheTutorialOverlayStaysOutOfTheStack()
    {
        View("HomeUI");
        View("ShopUI", 5);
        View("NewUserUI", 20);
        UI.Push("HomeUI");
        UI.Push("ShopUI");
        // NewUserUI opens without becoming top: ShopUI stays top, and the next Pop removes ShopUI
        // while the overlay stays open.
        UI.Push("NewUserUI");
        Assert.True(UI.IsOpen("NewUserUI"));
        Assert.True(UI.IsTop("ShopUI"));
        UI.Pop();
        Assert.Equal(new[] { "HomeUI", "NewUserUI" }, OpenNames());
    }

    /// <summary>
    /// Names in UI.UIs whose objects are active, sorted ordinally so assertions do not depend on
    /// dictionary order.
    /// </summary>
    List<string> OpenNames()
    {
        List<string> names = new List<string>();
        foreach (KeyValuePair<string, GameObject> p in UI.UIs)
            if (p.Value.activeSelf) names.Add(p.Key);
        names.Sort(StringComparer.Ordinal);
        return names;
    }
}

public class UiSetupTests : UiTest
{
    [Fact]
    public void RootFitsTheScreenAndViewSetsCameraAndQuality()
    {
        UIRoot root = Root.GetComponent<UIRoot>();
        // Init_Simple, run by the constructor, leaves a 1173 by 660 design size fitting height.
        Assert.Equal((1173, 660, false, true), (root.manualWidth, root.manualHeight, root.fitWidth, root.fitHeight));
        Screen.SetResolution(1024, 768, true);
        // On a 1024 by 768 screen Init switches to fitting width at 1066 by 799.
        UI.Init();
        Assert.Equal((1066, 799, true, false), (root.manualWidth, root.manualHeight, root.fitWidth, root.fitHeight));

        Screen.SetResolution(1280, 720, true);
        UI.InitView();
        // On 1280 by 720 the main camera becomes a centred column: 720 × 9/16 = 405 pixels wide,
        // starting at (1280 − 405) / 2 = 437.5, both divided by the screen width.
        Assert.Equal(new Rect(437.5f / 1280f, 0f, 405f / 1280f, 1f), MainCam.rect);
        // InitView is expected to store quality level 2, which gives a 2275 by 1280 screen at 30
        // frames per second.
        Assert.Equal(2, PlayerPrefs.GetInt("QualityLv"));
        Assert.Equal((2275, 1280, 30), (Screen.width, Screen.height, Application.targetFrameRate));
        // Level 1 gives a 960-pixel height at 30 fps, and level 3 a 1920-pixel height at 60 fps.
        UI.InitQuality(1);
        Assert.Equal((960, 30), (Screen.height, Application.targetFrameRate));
        UI.InitQuality(3);
        Assert.Equal((1920, 60), (Screen.height, Application.targetFrameRate));
    }

    [Fact]
    public void FocusFullscreenScreensAndTheTouchBlock()
    {
        View("HomeUI");
        View("MapUI", 5, fullscreen: true);
        GameObject block = Root.transform.Find("UICollider").gameObject;
        // The touch block starts inactive.
        Assert.False(block.activeSelf);

        // Losing focus drops to 1 fps with a 0.1 s fixed step; regaining it restores 60 fps and
        // 0.025 s.
        UI.gameObject.SendMessage("OnApplicationFocus", false);
        Assert.Equal((1, 0.1f), (Application.targetFrameRate, Time.fixedDeltaTime));
        UI.gameObject.SendMessage("OnApplicationFocus", true);
        Assert.Equal((60, 0.025f), (Application.targetFrameRate, Time.fixedDeltaTime));

        UI.Push("HomeUI");
        Frames(1);
        Assert.True(MainCam.enabled);
        // A fullscreen screen shows the touch block at once; after two 0.25 s frames the main
        // camera is off and building heads stop updating, and after a third frame the block is
        // hidden.
        UI.Push("MapUI");
        Assert.True(block.activeSelf);
        Frames(2, 0.25f);
        Assert.False(MainCam.enabled);
        Assert.False(GameData.updateBuildHead);
        Assert.True(block.activeSelf);
        Frames(1, 0.25f);
        Assert.False(block.activeSelf);

        // The block shown by ShowUICollider is hidden again by Pop, and the main camera and head
        // updates return one frame after the fullscreen screen closes.
        UI.ShowUICollider();
        UI.Pop();
        Assert.False(block.activeSelf);
        Frames(1);
        Assert.True(MainCam.enabled);
        Assert.True(GameData.updateBuildHead);
    }
}

public class UiHelperTests : UiTest
{
    [Fact]
    public void IconTextureTipsDelayAndDataText()
    {
        // The icon name used below is looked up as Icon/<name>; the tips come from shipped
        // prefabs.
        Resource("Icon/hero_1.png", "png");
        Shipped("UI/ErrorTips.prefab", "UI/GetResourceTips.prefab");
        Resource("Data/help.txt", "help text");
        UITexture tex = Child(Root, "Icon").AddComponent<UITexture>();
        int done = 0;
        Lua.DoString("loaded = 0 function onLoaded() loaded = loaded + 1 end");

        // Loading is asynchronous: the texture, named without its extension, and the callback both
        // arrive after a frame.
        UI.SetUITexture(tex, "hero_1.png", Fn(a => done++));
        Frames(1);
        Assert.Equal("hero_1", tex.mainTexture.name);
        Assert.Equal(1, done);
        // "0" clears the texture and calls the Lua function at once, with no frame in between.
        UI.SetUITexture(tex, "0", LuaGet<LuaFunction>("onLoaded"));
        Assert.Null(tex.mainTexture);
        Assert.Equal(1, LuaGet<int>("loaded"));

        UI.ShowTips("no gold");
        UI.ShowResourceTips("+100 wood");
        UILabel[] labels = Root.GetComponentsInChildren<UILabel>();
        // Both tip labels exist together in the order shown; 21 frames later both are gone.
        Assert.Equal(new[] { "no gold", "+100 wood" }, Array.ConvertAll(labels, l => l.text));
        Frames(21);
        Assert.Empty(Root.GetComponentsInChildren<UILabel>());

        // One delay takes a C# delegate and one a script function; neither has run after 4 frames
        // and both have after 6, so done goes from 1 to 1 + 1 + 10 = 12.
        UI.DelayFunc(new ResManager.voidDelegate(() => done++), 0.5f);
        UI.DelayFunc(Fn(a => done += 10), 0.5f);
        Frames(4);
        Assert.Equal(1, done);
        Frames(2);
        Assert.Equal(12, done);

        // Rewriting Data/help.txt does not change the result, so the first text read is kept and
        // returned again.
        Assert.Equal("help text", UI.GetDataPath("Data/help"));
        Resource("Data/help.txt", "changed");
        Assert.Equal("help text", UI.GetDataPath("Data/help"));
    }

    [Fact]
    public void TweenHelpersMoveOverFrames()
    {
        GameObject a = Child(Root, "A"), b = Child(Root, "B"), c = Child(Root, "C"), d = Child(Root, "D");
        d.AddComponent<UISprite>();
        a.transform.localPosition = new Vector3(10, 20, 5);
        // This overload moves by an offset from the current position: (10,20,5) plus (30,−20) ends
        // at (40,0,5), with (25,10,5) after 5 frames and z kept.
        UI.SetTweenPositionAnim(a, 30, -20, 1f);
        // The overload taking the object last moves to an absolute point, so B goes from the
        // origin to (50,60,0).
        UI.SetTweenPositionAnim(50, 60, 1f, b);
        UI.SetTweenScaleAnim(c, 2, 2, 2, 1f);
        // Five frames are half of each 1 s tween: scale 1 → 2 reads 1.5 and alpha 1 → 0 reads 0.5.
        UI.SetTweenAlphaAnim(d, 1f, 0f, 1f);
        GameObject e = new GameObject("E"), f = new GameObject("F");
        UI.SetiTweenMoveY(e, 4f);
        UI.SetYuanITweenAnim(f);
        Frames(5);
        Assert.Equal(new Vector3(25, 10, 5), a.transform.localPosition);
        Assert.Equal(new Vector3(25, 30, 0), b.transform.localPosition);
        Assert.Equal(new Vector3(1.5f, 1.5f, 1.5f), c.transform.localScale);
        Assert.Equal(0.5f, d.GetComponent<UISprite>().alpha, 3);
        Assert.Equal(4f, e.transform.position.y, 3);
        Frames(6);
        Assert.Equal(new Vector3(40, 0, 5), a.transform.localPosition);
        Assert.Equal(new Vector3(50, 60, 0), b.transform.localPosition);
        Assert.Equal(0f, d.GetComponent<UISprite>().alpha, 3);
        Assert.Equal(10f, f.transform.position.y, 3);
        Assert.Equal(1.3f, f.transform.localScale.x, 3);

        // Without a duration the position tween uses BounceIn, and A ends at (40,10,5) within 15
        // frames.
        TweenPosition bounce = UI.SetTweenPositionAnim(a, 0, 10);
        Assert.Equal(UITweener.Method.BounceIn, bounce.method);
        // The fifth argument acts as the duration: after the same 15 frames B has covered half of
        // its 10 units, 60 → 65.
        UI.SetTweenPositionAnim(b, 0, 10, 1f, 3);
        Frames(15);
        Assert.Equal(new Vector3(40, 10, 5), a.transform.localPosition);
        Assert.Equal(65f, b.transform.localPosition.y, 3);
    }

    [Fact]
    public void ModelScreenshotAndCharacterTexturesAndOverlays()
    {
        // Monster 101 names the Crab animation, which leads to Unit/Crab.prefab; the shadow prefab
        // is provided as well.
        Data("Monster", "{\"101\":{\"animation\":\"Crab\"}}");
        Resource("Unit/Crab.prefab", "{\"name\":\"Crab\",\"components\":[{\"type\":\"CapsuleCollider\",\"fields\":{\"height\":2}}],\"children\":[{\"name\":\"Model\",\"components\":[{\"type\":\"Animation\"}]}]}");
        Shipped("Unit/Shadow.prefab");
        UITexture tex = Child(Root, "Model").AddComponent<UITexture>();
        int done = 0;
        // The model is rendered into a RenderTexture within two frames, and the callback runs
        // once.
        UI.SetUITexture3D(tex, "101", Fn(a => done++));
        Frames(2);
        Assert.Equal(1, done);
        Assert.IsType<RenderTexture>(tex.mainTexture);
        // "0" clears the texture and calls back at once.
        UI.SetUITexture3D(tex, "0", Fn(a => done++));
        Assert.Null(tex.mainTexture);
        Assert.Equal(2, done);

        MainCam.orthographic = true;
        UITexture shot = Child(Root, "Shot").AddComponent<UITexture>();
        // The normalised rect becomes the uvRect, while the texture keeps the full screen size,
        // 1280 by 720.
        UI.ScreenShot(0f, 0f, 0.5f, 0.5f, shot, MainCam);
        Assert.Equal((1280, 720), (shot.mainTexture.width, shot.mainTexture.height));
        Assert.Equal(new Rect(0f, 0f, 0.5f, 0.5f), shot.uvRect);
        Texture first = shot.mainTexture;
        GameObject ball = new GameObject("Ball");
        ball.transform.position = new Vector3(0, 0, 10);
        ball.AddComponent<SphereCollider>().radius = 1f;
        // The ball's bounds give the uvRect: the orthographic camera, default size 5, sees 10
        // units vertically and 10 × 1280/720 ≈ 17.78 horizontally, so the 2-unit sphere spans 0.2
        // in height and 2/17.78 = 0.1125 in width, centred at 0.5 − 0.1 = 0.4 and 0.5 − 0.05625 =
        // 0.44375.
        UI.ScreenShot(ball, shot, MainCam);
        Rect r = shot.uvRect;
        Assert.Equal((0.44375f, 0.4f, 0.1125f, 0.2f), (MathF.Round(r.x, 5), MathF.Round(r.y, 5), MathF.Round(r.width, 5), MathF.Round(r.height, 5)));
        Texture second = shot.mainTexture;
        // Each shot replaces the previous texture, which is then destroyed: first and second read
        // as null a frame later.
        UI.ScreenShot(0f, 0f, 1f, 1f, shot, MainCam);

        GameObject panel = Child(Root, "Panel");
        panel.AddComponent<UIPanel>();
        GameObject slot = Child(panel, "Slot");
        UISprite sprite = slot.AddComponent<UISprite>();
        Resource("fcb/hero_a.txt", "{\"actions\":[{\"name\":\"Idle\",\"frames\":[{}]}]}");
        // The character, read from fcb/hero_a.txt, is parented under the slot and sorted in front
        // of the slot's sprite; a frame later it is registered with the enclosing panel, with its
        // render queue one above the sprite's draw call.
        GameObject hero = UI.SetCharacterTexture("hero_a", slot);
        UISortBehavior sort = hero.GetComponent<UISortBehavior>();
        Assert.Same(slot.transform, hero.transform.parent);
        Assert.Same(sprite, sort.widgetInFrontOfMe);
        Frames(1);
        Assert.Contains(sort, panel.GetComponent<UIPanel>().uiSorts);
        Assert.True(first == null && second == null && shot.mainTexture != null);
        Assert.Equal(sprite.drawCall.renderQueue + 1, hero.GetComponent<MeshRenderer>().material.renderQueue);
        UI.UseCharacterShader(hero, "Character");
        Assert.Equal("Character", hero.GetComponent<MeshRenderer>().material.shader.name);

        View("NewUserUI", 20);
        // CreateIcon of NewUserUI sets UI.NewUserUI, and both it and the CreateUI copy are listed
        // in AnotherUIs; after hideall and destroying extra, the list is empty two frames later.
        GameObject guide = UI.CreateIcon("NewUserUI");
        GameObject extra = UI.CreateUI("NewUserUI");
        Assert.Same(guide, UI.NewUserUI);
        Assert.Equal(new[] { guide, extra }, UI.AnotherUIs);
        UI.Push("hideall");
        UnityEngine.Object.Destroy(extra);
        Frames(2);
        Assert.Empty(UI.AnotherUIs);
    }
}

public class UiInputTests : UiTest
{
    /// <summary>
    /// Writes and loads local data, provides the click and Fire sounds, and returns a button with a
    /// BoxCollider; Get returns the same listener when called again.
    /// </summary>
    GameObject Button(out UIEventListener listener)
    {
        Write("Persistent/localData.json", "{\"sound\":\"0\"}");
        Singleton<DBManager>.Instance.Init();
        Resource("Sound/sound_menu/common_click_feedback.wav", "wav");
        Resource("Sound/SE/Fire.wav", "wav");
        GameObject btn = Child(Root, "Btn");
        btn.AddComponent<BoxCollider>();
        listener = UIEventListener.Get(btn);
        Assert.Same(listener, UIEventListener.Get(btn));
        return btn;
    }

    [Fact]
    public void NativeScorpioAndLuaClicksWithDebounceAndSound()
    {
        GameObject btn = Button(out UIEventListener l);
        List<string> clicks = new List<string>();
        Lua.DoString("clicked = '' function onClick(go) clicked = clicked .. go.name end");
        // _onClick takes a C# delegate, a Scorpio function or a Lua function, and each kind is
        // tried here.
        l._onClick = new UIEventListener.VoidDelegate(go => clicks.Add("native " + go.name));
        // Only this first native click is expected through: the three sent over the next 0.375 s
        // are dropped, while the script and Lua handlers set later each run once.
        btn.SendMessage("OnClick");
        Frames(1, 0.25f);
        btn.SendMessage("OnClick");
        btn.SendMessage("OnClick");
        Frames(1, 0.125f);
        btn.SendMessage("OnClick");
        Assert.Equal(new[] { "native Btn" }, clicks);

        Frames(1, 0.125f);
        l._onClick = Fn(a => clicks.Add("script " + ((GameObject)a[0]).name));
        btn.SendMessage("OnClick");
        Frames(1, 0.25f);
        l._onClick = LuaGet<LuaFunction>("onClick");
        btn.SendMessage("OnClick");
        Assert.Equal(new[] { "native Btn", "script Btn" }, clicks);
        Assert.Equal("Btn", LuaGet<string>("clicked"));
        Frames(1);
        // The clicks play only the common click sound, keyed by its path under Sound without
        // extension.
        Assert.Equal(new[] { "sound_menu/common_click_feedback" }, Singleton<MusicManager>.Instance.sounds.Keys);
    }

    [Fact]
    public void SoundChoiceColliderGateAndArguments()
    {
        GameObject btn = Button(out UIEventListener l);
        Lua.DoString("pressed = '' function onPress(go, down) pressed = pressed .. tostring(down) end");
        List<object[]> got = new List<object[]>();
        // Press goes to Lua and drag and drop to the script function, each receiving the button as
        // first argument.
        l._onPress = LuaGet<LuaFunction>("onPress");
        l._onDrag = Fn(a => got.Add(a));
        l._onDrop = Fn(a => got.Add(a));
        l.audioName = "SE/Fire";
        btn.SendMessage("OnPress", true);
        btn.SendMessage("OnPress", false);
        btn.SendMessage("OnDrag", new Vector2(3, 4));
        GameObject dragged = new GameObject("Dragged");
        btn.SendMessage("OnDrop", dragged);
        // With the collider off, press and drop are ignored but drag still arrives, so got ends
        // with the Vector2.one drag and pressed stays "truefalse".
        btn.GetComponent<BoxCollider>().enabled = false;
        btn.SendMessage("OnPress", true);
        btn.SendMessage("OnDrop", dragged);
        btn.SendMessage("OnDrag", Vector2.one);
        Assert.Equal("truefalse", LuaGet<string>("pressed"));
        Assert.Equal(new[] { new object[] { btn, new Vector2(3, 4) }, new object[] { btn, dragged }, new object[] { btn, Vector2.one } }, got);

        // With audioName "0" the later click adds no sound, so only SE/Fire, set as audioName
        // during the presses, is recorded.
        l.audioName = "0";
        l._onClick = new UIEventListener.VoidDelegate(go => { });
        Frames(3);
        btn.SendMessage("OnClick");
        // A value that is not a handler leaves onClick null.
        l._onClick = "not a handler";
        Assert.Null(l.onClick);
        Frames(1);
        Assert.Equal(new[] { "SE/Fire" }, Singleton<MusicManager>.Instance.sounds.Keys);
    }

    [Fact]
    public void ScriptFunctionAsEachListedDelegateType()
    {
        DelegateFactory factory = new DelegateFactory();
        object[] got = null;
        ScriptFunction fn = Fn(a => got = a);
        GameObject go = new GameObject("G"), other = new GameObject("O");
        ScriptTable table = Table();
        (Type, object[])[] cases =
        {
            (typeof(UIEventListener.VoidDelegate), new object[] { go }),
            (typeof(UIEventListener.BoolDelegate), new object[] { go, true }),
            (typeof(UIEventListener.FloatDelegate), new object[] { go, 1.5f }),
            (typeof(UIEventListener.VectorDelegate), new object[] { go, new Vector2(1, 2) }),
            (typeof(UIEventListener.ObjectDelegate), new object[] { go, other }),
            (typeof(UIEventListener.KeyCodeDelegate), new object[] { go, KeyCode.Escape }),
            (typeof(UIGrid.OnReposition), new object[0]),
            (typeof(SpringPanel.OnFinished), new object[0]),
            (typeof(ResManager.voidDelegate), new object[0]),
            (typeof(ResManager.goDelegate), new object[] { go }),
            (typeof(ResManager.comDelegate), new object[] { go, table }),
            (typeof(EventDelegate.Callback), new object[0]),
        };
        foreach ((Type type, object[] args) in cases)
        {
            got = null;
            // For each listed type the factory wraps the script function so that invoking the
            // delegate forwards its arguments in order; stringDelegate is not handled and gives
            // null.
            Delegate d = factory.CreateDelegate(type, fn);
            Assert.IsType(type, d);
            d.DynamicInvoke(args);
            Assert.Equal(args, got);
        }
        Assert.Null(factory.CreateDelegate(typeof(ResManager.stringDelegate), fn));

        UIGrid grid = go.AddComponent<UIGrid>();
        // A wrapped delegate also works when the component itself invokes it, here from
        // Reposition.
        grid.onReposition = (UIGrid.OnReposition)factory.CreateDelegate(typeof(UIGrid.OnReposition), Fn(a => got = new object[] { "repositioned" }));
        grid.Reposition();
        Assert.Equal(new object[] { "repositioned" }, got);
    }
}

public class UiComponentTests : UiTest
{
    [Fact]
    public void SortBehaviorKeepsModelsBetweenWidgetsAndClips()
    {
        GameObject panelGo = new GameObject("Panel");
        panelGo.transform.position = new Vector3(50, 0, 0);
        UIPanel panel = panelGo.AddComponent<UIPanel>();
        UISprite front = Child(panelGo, "Front").AddComponent<UISprite>();
        GameObject fx = Child(panelGo, "Fx");
        MeshRenderer mr = fx.AddComponent<MeshRenderer>();
        mr.sharedMaterial = new Material(Shader.Find("Particles/Additive"));
        UISortBehavior sort = fx.AddComponent<UISortBehavior>();
        sort.widgetInFrontOfMe = front;
        // Without AddQueue the effect renders one queue below the widget in front of it.
        sort.AddQueue = false;
        Frames(1);
        Assert.Contains(sort, panel.uiSorts);
        Assert.Equal(front.drawCall.renderQueue - 1, mr.sharedMaterial.renderQueue);

        // The panel sits at x 50 with a 400 by 200 region, offset (10,0) and softness (20,10).
        panel.clipping = UIPanel.Clipping.SoftClip;
        panel.baseClipRegion = new Vector4(0, 0, 400, 200);
        panel.clipOffset = new Vector2(10, 0);
        panel.clipSoftness = new Vector2(20, 10);
        // With AddQueue the effect moves one queue above the widget and gets a clipping copy of
        // its material.
        sort.AddQueue = true;
        Frames(1);
        Material clip = mr.sharedMaterial;
        Assert.Equal("Hidden/Unlit/Partical Add 1", clip.shader.name);
        Assert.Equal(front.drawCall.renderQueue + 1, clip.renderQueue);
        fx.SendMessage("OnWillRenderObject");
        // The range holds −centre/half-size and 1/half-size: −(50 + 10)/200 = −0.3, 1/200 = 0.005,
        // 1/100 = 0.01; the args hold half-size/softness, 200/20 = 10 and 100/10 = 10.
        Assert.Equal(new Vector4(-0.3f, 0f, 0.005f, 0.01f), clip.GetVector("_ClipRange0"));
        Assert.Equal(new Vector4(10f, 10f, 0f, 1f), clip.GetVector("_ClipArgs0"));

        // Destroying the effect removes it from the panel's list and destroys the clipping
        // material copy.
        UnityEngine.Object.Destroy(fx);
        Frames(1);
        Assert.Empty(panel.uiSorts);
        Assert.True(clip == null);
    }

    [Fact]
    public void ViewportCameraFollowsItsAnchorsAndUvScrolls()
    {
        MainCam.orthographic = true;
        // With the default orthographic size 5 and aspect 2, the main camera at the origin sees x
        // from −10 to 10 and y from −5 to 5.
        MainCam.aspect = 2f;
        GameObject viewGo = new GameObject("View");
        Camera view = viewGo.AddComponent<Camera>();
        UIViewport viewport = viewGo.AddComponent<UIViewport>();
        viewport.topLeft = new GameObject("TL").transform;
        viewport.topLeft.position = new Vector3(-5, 2.5f, 10);
        viewport.bottomRight = new GameObject("BR").transform;
        viewport.bottomRight.position = new Vector3(5, -2.5f, 10);
        viewport.fullSize = 4f;
        // TL at (−5,2.5) maps to viewport (0.25,0.75) and BR at (5,−2.5) to (0.75,0.25), giving
        // the rect (0.25,0.25,0.5,0.5).
        Frames(1);
        Assert.Equal(new Rect(0.25f, 0.25f, 0.5f, 0.5f), view.rect);
        Assert.Equal(2f, view.orthographicSize);
        // A deactivated anchor turns the viewport camera off.
        viewport.topLeft.gameObject.SetActive(false);
        Frames(1);
        Assert.False(view.enabled);

        GameObject quad = new GameObject("Quad");
        quad.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
        quad.AddComponent<UVAniTexture>().speedUV = new Vector2(0.5f, 0.25f);
        UITexture tex = Child(Root, "Sea").AddComponent<UITexture>();
        tex.uvRect = new Rect(0f, 0f, 2f, 3f);
        tex.gameObject.AddComponent<UVAniUITexture>().speedUV = new Vector2(0.5f, 0.25f);
        // Five 0.5 s frames at speed (0.5,0.25) give (1.25,0.625); the expected x is 0.25, so
        // whole units are dropped, while the UITexture keeps its (2,3) size.
        Frames(5, 0.5f);
        Assert.Equal(new Vector2(0.25f, 0.625f), quad.GetComponent<Renderer>().material.mainTextureOffset);
        Assert.Equal(new Rect(0.25f, 0.625f, 2f, 3f), tex.uvRect);
    }
}

public class UiHeadScriptTests : UiTest
{
    /// <summary>
    /// Calls made through Head's functions, in order, each written as name(args).
    /// </summary>
    readonly List<string> calls = new List<string>();

    /// <summary>A head view whose script records each call of the named functions.</summary>
    void Head(string name, string component, string children, params string[] functions)
    {
        // The component goes into the prefab before ScriptComponent, and each named function is
        // set on the screen's table.
        ScriptTable table = View(name, 0, false, children, component);
        foreach (string f in functions)
            table.SetValue(f, Fn(a => calls.Add(f + "(" + string.Join(",", Array.ConvertAll(a, Show)) + ")")));
    }

    static string Show(object o)
    {
        // GameObjects show as their names, tables as "table" plus their id, anything else through
        // Convert.ToString, so the empty JSON object in the icon test reads {}.
        return o is GameObject go ? go.name : o is ScriptTable t ? "table" + t.GetValue("id") : Convert.ToString(o);
    }

    [Fact]
    public void IconScriptHandsSetupToItsScript()
    {
        Head("IconUI", "IconUICScript", "", "Init", "InitEquipStar", "InitEnemy");
        GameObject icon = UI.CreateIcon("IconUI");
        IconUICScript script = icon.GetComponent<IconUICScript>();
        icon.name = "Icon";
        // Each setup call reaches a table function with the icon first: ItemInit and both HeroInit
        // overloads call Init, and HeroInitStatus adds its flag.
        script.ItemInit("1001", 5);
        script.ItemEquipStar("2001", 3);
        script.HeroInit("301", new SimpleJson.JsonObject());
        script.HeroInitStatus("302", new SimpleJson.JsonObject(), true);
        script.HeroInitEnemy("901");
        Assert.Equal(new[] { "Init(Icon,1001,5)", "InitEquipStar(Icon,2001,3)", "Init(Icon,301,{})", "Init(Icon,302,{},True)", "InitEnemy(Icon,901)" }, calls);
    }

    [Fact]
    public void IslandHeadFollowsTheCircleFlagAndDropsAGridsParams()
    {
        Head("IslandHeadUI", "IslandHeadUIScript", "", "Conceal", "ShowInfo");
        // The static params and the ShowCircle flag are reset because they are shared.
        IslandHeadUIScript._ParamsJson = new SimpleJson.JsonObject();
        GameData.SetBool("ShowCircle", false);
        GameObject head = UI.CreateIcon("IslandHeadUI");
        IslandHeadUIScript script = head.GetComponent<IslandHeadUIScript>();
        ScriptTable info = Table("id", 1), other = Table("id", 2);
        // RemoveParam("3_4") later removes both keys that start with 3_4 and leaves 5_6_1.
        IslandHeadUIScript.SetDicData("3_4_1", info);
        IslandHeadUIScript.SetDicData("3_4_2", other);
        IslandHeadUIScript.SetDicData("5_6_1", Table("id", 3));
        // SetKeyId selects the table stored under that key.
        script.SetKeyId("3_4_1");
        Assert.Same(info, script.GetScorpioTxtInfo());
        Frames(1);
        GameData.SetBool("ShowCircle", true);
        Frames(2);
        GameData.SetBool("ShowCircle", false);
        Frames(1);
        // Toggling ShowCircle off, on and off produces just one Conceal and one ShowInfo, both
        // with the selected table.
        Assert.Equal(new[] { "Conceal(table1)", "ShowInfo(table1)" }, calls);

        IslandHeadUIScript.RemoveParam("3_4");
        Assert.Equal(new object[] { "5_6_1" }, IslandHeadUIScript._ParamsJson.KeysArray);
        IslandHeadUIScript.RemoveParam("5_6");
    }

    [Fact]
    public void BuildingHeadTracksItsBuildingAndReportsFlagChanges()
    {
        // A slider child whose Icon sprite and Foreground children the head script uses.
        string slider = "{\"name\":\"Slider\",\"components\":[{\"type\":\"UISlider\"}],\"children\":[{\"name\":\"Icon\",\"components\":[{\"type\":\"UISprite\"}]},{\"name\":\"Foreground\"}]}";
        Head("BuildingHeadUI", "BuildingHeadUIScript", slider, "Test", "SetShowCircle", "SetObjActive", "SetBtnShow", "UpdateBuildingInfo");
        BuildingHeadUIScript._ParamsJson = new SimpleJson.JsonObject();
        // Static state shared by building heads is reset.
        BuildingHeadUIScript.index = 0;
        GameObject head = UI.CreateIcon("BuildingHeadUI");
        BuildingHeadUIScript script = head.GetComponent<BuildingHeadUIScript>();
        GameObject building = new GameObject("Building_101");
        building.transform.position = new Vector3(30, 0, 40);
        script.SetBuildingId("101");
        script.SetOBj(building);
        script.SetScorpioTxtInfo(Table("_IsProduce", true));
        ScriptTable message = Table("id", 101, "_NameLabel", "label");
        BuildingHeadUIScript.SetDicData("101", message);
        script.SetUpdate(true);
        Frames(1);
        // After a frame the head for the building at (30,0,40) sits near x 428.7 with scale 1.5.
        Assert.Equal(428.7f, head.transform.localPosition.x, 1);
        Assert.Equal(1.5f, head.transform.localScale.x, 4);

        // Moving the building away and widening the view keeps scale 1.5 until OnDrag is set; two
        // frames after that the scale is 0.375, a quarter of it.
        building.transform.position = new Vector3(0, 0, 150);
        MainCam.fieldOfView = 90;
        Frames(1);
        Assert.Equal(1.5f, head.transform.localScale.x, 4);
        GameData.SetBool("OnDrag", true);
        Frames(2);
        Assert.Equal(0.375f, head.transform.localScale.x, 4);
        GameData.SetBool("ShowCircleBtn", true);
        Frames(1);
        head.SendMessage("OnApplicationPause", true);
        head.SendMessage("OnApplicationPause", false);
        // The full call sequence expected across setup, the flag changes and the pause round trip.
        Assert.Equal(new[] { "Test(101)", "SetShowCircle(True)", "SetObjActive(label,True,101)", "SetShowCircle(False)", "SetBtnShow(table101,False)", "UpdateBuildingInfo(table101)" }, calls);
    }

    [Fact]
    public void TutorialPointerPinsItsCircleAndRunsTheStateFunction()
    {
        Head("NewUserUI", "NewUserUIScript", "{\"name\":\"Circle\"}", "Guide");
        MainCam.orthographic = true;
        MainCam.aspect = 2f;
        // An orthographic camera with aspect 2 makes the circle's position easy to predict.
        GameObject guide = UI.CreateIcon("NewUserUI");
        NewUserUIScript script = guide.GetComponent<NewUserUIScript>();
        GameObject building = new GameObject("Building_7");
        building.transform.position = new Vector3(5, 2.5f, 10);
        script.SetBuildingObj(building);
        script._state = "Guide";
        Frames(2);
        // The circle follows the building's screen point: (5,2.5) is viewport (0.75,0.75), 0.25
        // right of and above centre, and the 660-tall root is 1320 wide at aspect 2, so 0.25 ×
        // 1320 = 330 and 0.25 × 660 = 165, with z kept at 10.
        Assert.Equal(new Vector3(330, 165, 10), guide.transform.Find("Circle").localPosition);
        // The state function runs once per frame while _state names it, and stops once _state is
        // emptied.
        Assert.Equal(new[] { "Guide()", "Guide()" }, calls);
        script._state = string.Empty;
        Frames(1);
        Assert.Equal(2, calls.Count);

        building.transform.position = new Vector3(-9.5f, -4.5f, 10);
        building.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        GameData.myCastleScript = Table("OnClickBuilding", Fn(a => calls.Add("OnClickBuilding(" + a[0] + ")")));
        script.SetControlName("Building_7");
        // ClickControl on the named control passes the number after Building_ to the castle
        // script's OnClickBuilding.
        script.ClickControl();
        Assert.Equal("OnClickBuilding(7)", calls[2]);
        // Cleared because myCastleScript is static and would reach later tests.
        GameData.myCastleScript = null;
    }
}

public class UiLuaComponentTests : UiTest
{
    /// <summary>
    /// A Lua table whose functions append their names to log; onApplicationPause logs its argument
    /// and loadObject the object's name.
    /// </summary>
    const string Behaviour = @"
        log = {}
        ui = { shop = {} }
        for _, k in ipairs({ 'awake', 'onEnable', 'start', 'update', 'onDisable', 'onDestroy', 'onApplicationQuit', 'onApplicationFocus' }) do
            ui.shop[k] = function() log[#log + 1] = k end
        end
        function ui.shop.onApplicationPause(p) log[#log + 1] = 'pause ' .. tostring(p) end
        function ui.shop.loadObject(go) log[#log + 1] = 'load ' .. go.name end";

    string[] Log()
    {
        // Reads log back as its entries, in order.
        return Lua.DoString("return table.concat(log, '|')")[0].ToString().Split('|');
    }

    [Fact]
    public void LuaTableFunctionsRunOnTheComponentsLifecycle()
    {
        Lua.DoString(Behaviour);
        Resource("UI/ShopLua.prefab", "{\"name\":\"ShopLua\",\"components\":[{\"type\":\"LuaComponent\",\"fields\":{\"luaScript\":\"ui.shop\"}}]}");
        GameObject shop = UI.CreateUI("ShopLua");
        shop.name = "Shop";
        Frames(2);
        shop.SendMessage("OnApplicationPause", true);
        shop.SendMessage("OnApplicationFocus", false);
        shop.SendMessage("OnApplicationQuit");
        shop.SetActive(false);
        UnityEngine.Object.Destroy(shop);
        Frames(1);
        // Created from the prefab: loadObject first with the clone's name, before the rename, then
        // awake, onEnable, start, one update per frame, the forwarded messages, onDisable and
        // onDestroy.
        Assert.Equal(new[] { "load ShopLua(Clone)", "awake", "onEnable", "start", "update", "update", "pause true", "onApplicationFocus", "onApplicationQuit", "onDisable", "onDestroy" }, Log());
    }

    [Fact]
    public void AComponentAddedAtRunTimeIsInitialisedByItsCaller()
    {
        Lua.DoString(Behaviour);
        GameObject go = new GameObject("Late");
        LuaComponent lua = go.AddComponent<LuaComponent>();
        lua.luaScript = "ui.shop";
        lua.Initialize();
        Frames(1);
        // Added at run time: onEnable comes first, then Initialize's loadObject, start and one
        // update, and awake is not logged.
        Assert.Equal(new[] { "onEnable", "load Late", "start", "update" }, Log());
    }
}

public class UiCastleCameraTests : UiTest
{
    readonly List<string> calls = new List<string>();
    readonly MouseEvent mouse;
    readonly Transform cam;

    public UiCastleCameraTests()
    {
        cam = MainCam.transform;
        // The camera sits 60 up and 150 back, pitched 45° down toward the ground plane y = 0.
        cam.position = new Vector3(0, 60, -150);
        cam.eulerAngles = new Vector3(45, 0, 0);
        // Each castle script function records its name and first argument.
        GameData.myCastleScript = Table(
            "OnMove", Fn(a => calls.Add("OnMove " + a[0])),
            "OnClickBuilding", Fn(a => calls.Add("OnClickBuilding " + a[0])),
            "OnClickArea", Fn(a => calls.Add("OnClickArea " + a[0])));
        mouse = new GameObject("Castle").AddComponent<MouseEvent>();
        Frames(1);
    }

    /// <summary>
    /// Clears the static castle script so later tests do not see this table.
    /// </summary>
    public override void Dispose()
    {
        GameData.myCastleScript = null;
        base.Dispose();
    }

    Vector3 Ground(Vector2 screen)
    {
        Ray ray = MainCam.ScreenPointToRay(screen);
        // Intersects the screen ray with the ground plane y = 0.
        new Plane(Vector3.up, 0).Raycast(ray, out float enter);
        return ray.GetPoint(enter);
    }

    void Drag(ContinuousGesturePhase phase, Vector2 position = default, Vector2 delta = default)
    {
        mouse.SendMessage("OnDrag", new DragGesture { Phase = phase, Position = position, DeltaMove = delta });
    }

    void Up(Vector2 start, Vector2 end, bool moved)
    {
        mouse.SendMessage("OnFingerUp", new FingerUpEvent { Position = end, Finger = new FingerGestures.Finger { Moved = moved, StartPosition = start, Position = end } });
    }

    [Fact]
    public void DragPansGlidesAndStaysInBounds()
    {
        // Panning keeps the ground point under the finger: the point under x 630 before the drag
        // is under 640 after it, so a 10-pixel drag to the right moves the camera to negative x.
        Vector3 under = Ground(new Vector2(630, 360));
        Drag(ContinuousGesturePhase.Started);
        Drag(ContinuousGesturePhase.Updated, new Vector2(640, 360), new Vector2(10, 0));
        Frames(1);
        Vector3 now = Ground(new Vector2(640, 360));
        Assert.Equal(under.x, now.x, 3);
        Assert.Equal(under.z, now.z, 3);
        float step = cam.position.x;
        Assert.True(step < 0);

        // After release the camera keeps gliding the same way; over 60 frames it covers between
        // 5.6 and 5.67 times the first step, and no spring is active.
        Drag(ContinuousGesturePhase.Ended);
        Frames(60);
        float glide = cam.position.x - step;
        Assert.InRange(glide / step, 5.6f, 5.67f);
        Assert.False(GameData.GetBool("OnCamSpring"));

        Drag(ContinuousGesturePhase.Started);
        // A large drag is stopped at x = −55, and CanMoveOut(true) lets the next drag pass that
        // bound.
        Drag(ContinuousGesturePhase.Updated, new Vector2(1240, 360), new Vector2(1200, 0));
        Frames(3);
        Assert.Equal(-55f, cam.position.x, 3);
        mouse.CanMoveOut(true);
        Drag(ContinuousGesturePhase.Updated, new Vector2(1240, 360), new Vector2(1200, 0));
        Frames(1);
        Assert.True(cam.position.x < -55f);
        Drag(ContinuousGesturePhase.Ended);
    }

    [Fact]
    public void TapsSwipesAndPinches()
    {
        Vector3 centre = Ground(new Vector2(640, 360));
        GameObject building = new GameObject("Building_12");
        building.transform.position = centre;
        building.AddComponent<BoxCollider>().size = new Vector3(10, 10, 10);
        GameObject area = new GameObject("Area_3");
        area.transform.position = Ground(new Vector2(640, 100));
        area.AddComponent<BoxCollider>().size = new Vector3(10, 10, 10);

        // After 6 frames, two quick taps on the building give one OnClickBuilding; after 7 more
        // frames the area tap counts, and moved releases become swipes, left when the finger ends
        // left of its start and right otherwise.
        Frames(6);
        Up(new Vector2(640, 360), new Vector2(640, 360), false);
        Up(new Vector2(640, 360), new Vector2(640, 360), false);
        Frames(7);
        Up(new Vector2(640, 100), new Vector2(640, 100), false);
        Up(new Vector2(900, 300), new Vector2(400, 300), true);
        Up(new Vector2(400, 300), new Vector2(900, 300), true);
        Assert.Equal(new[] { "OnClickBuilding 12", "OnClickArea 3", "OnMove left", "OnMove right" }, calls);

        mouse.pinchMax = 10;
        mouse.pinchMin = -15;
        // Starting from field of view 60, a pinch delta is subtracted: 60 − 4 = 56; 56 − 10 = 46
        // is held at 60 − pinchMax = 50; 50 + 30 = 80 is held at 60 − pinchMin = 75.
        mouse.SendMessage("OnPinch", new PinchGesture { Delta = 4 });
        Assert.Equal(56f, MainCam.fieldOfView, 3);
        mouse.SendMessage("OnPinch", new PinchGesture { Delta = 10 });
        Assert.Equal(50f, MainCam.fieldOfView, 3);
        mouse.SendMessage("OnPinch", new PinchGesture { Delta = -30 });
        Assert.Equal(75f, MainCam.fieldOfView, 3);
    }

    [Fact]
    public void OpenScreensAndTheGuideCircleBlockTaps()
    {
        View("HomeUI");
        View("ShopUI", 5);
        View("NewUserUI", 20, children: "{\"name\":\"Circle\"}");
        GameObject building = new GameObject("Building_12");
        building.transform.position = Ground(new Vector2(640, 360));
        building.AddComponent<BoxCollider>().size = new Vector3(10, 10, 10);
        UI.Push("HomeUI");
        UI.Push("ShopUI");
        // The tap is dropped while ShopUI is over HomeUI, and again while NewUserUI's Circle is
        // active; hiding Circle lets it reach the building.
        Up(Vector2.zero, new Vector2(640, 360), false);
        UI.Pop();
        UI.Push("NewUserUI");
        Frames(7);
        Up(Vector2.zero, new Vector2(640, 360), false);
        Assert.Empty(calls);
        UI.GetUI("NewUserUI").transform.Find("Circle").gameObject.SetActive(false);
        Up(Vector2.zero, new Vector2(640, 360), false);
        Assert.Equal(new[] { "OnClickBuilding 12" }, calls);
    }

    [Fact]
    public void MoveByMovesExactlyByDeltaThenCallsBack()
    {
        Vector3 start = cam.position;
        int done = 0;
        // MoveBy ends exactly at start plus delta, calls back once and leaves OnCamMove cleared.
        mouse.MoveBy(new Vector3(9, 0, -15), 0.1f, Fn(a => done++));
        Frames(10);
        Assert.Equal(start + new Vector3(9, 0, -15), cam.position);
        Assert.Equal(1, done);
        Assert.False(GameData.GetBool("OnCamMove"));
        // A MoveBy started in the callback chains on: (3,0,0) then (0,0,6), added to (9,0,−15),
        // gives (12,0,−9).
        mouse.MoveBy(new Vector3(3, 0, 0), 0.1f, Fn(a => mouse.MoveBy(new Vector3(0, 0, 6), 0.1f, Fn(b => done++))));
        Frames(10);
        Assert.Equal(start + new Vector3(12, 0, -9), cam.position);
        Assert.Equal(2, done);

        // MoveCamera sets the local position directly, and Reset returns the camera to the
        // constructor's position.
        mouse.MoveCamera(-10, 40, -120);
        Assert.Equal(new Vector3(-10, 40, -120), cam.localPosition);
        mouse.Reset();
        Assert.Equal(start, cam.position);
    }
}

public class UiSpriteLineTests : UiTest
{
    [Fact]
    public void SpriteLinesAlongPointsAndNodes()
    {
        // Three points with width 2 and depth 7.
        Resource("UI/Route.prefab", "{\"name\":\"Route\",\"components\":[{\"type\":\"SpriteLineRender\",\"fields\":{\"spriteName\":\"dot\",\"width\":2,\"depth\":7,\"posArray\":[[0,0,0],[3,4,0],[3,10,0]]}}]}");
        GameObject route = UI.CreateUI("Route");
        SpriteLineRender line = route.GetComponent<SpriteLineRender>();
        UISprite[] sprites = route.GetComponentsInChildren<UISprite>();
        // One sprite per segment: (0,0) to (3,4) has length 5, midpoint (1.5,2), direction
        // (0.6,0.8) and height 5 + 2 = 7; (3,4) to (3,10) has length 6, midpoint (3,7) and height
        // 6 + 2 = 8.
        Assert.Equal(2, sprites.Length);
        Assert.Equal((new Vector3(1.5f, 2, 0), 7, 2, 7, "dot"), (sprites[0].transform.localPosition, sprites[0].height, sprites[0].width, sprites[0].depth, sprites[0].spriteName));
        Assert.Equal((new Vector3(3, 7, 0), 8), (sprites[1].transform.localPosition, sprites[1].height));
        AssertAlong(new Vector3(0.6f, 0.8f, 0), sprites[0]);
        AssertAlong(Vector3.up, sprites[1]);

        // Reset removes the sprites a frame later and clears posArray.
        line.Reset();
        Frames(1);
        Assert.Empty(route.GetComponentsInChildren<UISprite>());
        Assert.Null(line.posArray);

        Transform a = Child(route, "A").transform, b = Child(route, "B").transform, c = Child(route, "C").transform;
        b.localPosition = new Vector3(-10, 0, 0);
        c.localPosition = new Vector3(-10, -5, 0);
        // After both DrawLine calls two sprites are expected: A to B along −x, and B to C along −y
        // centred at (−10,−2.5,0).
        line.DrawLine(new[] { a, b, null, c });
        line.DrawLine(new[] { b, c });
        sprites = route.GetComponentsInChildren<UISprite>();
        Assert.Equal(2, sprites.Length);
        AssertAlong(new Vector3(-1, 0, 0), sprites[0]);
        AssertAlong(new Vector3(0, -1, 0), sprites[1]);
        Assert.Equal(new Vector3(-10, -2.5f, 0), sprites[1].transform.localPosition);
    }

    static void AssertAlong(Vector3 dir, UISprite sprite)
    {
        // A sprite's local up is its line direction, compared within 1e-4.
        Vector3 up = sprite.transform.localRotation * Vector3.up;
        Assert.True((up - dir).magnitude < 1e-4f, up + " is not along " + dir);
    }
}
