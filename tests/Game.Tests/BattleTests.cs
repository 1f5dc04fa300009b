/*
 * Builds a small battle world and drives FightManager through whole fights, checking the results
 * through the calls the UI scripts receive. BattleTest fills the data tables from default rows
 * plus per-id overrides, registers unit, effect and UI views, and replaces each UI script with
 * recording C# functions. Its constructor also creates the UI root and the tagged main camera
 * under CameraRig. Tests build fleets with Fleet, start with Start, step frames and read the
 * outcome through Last and FightEnded. BattleTests covers wins, losses, timeouts, deaths,
 * revivals, reserves, endless and staged fights, rage, tutorial steps and passive skills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Scorpio;
using SimpleJson;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle's world for the tests: small tables, unit and UI views, and the UI scripts
/// (HeroLifeUI, BattleUI, DialogueUI, NewUserUI) as tables of C# functions that record their calls.
/// </summary>
public abstract class BattleTest : EngineTest
{
    /// <summary>Every script call, as "Script.Function(arg,arg…)".</summary>
    protected readonly List<string> Calls = new List<string>();
    /// <summary>The arguments of each script call, in order.</summary>
    protected readonly List<(string name, object[] args)> CallArgs = new List<(string, object[])>();

    /// <summary>
    /// This lets JSON be written with single quotes inside C# strings. Every single quote becomes a
    /// double quote, so no text passed through it can contain an apostrophe.
    /// </summary>
    protected static string J(string s) => s.Replace('\'', '"');

    // Ships: 1001 plain, 1002 armoured, 1003 weak and still, 1004 remote, 1005 flying, 1006 healer, 1007 reviver,
    // 1008 fast and precise, 1009 a preview model, 1010 with a passive, 1011 with a passive after a start skill that finds
    // no target.
    // Monsters: 2001 weak, 2002 strong, 2003 still, armoured and harmless, 10007 the tutorial's own.
    // Skills: 1 attack, 2 rage, 3 heal, 4 remote, 5 knock-back with a buff, 6 passive with no target choice, 7 passive power up,
    // 8 mass revive, 9 power up, 10 flying, 11 the longest-range enemy, 12 a buff with no damage type, 13 a dash of the caster
    // at its target.
    // Buff n has effectType n; 20 damage 40 over 4 s, 21 shield 20 ticking 3 x 1 s, 22 damage 10 each second without end.
    const string ShipRow = "'shipLocationType':100,'armor':0,'attack':100,'attackSpeed':0,'crit':0,'precision':0,'dodge':0,"
        + "'range':2,'attackPower':20,'beAttackPower':10,'maxPower':100,'killGainPower':30,'skillsorder':'0','skills':1,'skills1':2,"
        + "'skills2':3,'skills3':9,'skills4':5,'skillEffect':'0$0$0$0$0','speed':10,'animation':'ShipA','sound1':[]";
    /// <summary>
    /// Monster rows use their own field names (_ap, _armor, _attackDistance and others) and give
    /// shipLocationType as a string, unlike ShipRow.
    /// </summary>
    const string MonsterRow = "'shipLocationType':'100','_armor':0,'_ap':50,'_attackSpeed':0,'_attackCrit':0,'_accuracy':0,'_avoid':0,"
        + "'_attackDistance':2,'attackPower':20,'beAttackPower':10,'speed':10,'skillsorder':'0','skills':1,'skills1':2,'skills2':0,"
        + "'skills3':0,'skills4':0,'skillEffect':'0$0$0$0$0','animation':'ShipB','modelScale':1";
    const string SkillRow = "'specialType':0,'type':1,'damageType':2,'damagePercent':10000,'damage':0,'levelUpDamage':0,'skillRange':2,"
        + "'targetType':2,'targetChoose':2,'targetRadius':0,'skillAngle':0,'skillTime':0,'pushTarget':'0','pushDist':'0','pushSpeed':'0',"
        + "'buffId':'0','buffTarget':'0','buffProbability':'0','fireSound':''";
    const string BuffRow = "'valueType':1,'effectRate':0,'effectValue':10,'lifeTime':1000,'interval':0,'buffType':1,"
        + "'effect':'0','intervalEffect':'0','targetRadius':3,'modelsize':2,'model':'ShipB'";

    protected static string Rows(string defaults, params string[] rows)
    {
        // Each row "'id':fields" is split at its first colon into "'id':{defaults,fields}". For
        // example, Rows(ShipRow, "'1003':'attack':10,'speed':0") yields a 1003 entry holding all
        // of ShipRow followed by 'attack':10,'speed':0. An overridden key therefore appears twice,
        // with the row's own value last.
        return J("{" + string.Join(",", rows.Select(r => r.Substring(0, r.IndexOf(':')) + ":{" + defaults + "," + r.Substring(r.IndexOf(':') + 1) + "}")) + "}");
    }

    /// <summary>A unit view: collider, animation driver, Model with its Animation and bind points; optional skill slots.</summary>
    protected static string Unit(string name, string slot0 = null)
    {
        // When slot0 is given, the view gets a Skill child holding slots 0 to 4 plus a Bolt child.
        // Slot 0 takes slot0 as its fields and slots 1 to 4 are left empty. ShipF's flyEffect
        // '@Skill/Bolt' refers to the Bolt child.
        string slots = slot0 == null ? "" : ",{'name':'Skill','children':[{'name':'0','components':[{'type':'SkillInfo','fields':{" + slot0 + "}}]},"
            + string.Join(",", Enumerable.Range(1, 4).Select(i => "{'name':'" + i + "','components':[{'type':'SkillInfo'}]}")) + ",{'name':'Bolt'}]}";
        // EntitySkill is added only together with the slots, because its skillInfos list refers to
        // the Skill/0 to Skill/4 paths.
        string skill = slot0 == null ? "" : ",{'type':'EntitySkill','fields':{'skillInfos':['@Skill/0','@Skill/1','@Skill/2','@Skill/3','@Skill/4']}}";
        // Every view gets Model with an Animation and the HP_Body and HP_Attack children. The
        // collider here is 1 high, against 2 for the preview ship.
        return J("{'name':'" + name + "','components':[{'type':'CapsuleCollider','fields':{'radius':0.4,'height':1}},{'type':'EntityAnimation'}" + skill + "],'children':[{'name':'Model','components':[{'type':'Animation'}],'children':[{'name':'HP_Body'},{'name':'HP_Attack'}]}" + slots + "]}");
    }

    protected BattleTest()
    {
        // A fixed seed makes the random rolls in a fight repeat from run to run, so the expected
        // outcomes and frame counts hold.
        UnityEngine.Random.InitState(11);
        Data("GameParams", J("{'ReducedParams':300,'attackSpeedNum':100,'intervalNum':1,'critNum':100,'precisionNum':100,'dodgeNum':100,"
            + "'Combat_parameters':1,'worldBossMoveTime':5,'animation':'op'}"));
        // Only 1004 (ShipR) and 1005 (ShipF) use the views registered below with a skill slot
        // whose Skill/0 carries fire settings.
        Data("Ship", Rows(ShipRow, "'1001':'attack':100", "'1002':'shipLocationType':150,'armor':100", "'1003':'attack':10,'speed':0",
            "'1004':'skills':4,'animation':'ShipR'", "'1005':'skills':10,'animation':'ShipF','attack':70", "'1006':'skills':3", "'1007':'skills':8",
            "'1008':'attackSpeed':50,'crit':50,'precision':100,'dodge':100", "'1009':'animation':'ShipP'", "'1010':'skills3':7", "'1011':'skills3':7,'skills4':6"));
        // 2003 has _ap 0 and so deals no damage, which the rage test reads as a normal hit of 0.
        Data("Monster", Rows(MonsterRow, "'2001':'_ap':10", "'2002':'_ap':500", "'2003':'_ap':0,'_armor':100,'speed':0", "'10007':'_ap':0,'speed':0"));
        Data("Skill", Rows(SkillRow, "'1':'fireSound':''", "'2':'damagePercent':30000", "'3':'damageType':3,'damagePercent':0,'damage':40,'targetType':1,'targetChoose':5",
            "'4':'skillRange':30", "'5':'pushTarget':'2','pushDist':'5','pushSpeed':'10','buffId':'1','buffTarget':'2','buffProbability':'10000'", "'6':'type':2,'targetChoose':0",
            "'7':'type':2,'damageType':4,'damage':30,'targetType':1,'targetChoose':1", "'8':'specialType':9,'damageType':4,'damage':50,'targetType':1,'targetChoose':1",
            "'9':'damageType':4,'damage':30,'targetType':1,'targetChoose':1", "'10':'skillRange':8", "'11':'targetChoose':8",
            "'12':'damageType':0,'buffId':'1','buffTarget':'2','buffProbability':'10000'", "'13':'pushTarget':'1','pushDist':'5','pushSpeed':'10'"));
        // Buffs 1 to 19 each take their own id as effectType. Buff 10 also shows the Ring effect,
        // and buff 4 has effectRate 10000 with effectValue 0. The three timed buffs 20 to 22 are
        // then appended.
        Data("Buff", Rows(BuffRow, Enumerable.Range(1, 19).Select(i => "'" + i + "':'effectType':" + i + (i == 10 ? ",'effect':'Ring'" : i == 4 ? ",'effectRate':10000,'effectValue':0" : ""))
            .Append("'20':'effectType':9,'effectValue':40,'lifeTime':4000,'interval':1000").Append("'21':'effectType':10,'effectValue':20,'lifeTime':3000,'interval':1000")
            .Append("'22':'effectType':9,'effectValue':10,'lifeTime':0,'interval':1000").ToArray()));
        // Instance 1 has power 1000 with coefficient 1 and instance 2 only power 500, while Start
        // sets the player's power to 1000.
        Data("Instance", J("{'1':{'instancePower':1000,'instancePowerCoefficient':1},'2':{'instancePower':500}}"));
        Data("EndlessTask", J("{'7':{'power':1000,'powerCoefficient':1}}"));
        Data("Text", J("{'10001101':{'text':'miss'},'10001102':{'text':'crit'}}"));

        Resource("Unit/ShipA.prefab", Unit("ShipA"));
        Resource("Unit/ShipB.prefab", Unit("ShipB"));
        Resource("Unit/ShipR.prefab", Unit("ShipR", "'fireDelay':0"));
        Resource("Unit/ShipF.prefab", Unit("ShipF", "'flyEffect':'@Skill/Bolt','flySpeed':10"));
        Shipped("Unit/Shadow.prefab");
        Resource("Unit/Effect/Bolt.prefab", J("{'name':'Bolt','components':[{'type':'EffectInfo','fields':{'sphereColliderRadius':0.5}}]}"));
        Resource("Unit/Effect/Ring.prefab", J("{'name':'Ring','components':[{'type':'EffectInfo'}]}"));
        foreach (string ui in new[] { "HeroLifeUI", "BattleUI", "DialogueUI", "NewUserUI" })
        {
            // Each UI prefab carries a ScriptComponent whose package has the same name, and each
            // package is replaced by a recording table with the same eight functions.
            Resource("UI/" + ui + ".prefab", J("{'name':'" + ui + "','components':[{'type':'ScriptComponent','fields':{'package':'" + ui + "'}}]}"));
            Script(ui, "Init", "UpdateLife", "ShowFlyTextByInfo", "UpdateHeroHP", "UpdateHeroPower", "ShowMsg", "FightEnd", "InitPosition");
        }

        // UI Root is found by this name in BattlePartsTests, where tips and icons are shown under
        // it.
        GameObject root = new GameObject("UI Root");
        root.AddComponent<UIRoot>();
        Singleton<UIManager>.Instance.Init();
        GameObject rig = new GameObject("CameraRig");
        GameObject cam = new GameObject("Main Camera");
        // The MainCamera tag makes Camera.main return this camera, and parenting it under
        // CameraRig lets tests read the rig's position through Rig.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.transform.parent = rig.transform;
    }

    /// <summary>A script global whose functions record their calls.</summary>
    protected void Script(string name, params string[] functions)
    {
        // All functions of one script go into a single ScriptTable, set as the script global of
        // that name.
        var table = new ScriptTable(Launch.Script);
        foreach (string f in functions)
        {
            string key = name + "." + f;
            table.SetValue(f, new ScriptFunction(Launch.Script, args =>
            {
                // Arguments are joined with commas. A JsonArray shows as its count in brackets and
                // a null shows as nothing, so ShowFlyTextByInfo("skill", null, 225, false) is
                // recorded as "HeroLifeUI.ShowFlyTextByInfo(skill,,225,False)".
                Calls.Add(key + "(" + string.Join(",", args.Select(a => a is JsonArray ? "[" + ((JsonArray)a).Count + "]" : a?.ToString())) + ")");
                CallArgs.Add((key, args));
                return null;
            }));
        }
        Launch.Script.SetObject(name, table);
    }

    /// <summary>
    /// Returns the arguments of the latest call with that key. Enumerable.Last throws
    /// InvalidOperationException if there has been no such call.
    /// </summary>
    protected object[] Last(string key) => CallArgs.Last(c => c.name == key).args;

    protected static FightManager Fight => SceneSingleton<FightManager>.Instance;

    /// <summary>Adds clips (name, seconds; 0 makes a looping clip) to a unit view's Model, as its imported model would have.</summary>
    protected static void Clips(string unit, params (string name, float length)[] clips)
    {
        // The clips are added to the loaded prefab's Model. The unit name is its path under Unit/,
        // for example "Hero/Hero_Lich_01".
        Animation anim = Resources.Load<GameObject>("Unit/" + unit).transform.Find("Model").GetComponent<Animation>();
        foreach (var c in clips)
            anim.AddClip(new AnimationClip(c.length, c.name, c.length == 0 ? WrapMode.Loop : WrapMode.Once), c.name);
    }

    /// <summary>A fleet: each item is "shipId" (a hero, Friend) or "m:shipId" (a monster, Enemy); extra JSON after '|'.</summary>
    protected static JsonArray Fleet(params string[] ships)
    {
        // The part after '|' is appended as raw JSON fields. For example, "m:2003|'hp':100000"
        // gives
        // {'entityType':'Monster','shipId':2003,'type':'Enemy','hp':300,'power':0,'hp':100000},
        // where the second hp comes last.
        var items = ships.Select(s =>
        {
            string[] p = s.Split('|');
            bool monster = p[0].StartsWith("m:");
            string id = monster ? p[0].Substring(2) : p[0];
            // Every ship starts with hp 300 and power 0, and heroes also get skillMsg entries for
            // skill ids 1 to 10 at level 1.
            return monster
                ? "{'entityType':'Monster','shipId':" + id + ",'type':'Enemy','hp':300,'power':0" + (p.Length > 1 ? "," + p[1] : "") + "}"
                : "{'entityType':'Hero','shipId':" + id + ",'type':'Friend','hp':300,'power':0,'skillMsg':["
                  + string.Join(",", Enumerable.Range(1, 10).Select(k => "{'skillId':" + k + ",'lv':1}")) + "]" + (p.Length > 1 ? "," + p[1] : "") + "}";
        });
        // The whole list is parsed once, after J, into a JsonArray of JsonObjects.
        return SimpleJson.SimpleJson.DeserializeObject<JsonArray>(J("[" + string.Join(",", items) + "]"));
    }

    /// <summary>Starts a fight as the scripts do (BattleUI open, player power set) and runs frames until it has begun.</summary>
    protected void Start(JsonArray friends, JsonArray enemies, int insId = 1, float timeLimit = 540, int type = 1)
    {
        // BattleUI is pushed and the player's power set to 1000 before StartFight, as the scripts
        // do.
        Singleton<UIManager>.Instance.Push("BattleUI");
        Fight.fightPower = 1000;
        Fight.StartFight(insId, friends, enemies, timeLimit, type);
        // Waits up to 20 frames until every friend and at most five enemies are live and none is
        // still in the "Ready" state. With six enemies the condition therefore counts five, and
        // the sixth is a reserve.
        Assert.True(FramesUntil(() => Fight.liveFriends.Count + Fight.liveEnemies.Count == friends.Count + Math.Min(enemies.Count, 5)
            && Fight.liveFriends.Concat(Fight.liveEnemies).All(e => e.state != "Ready"), 20), "the fight did not begin");
    }

    /// <summary>Puts a buff on dest as a skill of level 1 would.</summary>
    protected static void Buff(int id, Entity dest, Entity src = null)
    {
        // The buff is credited to a skill with id 5 at level 1, and without a src, dest is its own
        // source.
        var skill = new Skill { id = 5 };
        skill.skillData.skillLv = 1;
        SceneSingleton<BuffManager>.Instance.AddBuff(id, src ?? dest, dest, skill);
    }

    /// <summary>
    /// A single hit of 100000 damage, equal to the largest hp any fleet here is given.
    /// </summary>
    protected static void Kill(Entity e) => e.ReduceLife(new Damage { damage = 100000 });

    /// <summary>
    /// The rig is looked up by name on each use; it is the one created in the constructor.
    /// </summary>
    protected static Transform Rig => GameObject.Find("CameraRig").transform;

    /// <summary>
    /// True once any BattleUI.FightEnd call is recorded within limit frames, 3000 by default.
    /// </summary>
    protected bool FightEnded(int limit = 3000) => FramesUntil(() => Calls.Any(c => c.StartsWith("BattleUI.FightEnd")), limit);
}

public class BattleTests : BattleTest
{
    [Fact]
    public void FightRunsToAWinAndALossAndClearsBetween()
    {
        // Heroes 1001 and 1002 face two weak 2001 monsters, and the test expects a win.
        Start(Fleet("1001", "1002"), Fleet("m:2001", "m:2001"));
        Assert.True(FightEnded());
        // The FightEnd arguments are read as the win flag, the result name, the ships as a
        // JsonArray, and a float expected between 1 and 30.
        object[] end = Last("BattleUI.FightEnd");
        Assert.Equal(true, end[0]);
        Assert.Equal("Win", end[1]);
        JsonArray ships = (JsonArray)end[2];
        // The ships array holds one object per hero with its shipId, and each has deadShip 0
        // because no hero died.
        Assert.Equal(new[] { 1001, 1002 }, ships.Cast<JsonObject>().Select(o => Convert.ToInt32(o.TryGet("shipId"))).OrderBy(i => i));
        Assert.All(ships.Cast<JsonObject>(), o => Assert.Equal(0, Convert.ToInt32(o.TryGet("deadShip"))));
        Assert.InRange((float)end[3], 1f, 30f);
        Assert.Equal(2, Fight.GetDeadEnemyCount());
        Assert.True(Rig.position.z > 5, "the camera follows the fleets");

        // After ClearData and two frames no Entity may remain. Calls is emptied so that Last and
        // FightEnded see only the second fight.
        Fight.ClearData();
        Calls.Clear();
        Frames(2);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Entity>());
        // 1003 (attack 10, speed 0) against two 2002 (_ap 500) gives the loss, with deadShip 1 on
        // both ships.
        Start(Fleet("1003", "1003"), Fleet("m:2002", "m:2002"));
        Assert.True(FightEnded());
        end = Last("BattleUI.FightEnd");
        Assert.Equal(false, end[0]);
        Assert.Equal("Lose", end[1]);
        ships = (JsonArray)end[2];
        Assert.Equal(2, ships.Count);
        Assert.All(ships.Cast<JsonObject>(), o => Assert.Equal(1, Convert.ToInt32(o.TryGet("deadShip"))));
    }

    [Fact]
    public void TimeoutEndsAtTheLimitAndTheCameraDeliversTheResultWithoutAnyCast()
    {
        // A one-second limit against monsters that would otherwise be beaten, with 600 frames
        // allowed for the result.
        Start(Fleet("1001", "1002"), Fleet("m:2001", "m:2001"), timeLimit: 1);
        Assert.True(FightEnded(600), "no result");
        object[] end = Last("BattleUI.FightEnd");
        Assert.Equal("Timeout", end[1]);
        Assert.Equal(false, end[0]);
        // The reported float is held between 1 and 1.2 here, close to the one-second limit.
        Assert.InRange((float)end[3], 1f, 1.2f);
        Assert.Equal(-2.5f, Rig.position.y, 1);
        Assert.Contains(Fight.liveFriends, f => f.state == "Win");
        Assert.True(Camera.main.fieldOfView > 60);
    }

    [Fact]
    public void FightEndCountsEachShipOnceAndStaysEnded()
    {
        // Two ships of one id: only the one that dies is marked.
        Start(Fleet("1001", "1001", "1001"), Fleet("m:2003|'hp':100000"), timeLimit: 30);
        // With three ships of one id, deadShip must go only on the killed ship's own fightInfo.
        // The others' fightInfo has no deadShip key at all, so TryGet gives null.
        Entity lost = Fight.liveFriends[0];
        Kill(lost);
        Assert.Equal(1, Convert.ToInt32(lost.fightInfo.TryGet("deadShip")));
        Assert.All(Fight.liveFriends, f => Assert.Null(f.fightInfo.TryGet("deadShip")));
        // A win before the clock runs out is not turned into a timeout when it does.
        Kill(Fight.liveEnemies[0]);
        // After 400 more frames exactly one FightEnd may be recorded, still a Win, listing all
        // three ships including the dead one.
        Frames(400);
        Assert.Single(Calls, c => c.StartsWith("BattleUI.FightEnd"));
        object[] end = Last("BattleUI.FightEnd");
        Assert.Equal("Win", end[1]);
        Assert.Equal(3, ((JsonArray)end[2]).Count);
    }

    [Fact]
    public void RevivedShipStaysInTheFightAndTheEndStillReports()
    {
        // 1007's basic skill is 8, the mass revive. The lone enemy is a still, harmless 2003 with
        // 100000 hp.
        Start(Fleet("1001", "1007"), Fleet("m:2003|'hp':100000"));
        Entity ship = Fight.liveFriends.First(f => f.id == 1001), reviver = Fight.liveFriends.First(f => f.id == 1007);
        Frames(5);
        Kill(ship);
        // The revive may take up to 50 frames, and the ship must still be active 30 frames after
        // it.
        Assert.True(FramesUntil(() => ship.revived && !ship.dead, 50), "not revived");
        Frames(30);
        Assert.True(ship.gameObject.activeSelf, "a revived ship is switched off");
        Kill(reviver);
        Kill(Fight.liveEnemies[0]);
        // With the reviver dead and the enemy killed, the end still arrives and counts both ships.
        Assert.True(FightEnded(300), "no result");
        object[] end = Last("BattleUI.FightEnd");
        Assert.Equal("Win", end[1]);
        Assert.Equal(2, ((JsonArray)end[2]).Count);
    }

    [Fact]
    public void MonstersScaleWithPlayerPowerAndReservesEnterOnePerDeath()
    {
        // Instance 2 with the player's power at 1000 is expected to give a coefficient of 0.75,
        // which scales 2003's armor of 100 to 75. Five of the six monsters are placed, and the
        // sixth, a 2001, waits as a reserve.
        Start(Fleet("1003"), Fleet("m:2003", "m:2003", "m:2003", "m:2003", "m:2003", "m:2001"), insId: 2);
        Assert.Equal(0.75f, Fight.instancePowerCoefficient, 3);
        Assert.Equal(75f, Fight.liveEnemies[0].curAttr.armor, 3);
        Assert.Equal(0, Fight.GetDeadEnemyCount() - 1);
        Kill(Fight.liveEnemies[0]);
        // One death lets the reserve in within ten frames, placed at z 38 and already past the
        // Ready state.
        Assert.True(FramesUntil(() => Fight.liveEnemies.Count == 5, 10));
        Entity reserve = Fight.liveEnemies.Last();
        Assert.Equal(2001, reserve.id);
        Assert.Equal(38f, reserve.transform.position.z, 1);
        Assert.NotEqual("Ready", reserve.state);
        Assert.Equal(1, Fight.GetDeadEnemyCount());
    }

    [Fact]
    public void EndlessWinIsSentAtOnceAndTheFleetSailsOn()
    {
        // Type 4 runs with instance 7, whose power row is in the EndlessTask table.
        Start(Fleet("1001", "1002"), Fleet("m:2001"), insId: 7, type: 4);
        Assert.True(FightEnded());
        // An endless win sets endlessFightOver but not fightOver, and the heroes then keep moving
        // until all of them are past z 39.
        Assert.True(Fight.endlessFightOver);
        Assert.False(Fight.fightOver);
        Assert.Equal(true, Last("BattleUI.FightEnd")[0]);
        Assert.True(FramesUntil(() => Fight.liveFriends.All(f => f.transform.position.z > 39), 200));
    }

    [Fact]
    public void StagedIntroBringsInTheHeldShipsWhenTheLeadEnemyIsHalfDown()
    {
        // InitFakeFight, called before Start, holds a fake 1002 and a 2003 in temp lists until
        // they are brought in.
        Fight.InitFakeFight(Fleet("1002|'isfake':1"), Fleet("m:2003"));
        Start(Fleet("1001"), Fleet("m:2003"));
        Assert.Single(Fight.tempFriendList);
        Assert.Single(Fight.tempEnemyList);
        // After 200 damage against the lead enemy's 300 hp, both held ships are in the fight one
        // frame later.
        Fight.liveEnemies[0].ReduceLife(new Damage { damage = 200 });
        Frames(1);
        Assert.Equal(2, Fight.liveFriends.Count);
        Assert.Equal(2, Fight.liveEnemies.Count);
        Assert.True(Fight.liveFriends[1].isfake);
        // Dialogue 2002 opens and time stops. The second argument is the close callback, and
        // invoking it resumes time.
        Assert.Equal(2002, Convert.ToInt32(Last("DialogueUI.Init")[0]));
        Assert.Equal(0f, Time.timeScale);
        ((ResManager.voidDelegate)Last("DialogueUI.Init")[1])();
        Assert.Equal(1f, Time.timeScale);
        Fight.liveEnemies.ToList().ForEach(Kill);
        Assert.True(FightEnded());
        // Only the real ship is reported at the end, not the fake one.
        Assert.Single((JsonArray)Last("BattleUI.FightEnd")[2]);
    }

    [Fact]
    public void PlayerRageNeedsFullPowerAndMonstersFireTheirsAlone()
    {
        Start(Fleet("1001"), Fleet("m:2003|'hp':5000"));
        Entity ship = Fight.liveFriends[0], monster = Fight.liveEnemies[0];
        // Waits until the ship is attacking with less than 80 power, short of its maximum of 100,
        // so the first UsePowerSkill is refused and shows no message.
        Assert.True(FramesUntil(() => ship.state == "Attack" && ship.power < 80, 200));
        Fight.UsePowerSkill(1001);
        Assert.DoesNotContain(Calls, c => c.StartsWith("BattleUI.ShowMsg"));
        // 100 more power fills it, so the second request is accepted, the power drops to 0 and a
        // skill fly text of 225 follows.
        ship.AddPower(100, GainPowerType.buffAddPower, -1);
        Fight.UsePowerSkill(1001);
        Assert.Contains("BattleUI.ShowMsg(1001", Calls.Last(c => c.StartsWith("BattleUI.ShowMsg")));
        Assert.Equal(0f, ship.power);
        Assert.True(FramesUntil(() => Calls.Contains("HeroLifeUI.ShowFlyTextByInfo(skill,,225,False)"), 10));

        // The monster's own rage goes off on the next frame, not when its attack slot frees up.
        Calls.Clear();
        // 2003 has _ap 0, so its normal hit shows as 0. After it is given full power, one frame is
        // enough for that power to be spent.
        Assert.True(FramesUntil(() => Calls.Contains("HeroLifeUI.ShowFlyTextByInfo(normal,,0,False)"), 50));
        monster.AddPower(100, GainPowerType.buffAddPower, -1);
        Frames(1);
        Assert.Equal(0f, monster.power);
    }

    [Fact]
    public void TutorialStepsRunFromTheFirstDialogueToTheWayHome()
    {
        // ScriptGameInfo is replaced by a table whose GetMainSceneName records its call and
        // returns "Main", and the same table is put into ResManager's static script list.
        Launch.Script.SetObject("ScriptGameInfo", Table("GetMainSceneName", (ScorpioFunction)(a => { Calls.Add("GetMainSceneName"); return "Main"; })));
        Singleton<ResManager>.Instance.staticScriptList["ScriptGameInfo"] = (ScriptTable)Launch.Script.GetValue("ScriptGameInfo");
        // The six enemies include the tutorial monster 10007, and the rest are 2003, each with
        // 9000 hp.
        Start(Fleet("1001", "1002"), Fleet("m:2003|'hp':9000", "m:2003|'hp':9000", "m:2003|'hp':9000", "m:2003|'hp':9000", "m:2003|'hp':9000", "m:10007|'hp':9000"));
        // Step 1 opens dialogue 1001 and stops time. close invokes the callback of the most recent
        // DialogueUI.Init.
        Fight.SetNewUserStep(1, 0);
        Assert.Equal(1001, Convert.ToInt32(Last("DialogueUI.Init")[0]));
        Assert.Equal(0f, Time.timeScale);
        Action close = () => ((ResManager.voidDelegate)Last("DialogueUI.Init")[1])();
        close();
        // Closing it moves to step 4, and within 400 frames the power prompt, dialogue 1002,
        // opens. Closing that resumes time at step 12.
        Assert.Equal(4, Fight.newUserStep);
        Assert.True(FramesUntil(() => Convert.ToInt32(Last("DialogueUI.Init")[0]) == 1002, 400), "no power prompt");
        close();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(12, Fight.newUserStep);
        // Dialogue 1006 then leads to step 20, after which the sixth enemy enters without any
        // death, beyond the usual five.
        Assert.True(FramesUntil(() => Convert.ToInt32(Last("DialogueUI.Init")[0]) == 1006, 40));
        close();
        Assert.True(FramesUntil(() => Fight.newUserStep == 20, 40));
        Assert.True(FramesUntil(() => Fight.liveEnemies.Count == 6, 5), "reserves did not enter");
        // DoNewUserStep at step 20 opens dialogue 1010. Closing it gives step 21, and closing the
        // following dialogue 1011 ends the fight.
        Fight.DoNewUserStep();
        Assert.Equal(1010, Convert.ToInt32(Last("DialogueUI.Init")[0]));
        close();
        Assert.Equal(21, Fight.newUserStep);
        Assert.True(FramesUntil(() => Convert.ToInt32(Last("DialogueUI.Init")[0]) == 1011, 80));
        close();
        Assert.True(Fight.fightOver);
        // The main scene name is asked for within 40 frames and BattleUI is closed. The count
        // taken after 30 more frames must not grow over the next 30, so the switch is not
        // repeated.
        Assert.True(FramesUntil(() => Calls.Contains("GetMainSceneName"), 40));
        Assert.Null(Singleton<UIManager>.Instance.GetUI("BattleUI"));
        Frames(30);
        int switches = Calls.Count(c => c == "GetMainSceneName");
        Frames(30);
        Assert.Equal(switches, Calls.Count(c => c == "GetMainSceneName"));

        // A prompt step: the dialogue closes, the prompt points at the ship, and its tap fires the rage skill.
        Fight.SetNewUserStep(6, 0);
        close();
        // Closing the step 6 dialogue places the prompt at (-135, -510, 0) and keeps time stopped
        // until the rage skill is used, which moves the tutorial to step 8.
        Assert.Equal(new Vector3(-135, -510, 0), (Vector3)Last("NewUserUI.InitPosition")[0]);
        Assert.Equal(0f, Time.timeScale);
        Fight.UsePowerSkill(1001);
        Assert.Equal(8, Fight.newUserStep);
        Assert.Equal(1f, Time.timeScale);

        // PauseDelay(5, 0.5, callback) is expected within ten frames to call back once, stop time
        // and set step 5.
        int paused = 0;
        Time.timeScale = 1;
        Fight.PauseDelay(5, 0.5f, () => paused++);
        Frames(10);
        Assert.Equal(1, paused);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(5, Fight.newUserStep);
    }

    [Fact]
    public void AHerosPassiveSkillIsCastOnce()
    {
        // Ship 1010 has the power-up skill 7 as skills3, adding 30 power, so 30 after four frames
        // means a single cast.
        Start(Fleet("1010"), Fleet("m:2003"));
        Frames(4);
        Assert.Equal(30f, Fight.liveFriends[0].power);
    }

    [Fact]
    public void SkillsThatFindNoTargetArePassedOverAndTheLongestRangeIsChosen()
    {
        // 1011 has 7 as skills3 and 6, a passive with no target choice, as skills4.
        Start(Fleet("1011"), Fleet("m:2003", "m:2003"));
        Entity ship = Fight.liveFriends[0];
        // The start skill with a target is cast once, though the one after it finds none.
        Frames(4);
        Assert.Equal(30f, ship.power);
        // Casting the passive again must pass over 6 and reach 7, taking the power from 30 to 60.
        ship.UsePassiveSkill();
        Assert.True(FramesUntil(() => ship.power == 60, 10), "the passive after the one with no target was not cast");
        // Skill 11 picks the enemy with the longest range, so setting one enemy's range to 5
        // against the other's 3 decides the target.
        Fight.liveEnemies[0].range = 5;
        Fight.liveEnemies[1].range = 3;
        Assert.Same(Fight.liveEnemies[0], ship.GetSkillTarget(11)[0]);
    }

    [Fact]
    public void AFriendIsHealedWithoutTheBattleScreen()
    {
        // Unlike Start, no BattleUI is pushed here.
        Fight.fightPower = 1000;
        Fight.StartFight(1, Fleet("1001"), Fleet("m:2003"), 540, 1);
        Assert.True(FramesUntil(() => Fight.liveFriends.Count == 1, 10));
        Entity ship = Fight.liveFriends[0];
        ship.ReduceLife(new Damage { damage = 50 });
        ship.AddLife(new Damage { damage = 20 });
        // From the fleet's 300 hp, 50 damage and a 20 heal leave 270.
        Assert.Equal(270f, ship.life);
    }
}
