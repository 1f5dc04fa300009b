/*
 * Exercises the static Util helpers inside the EngineTest fixture. Each fact seeds data tables,
 * resources or scene objects through the fixture's Data, Resource and Table helpers, calls Util,
 * and checks the outcome. Where an effect lands in later updates, such as destruction, tweens and
 * texture loads, the fact advances with Frames before checking. Vector results go through Near.
 */
using Scorpio;
using UnityEngine;
using Xunit;

public class UtilTests : EngineTest
{
    /// <summary>
    /// Compares by distance under 1e-3 instead of exact equality, because Euler angles, projections
    /// and tweens return values with float rounding; on failure the message shows both vectors.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"expected {expected}, got {actual}");
    }

    [Fact]
    public void DamageUsesTheGameParamsForHitsCritsAndDodges()
    {
        Data("GameParams", "{\"Combat_parameters\":\"2\",\"ReducedParams\":300,\"critNum\":100,\"precisionNum\":100,\"dodgeNum\":100}");
        Data("Text", "{\"10001101\":{\"text\":\"Miss\"},\"10001102\":{\"text\":\"Crit\"}}");
        // Seeds the engine random generator so the rolls in the three calls below repeat on every
        // run.
        Random.InitState(1);
        var attacker = new EntityAttribute { precision = 100 };
        var defender = new EntityAttribute { armor = 100 };

        Damage hit = Util.CalculateDamage(1000, attacker, defender);
        Assert.Equal((375f, false, ""), (hit.damage, hit.crit, hit.text));
        // A crit of 1e9 is expected to force a crit, which doubles the 375 hit to 750 and takes
        // its label from text entry 10001102.
        attacker.crit = 1e9f;
        Damage crit = Util.CalculateDamage(1000, attacker, defender);
        Assert.Equal((750f, true, "Crit"), (crit.damage, crit.crit, crit.text));
        // With dodgeRate 150 the hit must miss: zero damage, no crit flag even though crit is
        // still huge, and the label from entry 10001102's neighbour 10001101.
        defender.dodgeRate = 150;
        Damage miss = Util.CalculateDamage(1000, attacker, defender);
        Assert.Equal((0f, false, "Miss"), (miss.damage, miss.crit, miss.text));
    }

    [Fact]
    public void ChildrenLayersAndScriptTablesOnObjects()
    {
        var root = new GameObject("Root") { layer = 5 };
        var child = new GameObject("Child");
        child.transform.position = new Vector3(3, 4, 5);
        child.transform.localScale = new Vector3(2, 2, 2);
        // AddChild is expected to reset the child's local position and scale and copy the parent's
        // layer, so the world position and scale set above do not survive.
        Util.AddChild(root, child);
        Assert.Same(root.transform, child.transform.parent);
        Assert.Equal((Vector3.zero, Vector3.one, 5), (child.transform.localPosition, child.transform.localScale, child.layer));
        var leaf = new GameObject("Leaf_01");
        Util.AddChild(child, leaf);
        // The partial name "Leaf" finds "Leaf_01" two levels down, while FindChild takes a slash
        // path relative to root.
        Assert.Same(leaf.transform, Util.FindChildRecursively(root.transform, "Leaf"));
        Assert.Same(leaf, Util.FindChild(root, "Child/Leaf_01"));
        Assert.Same(root.transform, Util.GetParent(leaf.transform, "Root"));
        Util.ChangeTagAndLayerRecursively(root.transform, "Player", 8);
        Assert.Equal(("Player", 8), (leaf.tag, leaf.layer));
        Util.SetChildrenActive(root, false);
        Assert.False(child.activeSelf);

        string said = null;
        // The Say entry wraps a lambda that records its first argument, so the call through
        // ScriptComponent can be observed; package is set afterwards so GetScriptComponent can
        // find the table under "Hud".
        Util.AddComponent(root, Table("Say", new ScorpioFunction(args => said = (string)args[0])));
        var script = root.GetComponent<ScriptComponent>();
        script.package = "Hud";
        script.CallScorpioScriptFunction("Say", "hi");
        Assert.Equal("hi", said);
        Assert.Same(script.Table, Util.GetScriptComponent(root, "Hud"));

        Util.ClearChildren(root);
        Assert.Equal(0, root.transform.childCount);
        // Cleared children are detached at once but destroyed only after a frame, after which
        // Unity's overloaded == reports them as null.
        Frames(1);
        Assert.True(child == null && leaf == null);
    }

    [Fact]
    public void WorldPointsMapToUIUnitsAndBack()
    {
        var cam = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 5;
        // The conversions read the main camera and the UIManager's UI root, so both must exist
        // before the calls.
        Singleton<UIManager>.Instance.uiRoot = new GameObject("UI Root").AddComponent<UIRoot>();

        // 720 UI units span the camera's 10 world units of height.
        Near(new Vector3(180, -72, 10), Util.WorldToUIPosition(new Vector3(2.5f, -1, 10)));
        // The inverse: 180 and -72 divided by 72 give back 2.5 and -1, with z left at 10.
        Near(new Vector3(2.5f, -1, 10), Util.UIPositionToWorld(new Vector3(180, -72, 10)));
        var ground = new Plane(Vector3.up, 0);
        // The ray drops 10 in height while moving 10 forward, so it meets y = 0 at 0,0,10.
        Near(new Vector3(0, 0, 10), Util.PlaneRayIntersection(ground, new Ray(new Vector3(0, 10, 0), new Vector3(0, -1, 1))));
        // A ray parallel to the plane never meets it; the helper is expected to return the zero
        // vector then.
        Near(Vector3.zero, Util.PlaneRayIntersection(ground, new Ray(new Vector3(0, 10, 0), Vector3.forward)));
    }

    [Fact]
    public void TexturesAndSpritesTurnGrayAndBack()
    {
        var tex = new GameObject("Icon").AddComponent<UITexture>();
        tex.material = new Material(Shader.Find("Unlit/Custom"));
        // Disabling swaps in the gray shader, and enabling restores "Unlit/Custom" rather than a
        // default.
        Util.SetEnabled(tex, false);
        Assert.Equal("Unlit/Gray Transparent Colored", tex.material.shader.name);
        Util.SetEnabled(tex, true);
        Assert.Equal("Unlit/Custom", tex.material.shader.name);

        var plain = new GameObject("Plain").AddComponent<UITexture>();
        // This texture has no material, so its shader property is switched; returning to normal
        // gives the default transparent shader.
        Util.TextureToGray(plain, false);
        Assert.Equal("Unlit/Gray Transparent Colored", plain.shader.name);
        Util.TextureToNormal(plain, false);
        Assert.Equal("Unlit/Transparent Colored", plain.shader.name);

        var sprite = new GameObject("Sprite").AddComponent<UISprite>();
        Util.UISpriteToGray(sprite, false);
        Assert.True(sprite.isGray);
        // SetEnabled on a sprite clears the gray flag set by UISpriteToGray.
        Util.SetEnabled(sprite, true);
        Assert.False(sprite.isGray);
    }

    [Fact]
    public void TweenSwaysTheObjectToItsX()
    {
        var go = new GameObject("Arrow");
        go.transform.localPosition = new Vector3(-50, 0, 0);
        // After 4 frames x must lie strictly between the ends; 10 more frames must be enough to
        // arrive at 50.
        Util.SetTweenPosition(go, 50, 1f);
        Frames(4);
        Assert.InRange(go.transform.localPosition.x, -49f, 49f);
        Frames(10);
        Near(new Vector3(50, 0, 0), go.transform.localPosition);
    }

    [Fact]
    public void SetRotationKeepsTheOtherAngles()
    {
        var go = new GameObject("Ship");
        go.transform.rotation = Quaternion.Euler(30, 40, 0);
        // Each setter changes one Euler angle; the two set earlier must come back unchanged.
        Util.SetRotation(go, 50);
        Near(new Vector3(30, 40, 50), go.transform.eulerAngles);
        Util.SetRotationY(go, 60);
        Near(new Vector3(30, 60, 50), go.transform.eulerAngles);
    }

    [Fact]
    public void BattleBgTakesBothHalvesThenCallsDoneOnce()
    {
        Resource("Icon/CN/UIEditor/Reef_1.png", "");
        Resource("Icon/CN/UIEditor/Reef_2.png", "");
        var bg = new GameObject("Bg");
        foreach (string half in new[] { "Bg_A", "Bg_B" })
        {
            var renderer = new GameObject(half).AddComponent<MeshRenderer>();
            renderer.material = new Material(Shader.Find("Unlit/Texture"));
            Util.AddChild(bg, renderer.gameObject);
        }
        int done = 0;
        // The counter shows done runs once after both halves get their textures, not once per
        // half.
        Util.SetBattleBg(bg, "Reef.stage01", new ResManager.voidDelegate(() => done++));
        Frames(1);
        Assert.Equal(1, done);
        Assert.Equal("Reef_2", bg.transform.Find("Bg_B").GetComponent<MeshRenderer>().material.mainTexture.name);
    }

    [Fact]
    public void TablesBecomeHashesAndArraysAndWeekdaysCountFromMonday()
    {
        // TableToHash keeps keys with their values; TableToArray drops the keys and keeps the
        // values in table order.
        var hash = Util.TableToHash(Table("x", 1.5f, "time", 2));
        Assert.Equal((1.5f, 2), ((float)hash["x"], (int)hash["time"]));
        Assert.Equal(new object[] { "a", "b" }, Util.TableToArray(Table("k1", "a", "k2", "b")));

        // Turns DayOfWeek, where Sunday is 0, into 1 for Monday through 7 for Sunday: Sunday gives
        // (0+6)%7+1 = 7, Monday (1+6)%7+1 = 1.
        int Monday1(System.DayOfWeek d) => ((int)d + 6) % 7 + 1;
        Assert.Equal(Monday1(System.DateTime.Now.DayOfWeek), Util.CaculateWeekDay());
        // The offset weekday comes from UTC shifted forward four hours, so near midnight it can
        // differ from the local weekday above.
        Assert.Equal(Monday1(System.DateTime.UtcNow.AddHours(4).DayOfWeek), Util.CaculateOffsetWeekDay());
        Assert.Equal("20231115", Util.CaculateOffsetDay(1700000000000));
    }
}
