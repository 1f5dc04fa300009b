using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SkillTests : BattleTest
{
    [Fact]
    public void RemoteAndFlyingSkillsHitTheirTarget()
    {
        Start(Fleet("1004", "1005"), Fleet("m:2003|'hp':5000"));
        Entity monster = Fight.liveEnemies[0];
        // 2003 has armor 100 (a quarter off): the remote shot (attack 100) lands 75, the bolt (70) 53.
        Assert.True(FramesUntil(() => Calls.Contains("HeroLifeUI.ShowFlyTextByInfo(normal,,75,False)"), 200), "the remote skill never hit");
        Assert.True(FramesUntil(() => Calls.Contains("HeroLifeUI.ShowFlyTextByInfo(normal,,53,False)"), 200), "the bolt never hit");
        Assert.True(monster.life < 5000 - 75 - 53 + 1);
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
        Assert.True(Vector3.Distance(ship.transform.position, monster.transform.position) / 10 + 0.6f > 3, "the shot is not long");
        Assert.True(FramesUntil(() => monster.life < 5000, 45), "the remote shot never landed");
        Assert.Equal(5000f - 75, monster.life);
    }

    [Fact]
    public void HealsPowerAndKnockBackReachTheirTargets()
    {
        Start(Fleet("1001|'life':100", "1001"), Fleet("m:2003|'hp':5000"));
        Entity hurt = Fight.liveFriends[0], caster = Fight.liveFriends[1], monster = Fight.liveEnemies[0];
        caster.entitySkill.UseSkill(3, hurt, new List<Entity> { hurt });
        Frames(4);
        Assert.Equal(140f, hurt.life);
        Assert.Contains("HeroLifeUI.ShowFlyTextByInfo(addLife,,40,False)", Calls);

        float power = hurt.power;
        caster.entitySkill.UseSkill(9, hurt, new List<Entity> { hurt });
        Frames(4);
        Assert.Equal(power + 30, hurt.power);

        Vector3 before = monster.transform.position;
        caster.entitySkill.UseSkill(5, monster, new List<Entity> { monster });
        Frames(4);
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
        foreach (Entity e in new[] { ship, remote })
        {
            Buff(16, e);
            Buff(17, e);
            Assert.True(e.HasSpacialState("Silent") && e.HasSpacialState("Dizzy"));
        }
        ship.entitySkill.UseSkill(1, monster, new List<Entity> { monster });
        remote.entitySkill.UseSkill(4, monster, new List<Entity> { monster });
        Frames(8);
        Assert.Equal(5000f, monster.life);
        // The rage skill still goes through, as it is not the normal skill.
        ship.entitySkill.UseSkill(2, monster, new List<Entity> { monster });
        Frames(4);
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
        info.PreLoadRes();
        Frames(1);
        Assert.Equal(2, Object.FindObjectsOfType<EffectInfo>().Count(e => e.transform.position == Vector3.one * 9999));
        Frames(4);
        Assert.Empty(Object.FindObjectsOfType<EffectInfo>());

        Entity ship = Fight.liveFriends[0], monster = Fight.liveEnemies[0];
        new GameObject("SkillEditor").AddComponent<RunSkillEditor>().dests.Add(monster.gameObject);
        ship.entitySkill.EditorUseSkill(0, monster.gameObject);
        Frames(4);
        Assert.Equal(5000f - 75, monster.life);
    }
}
