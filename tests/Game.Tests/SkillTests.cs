/*
 * Drives battles through BattleTest to check skills. It covers remote shots and flying bolts,
 * heals, power gain, knock-back, silence on a stunned caster, effect preloading, the skill editor,
 * and flying skills whose target or caster disappears. Fleets are described as strings. Damage is
 * read from monster life and from the fly-text calls recorded in Calls. Some tests build a
 * SkillInfo slot by hand and call SkillManager directly, and one reads its private flying-skill
 * list by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SkillTests : BattleTest
{
    [Fact]
    public void RemoteAndFlyingSkillsHitTheirTarget()
    {
        // The 'hp' override gives the monster 5000 life so it outlives every hit.
        Start(Fleet("1004", "1005"), Fleet("m:2003|'hp':5000"));
        Entity monster = Fight.liveEnemies[0];
        // 2003 has armor 100 (a quarter off): the remote shot (attack 100) lands 75, the bolt (70) 53.
        Assert.True(FramesUntil(() => Calls.Contains("HeroLifeUI.ShowFlyTextByInfo(normal,,75,False)"), 200), "the remote skill never hit");
        Assert.True(FramesUntil(() => Calls.Contains("HeroLifeUI.ShowFlyTextByInfo(normal,,53,False)"), 200), "the bolt never hit");
        // At least both hits have landed; further hits may have landed too.
        Assert.True(monster.life < 5000 - 75 - 53 + 1);
        // The remote ship stays more than 20 units from its target.
        Assert.True(Vector3.Distance(Fight.liveFriends.First(f => f.id == 1004).transform.position, monster.transform.position) > 20, "the remote ship closed in");
    }

    [Fact]
    public void ARemoteShotThatTakesMoreThanThreeSecondsStillLands()
    {
        // Fired 0.6 s after the cast and flying about 3 s, the shot lands after the skill's first 3 s.
        Resources.Load<GameObject>("Unit/ShipR").transform.Find("Skill/0").GetComponent<SkillInfo>().fireDelay = -0.6f;
        Start(Fleet("1004"), Fleet("m:2003|'hp':5000"));
        Entity ship = Fight.liveFriends[0], monster = Fight.liveEnemies[0];
        Assert.True(FramesUntil(() => ship.state == "Attack", 200), "the ship never attacked");
        // Treats the shot as moving 10 units a second: distance / 10 plus the 0.6 s delay going
        // over 3 means the shot lands after the skill's first 3 s.
        Assert.True(Vector3.Distance(ship.transform.position, monster.transform.position) / 10 + 0.6f > 3, "the shot is not long");
        Assert.True(FramesUntil(() => monster.life < 5000, 45), "the remote shot never landed");
        // Exactly one shot of 75 has landed.
        Assert.Equal(5000f - 75, monster.life);
    }

    [Fact]
    public void HealsPowerAndKnockBackReachTheirTargets()
    {
        Start(Fleet("1001|'life':100", "1001"), Fleet("m:2003|'hp':5000"));
        Entity hurt = Fight.liveFriends[0], caster = Fight.liveFriends[1], monster = Fight.liveEnemies[0];
        // Skill 3 heals 40, so hurt goes from 100 life to 140.
        caster.entitySkill.UseSkill(3, hurt, new List<Entity> { hurt });
        Frames(4);
        Assert.Equal(140f, hurt.life);
        Assert.Contains("HeroLifeUI.ShowFlyTextByInfo(addLife,,40,False)", Calls);

        float power = hurt.power;
        // Skill 9 adds 30 power.
        caster.entitySkill.UseSkill(9, hurt, new List<Entity> { hurt });
        Frames(4);
        Assert.Equal(power + 30, hurt.power);

        Vector3 before = monster.transform.position;
        caster.entitySkill.UseSkill(5, monster, new List<Entity> { monster });
        Frames(4);
        // Skill 5 sets the monster's attack speed to 10 at once. Its knock-back moves the monster
        // to z 35 over the next frames, on top of 75 damage.
        Assert.Equal(10f, monster.curAttr.atkSpeed);
        Frames(6);
        Assert.Equal(35f, monster.transform.position.z, 3);
        Assert.NotEqual(35f, before.z);
        Assert.Equal(5000 - 75f, monster.life);
    }

    [Fact]
    public void SilenceStopsANormalSkillOfAStunnedCaster()
    {
        Start(Fleet("1001", "1004"), Fleet("m:2003|'hp':5000"));
        Entity ship = Fight.liveFriends[0], remote = Fight.liveFriends[1], monster = Fight.liveEnemies[0];
        // Buffs 16 and 17 give both ships the Silent and Dizzy states.
        foreach (Entity e in new[] { ship, remote })
        {
            Buff(16, e);
            Buff(17, e);
            Assert.True(e.HasSpacialState("Silent") && e.HasSpacialState("Dizzy"));
        }
        ship.entitySkill.UseSkill(1, monster, new List<Entity> { monster });
        remote.entitySkill.UseSkill(4, monster, new List<Entity> { monster });
        Frames(8);
        // Neither skill 1 nor skill 4 did any damage.
        Assert.Equal(5000f, monster.life);
        // The rage skill still goes through, as it is not the normal skill.
        ship.entitySkill.UseSkill(2, monster, new List<Entity> { monster });
        Frames(4);
        // Skill 2 lands its 225 despite both states.
        Assert.Equal(5000f - 225, monster.life);
    }

    [Fact]
    public void EffectsPreloadAndTheEditorCastsOnItsTargets()
    {
        Start(Fleet("1001"), Fleet("m:2003|'hp':5000"));
        SkillInfo info = new GameObject("slot").AddComponent<SkillInfo>();
        info.skillId = 6;
        info.fireEffects[0] = Resources.Load<GameObject>("Unit/Effect/Ring");
        info.flyEffect = Resources.Load<GameObject>("Unit/Effect/Bolt");
        int loaded = 0;
        Singleton<ResManager>.Instance.PreLoadUnit("Effect/Ring", () => loaded++);
        info.PreLoadRes();
        Frames(1);
        // Preloaded effects are parked at 9999 on every axis; both the ring and the bolt are there
        // after one frame.
        Assert.Equal(2, Object.FindObjectsOfType<EffectInfo>().Count(e => e.transform.position == Vector3.one * 9999));
        Assert.Equal(1, loaded);  // a skill without buffs still starts the load
        Frames(4);
        // The parked effects are gone a few frames later.
        Assert.Empty(Object.FindObjectsOfType<EffectInfo>());

        Entity ship = Fight.liveFriends[0], monster = Fight.liveEnemies[0];
        // The editor casts on the objects in its dests list, here the monster.
        new GameObject("SkillEditor").AddComponent<RunSkillEditor>().dests.Add(monster.gameObject);
        ship.entitySkill.EditorUseSkill(0, monster.gameObject);
        Frames(4);
        Assert.Equal(5000f - 75, monster.life);
    }

    [Fact]
    public void SkillsWithNoFireDelayOrNoDamageTypeStillLand()
    {
        Start(Fleet("1003"), Fleet("m:2003|'hp':5000"));
        Entity ship = Fight.liveFriends[0], monster = Fight.liveEnemies[0];
        SkillInfo slot = new GameObject("slot").AddComponent<SkillInfo>();
        slot.skillLv = 1;
        slot.fireDelay = 0;
        slot.skillId = 9;     // with no fire delay: a power up on the caster itself (nothing to fly), then a dash
        float power = ship.power;
        // The caster is also the target for the power-up.
        SceneSingleton<SkillManager>.Instance.UseSkill(slot, ship, ship, new List<Entity> { ship });
        Frames(2);
        Assert.Equal(power + 30, ship.power);
        slot.skillId = 13;
        Vector3 before = ship.transform.position;
        SceneSingleton<SkillManager>.Instance.UseSkill(slot, ship, monster, new List<Entity> { monster });
        Frames(6);
        // Skill 13 dashes the caster 5 units.
        Assert.Equal(5f, Vector3.Distance(before, ship.transform.position), 3);

        slot.fireDelay = 0.2f;
        slot.skillId = 12;    // no damage type: the buff still lands
        SceneSingleton<SkillManager>.Instance.UseSkill(slot, ship, monster, new List<Entity> { monster });
        Frames(4);
        // Skill 12's buff sets the monster's attack speed to 10.
        Assert.Equal(10f, monster.curAttr.atkSpeed);
    }

    [Fact]
    public void ABoltFliesOnPastAGoneTargetAndItsSkillEndsAfterItsHit()
    {
        Start(Fleet("1003", "1003"), Fleet("m:2003|'hp':5000", "m:2003"));
        Entity ship = Fight.liveFriends[0], monster = Fight.liveEnemies[0], gone = Fight.liveEnemies[1];
        SkillInfo slot = new GameObject("slot").AddComponent<SkillInfo>();
        slot.skillId = 10;
        slot.flyEffect = Resources.Load<GameObject>("Unit/Effect/Bolt");
        SkillManager skills = SceneSingleton<SkillManager>.Instance;
        // Reads SkillManager's private flySkills list by reflection; the same list object is
        // checked after later frames.
        var flying = (System.Collections.IList)typeof(SkillManager).GetField("flySkills", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(skills);
        skills.UseSkill(slot, ship, monster, new List<Entity> { monster });
        Assert.True(FramesUntil(() => monster.life < 5000, 100), "the bolt never hit");
        Frames(32);
        Assert.Empty(flying);  // dropped 3 s after its hit

        // A bolt whose target is gone flies on.
        skills.UseSkill(slot, ship, monster, new List<Entity> { gone });
        Frames(4);
        // Single fails unless exactly one effect exists, the bolt.
        Transform bolt = Object.FindObjectsOfType<EffectInfo>().Single().transform;
        Object.Destroy(gone.gameObject);
        Frames(1);
        Vector3 at = bolt.position;
        Frames(1);
        // The bolt kept moving after its target was destroyed.
        Assert.NotEqual(at, bolt.position);

        // Run by hand, a bolt whose caster is gone before it is launched is skipped.
        FlySkill fly = new FlySkill();
        slot.fireDelay = 0;
        fly.Init(slot, Fight.liveFriends[1], monster, new List<Entity> { monster });
        fly.InitFly();
        Object.Destroy(Fight.liveFriends[1].gameObject);
        Frames(1);
        // The test passes if Update returns without throwing after the caster has been destroyed.
        fly.Update();
    }
}
