using System.Linq;
using UnityEngine;
using Xunit;

public class BattlePartsTests : BattleTest
{
    static GameObject View(string json) => Object.Instantiate(AssetOf(json));

    static GameObject AssetOf(string json)
    {
        // A GUID in the "N" format is 32 hex digits with no hyphens, so every call gets a new file
        // name and a later Resources.Load cannot return an earlier view's asset.
        string name = "v" + System.Guid.NewGuid().ToString("N");
        // The prefab has to be on disk under the resources folder before Resources.Load runs, and
        // J turns the single quotes into JSON double quotes.
        System.IO.File.WriteAllText(System.IO.Path.Combine(PlayerLoop.ResourcesPath, name + ".prefab"), J(json));
        return Resources.Load<GameObject>(name);
    }

    [Fact]
    public void BattleTextRisesFadesAndGoes()
    {
        // The tests read the text from a child named Label, and the same JSON serves both the
        // damage tip and the heal tip below.
        const string label = "{'name':'Tip','components':[{'type':'BattleLabelUI'},{'type':'UIPanel'}],'children':[{'name':'Label','components':[{'type':'UILabel'}]}]}";
        Transform root = GameObject.Find("UI Root").transform;
        GameObject tip = View(label);
        // This is a tip of kind 1 with the colour "red": the label takes the text and Color.red,
        // and its scale starts at zero so that it can grow in.
        tip.GetComponent<BattleLabelUI>().ShowTips("-120", root, 1, "red");
        UILabel text = tip.transform.Find("Label").GetComponent<UILabel>();
        Assert.Equal("-120", text.text);
        Assert.Equal(Color.red, text.color);
        // Assert.Equal goes through Vector3's IEquatable Equals, which compares the components
        // exactly rather than within the tolerance of ==, so every position checked this way must
        // match exactly.
        Assert.Equal(Vector3.zero, tip.transform.localScale);
        float startY = tip.transform.position.y;
        // Six frames in, the scale has grown to 0.6, checked to two decimals, and six frames later
        // the tip stands 20 units above where it began.
        Frames(6);
        Assert.Equal(0.6f, tip.transform.localScale.x, 2);
        Frames(6);
        Assert.Equal(startY + 20, tip.transform.position.y, 1);
        // The tip must be destroyed within ten more frames, and the lambda detects this because a
        // destroyed object compares equal to null.
        Assert.True(FramesUntil(() => tip == null, 10));

        GameObject heal = View(label);
        // This is kind 3 with an offset of (0, 50, 0) and 0.5 as the last argument: the heal tip
        // is green, its panel depth is 225, and it stays on the given local position instead of
        // drifting.
        heal.GetComponent<BattleLabelUI>().ShowUITip("+40", root, 3, new Vector3(0, 50, 0), 0.5f);
        Assert.Equal(Color.green, heal.transform.Find("Label").GetComponent<UILabel>().color);
        Assert.Equal(225, heal.GetComponent<UIPanel>().depth);
        Frames(7);
        Assert.Equal(new Vector3(0, 50, 0), heal.transform.localPosition);
        // It must be gone within six frames after the seven already run.
        Assert.True(FramesUntil(() => heal == null, 6));

        GameObject icon = View("{'name':'Icon','components':[{'type':'BattleIconUI'}]}");
        // The icon starts at double scale, is 150 units up after ten frames and is destroyed
        // within 45 more.
        icon.GetComponent<BattleIconUI>().ShowIcon("buff", root);
        Assert.Equal(2f, icon.transform.localScale.x);
        Frames(10);
        Assert.Equal(150f, icon.transform.localPosition.y, 1);
        Assert.True(FramesUntil(() => icon == null, 45));
    }

    [Fact]
    public void CameraShakesAndSettlesBack()
    {
        Camera cam = Camera.main;
        // The rest position is away from the origin, so a shake that settled on the origin or on a
        // drifted point would be caught.
        cam.transform.position = new Vector3(1, 2, 3);
        CameraShake shake = cam.gameObject.AddComponent<CameraShake>();
        // One frame lets the added component begin running before the shake is asked for.
        Frames(1);
        shake.ShakeCamera();
        Frames(1);
        // One frame into the shake the camera has moved, but by less than 0.1 units.
        Assert.NotEqual(new Vector3(1, 2, 3), cam.transform.position);
        Assert.True(Vector3.Distance(new Vector3(1, 2, 3), cam.transform.position) < 0.1f);
        Frames(4);
        // Four frames later it must be back on the exact rest position.
        Assert.Equal(new Vector3(1, 2, 3), cam.transform.position);
        // A shake started during another settles back to the same rest.
        shake.ShakeCamera();
        Frames(1);
        shake.ShakeCamera();
        // Five frames after the second call, the camera is expected on (1, 2, 3) again, not on the
        // offset it had when the second shake began.
        Frames(5);
        Assert.Equal(new Vector3(1, 2, 3), cam.transform.position);

        // ShakeUICamera moves this second camera, the one carrying UICamera. It has no MainCamera
        // tag, so Camera.main still returns the camera from the constructor.
        GameObject ui = new GameObject("UICam");
        ui.AddComponent<Camera>();
        ui.AddComponent<UICamera>();
        // With arguments 30 and 4, the UI camera is off its rest of (0, 0, -20) after two frames
        // and back on it four frames later.
        shake.ShakeUICamera(30, 4);
        Frames(2);
        Assert.NotEqual(new Vector3(0, 0, -20), ui.transform.position);
        Frames(4);
        Assert.Equal(new Vector3(0, 0, -20), ui.transform.position);

        // CameraSpring is added to the same camera with a duration of 0.5. Its default shake moves
        // x while y stays at 2, and the camera returns to rest within eight frames.
        CameraSpring spring = cam.gameObject.AddComponent<CameraSpring>();
        spring.duration = 0.5f;
        Frames(1);
        spring.ShakeCamera();
        Frames(2);
        Assert.NotEqual(1f, cam.transform.position.x);
        Assert.Equal(2f, cam.transform.position.y);
        Frames(6);
        Assert.Equal(new Vector3(1, 2, 3), cam.transform.position);
        // A restart in the middle of a spring shake must also end on the original rest.
        spring.ShakeCamera();
        Frames(2);
        spring.ShakeCamera();
        Frames(7);
        Assert.Equal(new Vector3(1, 2, 3), cam.transform.position);
        // The ViewScale type changes the field of view instead of the position, and the starting
        // value must come back exactly.
        spring.shakeType = ShakeType.ViewScale;
        float fov = cam.fieldOfView;
        spring.ShakeCamera();
        Frames(2);
        Assert.NotEqual(fov, cam.fieldOfView);
        Frames(6);
        Assert.Equal(fov, cam.fieldOfView);
    }

    [Fact]
    public void ModelPreviewsRenderToWidgetsAndPlayTheirSkills()
    {
        // Five skill slots, named 0 to 4 and each a SkillInfo with skillId 1, match the five
        // '@Skill/n' references in the EntitySkill below.
        string slots = string.Join(",", Enumerable.Range(0, 5).Select(i => "{'name':'" + i + "','components':[{'type':'SkillInfo','fields':{'skillId':1}}]}"));
        // The preview view is registered as Unit/ShipP, the animation name that ship 1009 has in
        // the Ship table.
        Resource("Unit/ShipP.prefab", J("{'name':'ShipP','components':[{'type':'CapsuleCollider','fields':{'radius':0.4,'height':2}},{'type':'EntityAnimation'},"
            + "{'type':'Hero','fields':{'entityAni':'@','entitySkill':'@'}},{'type':'EntitySkill','fields':{'entity':'@','entityAnimation':'@',"
            + "'skillInfos':['@Skill/0','@Skill/1','@Skill/2','@Skill/3','@Skill/4']}}],'children':[{'name':'Model','components':[{'type':'Animation'}]},"
            + "{'name':'Skill','children':[" + slots + "]}]}"));
        // Stand loops, Attack lasts 0.5 seconds and Win lasts one second.
        Clips("ShipP", ("Stand", 0), ("Attack", 0.5f), ("Win", 1f));
        ModelManager models = SceneSingleton<ModelManager>.Instance;
        UITexture first = new GameObject("first").AddComponent<UITexture>(), second = new GameObject("second").AddComponent<UITexture>();
        int done = 0;
        // The callback counts how often the preview reports ready, and exactly one call is
        // expected by the time the widget shows a RenderTexture.
        models.ModelToUITexture_Simple("1009", "Hero", first, (ResManager.voidDelegate)(() => done++));
        Assert.True(FramesUntil(() => first.mainTexture is RenderTexture, 5), "no preview");
        Assert.Equal(1, done);
        Assert.Equal("Unlit/Transparent Colored ax2", first.shader.name);
        // The model is found by its ship id. With no enemies present its skill 1 finds no target,
        // and its parent holder sits at (0, 1000, 0).
        GameObject hero = models.GetHeroModel("1009");
        Assert.Empty(hero.GetComponent<Entity>().GetSkillTarget(1));
        Assert.Equal(new Vector3(0, 1000, 0), hero.transform.parent.position);
        Assert.True(FramesUntil(() => hero.transform.Find("Model").GetComponent<Animation>().IsPlaying("Stand"), 2));

        // The rotation is given as Euler angles and read back from the model's local angles, to
        // two decimals.
        models.HeroRotate("1009", new Vector3(0, 30, 0));
        Assert.Equal(30f, hero.transform.localEulerAngles.y, 2);
        // Display action "1" plays Attack, and ObjectAnimation reaches the same model by the name
        // "Hero_" plus its id.
        models.HeroDisplayAction("1009", "1");
        Animation anim = hero.transform.Find("Model").GetComponent<Animation>();
        Assert.True(anim.IsPlaying("Attack"));
        models.ObjectAnimation("Hero_1009", "Win");
        Assert.True(anim.IsPlaying("Win"));
        Frames(6);
        // Six frames later, display action "9" starts Attack again.
        models.HeroDisplayAction("1009", "9");
        Assert.True(anim.IsPlaying("Attack"));

        // A second preview goes 30 along; the first is dropped once its widget shows something else.
        models.ModelToUITexture("1001", "Hero", second, new Vector3(10, -5, 0), 2, 0, null);
        Assert.True(FramesUntil(() => second.mainTexture is RenderTexture, 5));
        Assert.NotSame(first.mainTexture, second.mainTexture);
        Assert.Equal(new Vector3(30, 1000, 0), models.GetHeroModel("1001").transform.parent.position);
        // The drop of 1009 is checked only after a further ModelToUITexture call and one frame.
        first.mainTexture = null;
        models.ModelToUITexture("1001", "Hero", second, new Vector3(10, -5, 0), 2, 0, null);
        Frames(1);
        Assert.Null(models.GetHeroModel("1009"));
        Assert.True(hero == null);
        Assert.NotNull(models.GetHeroModel("1001"));
        GameObject removed = models.GetHeroModel("1001");
        Texture texture = second.mainTexture;
        // Removing by the "Hero_" name must destroy both the model and its render texture and
        // leave no camera rendering into a texture.
        models.Remove("Hero_1001");
        Frames(1);
        Assert.Null(models.GetHeroModel("1001"));
        Assert.True(removed == null && texture == null, "the removed preview's model or texture stays");
        Assert.DoesNotContain(Object.FindObjectsOfType<Camera>(), c => c.targetTexture != null);
    }

    /// <summary>
    /// Registers every asset the cutscene loads, then creates the Op object. These are the OpUI
    /// layout with the child paths the tests read (Bg/Label, BgSpriteL/Label, BgSpriteL/Texture,
    /// Skip), an empty CreateRoleUI, four hero portrait images and six unit views.
    /// </summary>
    Op OpScene()
    {
        Resource("UI/OpUI.prefab", J("{'name':'OpUI','components':[{'type':'ScriptComponent'}],'children':[{'name':'BgSpriteL','children':[{'name':'Texture','components':[{'type':'UITexture'}]},"
            + "{'name':'Name','children':[{'name':'Label','components':[{'type':'UILabel'}]}]},{'name':'Label','components':[{'type':'UILabel'}]}]},"
            + "{'name':'Bg','components':[{'type':'UISprite'}],'children':[{'name':'Label','components':[{'type':'UILabel'}]},{'name':'Label1','components':[{'type':'UILabel'}]}]},"
            + "{'name':'UI_Effect_33'},{'name':'Skip','components':[{'type':'UIButton'}]}]}"));
        Resource("UI/CreateRoleUI.prefab", J("{'name':'CreateRoleUI'}"));
        foreach (string hero in new[] { "Zeus", "Balanar", "OmniKnight", "Abaddon" })
            Resource("Icon/Icon_Paint_Hero_" + hero + "_01.png", "png");
        foreach (string unit in new[] { "Hero/Hero_Abaddon_01", "Hero/Hero_Lich_01", "Hero/Hero_Balanar_01", "Hero/Hero_OmniKnight_01", "Monster/Monster_Infantry_01", "Hero/Hero_AnubArak_01" })
        {
            // Each unit view gets a Model child that the EntityAnimation field points at, with
            // looping Idle and Walk clips and a one-second Win.
            Resource("Unit/" + unit + ".prefab", J("{'name':'U','components':[{'type':'EntityAnimation','fields':{'aniCom':'@Model'}}],'children':[{'name':'Model','components':[{'type':'Animation'}]}]}"));
            Clips(unit, ("Idle", 0), ("Walk", 0), ("Win", 1));
        }
        // A disabled SpawnFireBall under exactly this name has to exist before Op is created.
        new GameObject("Effect_Login_New_03").AddComponent<SpawnFireBall>().enabled = false;
        return new GameObject("Op").AddComponent<Op>();
    }

    [Fact]
    public void OpeningCutscenePlaysItsStepsThenOpensRoleCreation()
    {
        Op op = OpScene();
        Frames(2);
        // After two frames, Op is expected to have opened OpUI.
        GameObject ui = Singleton<UIManager>.Instance.GetUI("OpUI");
        UILabel caption = ui.transform.Find("Bg/Label").GetComponent<UILabel>(), line = ui.transform.Find("BgSpriteL/Label").GetComponent<UILabel>();
        UITexture portrait = ui.transform.Find("BgSpriteL/Texture").GetComponent<UITexture>();
        Assert.StartsWith("来自洛丹伦", caption.text);
        // childCount + 1 equal to 66 means Op is expected to hold 65 children.
        Assert.Equal(66, op.transform.childCount + 1);
        Assert.Equal("op", Singleton<MusicManager>.Instance.GetCurMusic());
        var lines = new System.Collections.Generic.List<string>();
        var portraits = new System.Collections.Generic.HashSet<string>();
        Vector3 camera = Camera.main.transform.position;
        Assert.True(FramesUntil(() =>
        {
            // A line is recorded only when it differs from the last one recorded, so a line shown
            // over many frames counts once, while portraits are gathered as a set of texture
            // names.
            if (line.text != null && (lines.Count == 0 || lines[lines.Count - 1] != line.text)) lines.Add(line.text);
            if (portrait.mainTexture != null) portraits.Add(portrait.mainTexture.name);
            return Singleton<UIManager>.Instance.GetUI("CreateRoleUI") != null;
        }, 3000), "no role creation");
        // Empty lines between steps are left out of the count of 11, and the four portraits match
        // the four Icon_Paint_Hero images registered in OpScene.
        Assert.Equal(11, lines.Count(l => l != ""));
        Assert.Equal("我们走，跟随茱莉安娜撤离卡丹纳！", lines.Last());
        Assert.Equal(4, portraits.Count);
        Assert.Equal("卡丹纳 沦陷了...", caption.text);
        Assert.NotEqual(camera, Camera.main.transform.position);
        Assert.Null(Singleton<UIManager>.Instance.GetUI("OpUI"));
    }

    [Fact]
    public void SkippingTheCutsceneGoesStraightToRoleCreation()
    {
        OpScene();
        Frames(2);
        GameObject skip = Singleton<UIManager>.Instance.GetUI("OpUI").transform.Find("Skip").gameObject;
        // The click handler is invoked directly with the button object, not through input.
        UIEventListener.Get(skip).onClick(skip);
        Frames(2);
        GameObject role = Singleton<UIManager>.Instance.GetUI("CreateRoleUI");
        Assert.NotNull(role);
        Assert.Null(Singleton<UIManager>.Instance.GetUI("OpUI"));
        // The opening caption was still fading: its end does not open role creation again.
        Frames(250);
        // role != null fails if the first role screen was destroyed, and the reference comparison
        // fails if a second one replaced it.
        Assert.True(role != null && Singleton<UIManager>.Instance.GetUI("CreateRoleUI") == role, "role creation was opened again");
    }

    [Fact]
    public void SkippingDuringTheFadeOutShowsNoFurtherLine()
    {
        OpScene();
        Frames(2);
        GameObject ui = Singleton<UIManager>.Instance.GetUI("OpUI"), skip = ui.transform.Find("Skip").gameObject;
        UISprite cover = ui.transform.Find("Bg").GetComponent<UISprite>();
        UILabel line = ui.transform.Find("BgSpriteL/Label").GetComponent<UILabel>();
        // Waits until the cover sprite's alpha is strictly between 0 and 1, that is, partway
        // through a fade.
        Assert.True(FramesUntil(() => cover.color.a > 0 && cover.color.a < 1, 3000), "no step 9 fade-out");
        string shown = line.text;
        UIEventListener.Get(skip).onClick(skip);
        Frames(60);
        // Sixty frames after the skip, the line must still hold the text it had at the click.
        Assert.Equal(shown, line.text);
    }
}
