/*
 * Drives battles through BattleTest helpers to check buffs by table id. Each test starts a fleet
 * against a monster, applies buffs with Buff, steps time with Frames and asserts on life, current
 * attributes, special states and the model's transform. The first test applies every kind and then
 * lets frames pass so they wear off; the others check purging, stacked and breaking shields, and
 * damage over time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BuffTests : BattleTest
{
    [Fact]
    public void EachBuffKindTakesHoldAndWearsOff()
    {
        Clips("ShipA", ("Idle", 0), ("Walk", 0));
        Start(Fleet("1002|'life':200", "1001"), Fleet("m:2003|'hp':5000"));
        Entity f = Fight.liveFriends.First(e => e.id == 1002), s = Fight.liveFriends.First(e => e.id == 1001), m = Fight.liveEnemies[0];
        // Waiting for the Attack state puts the battle in play before any buff lands; the
        // monster's life is read right after as the baseline for buff 11.
        Assert.True(FramesUntil(() => f.state == "Attack", 200));
        float monsterLife = m.life;
        Buff(11, f);      // whirlwind hurts enemies around f: 10 less a quarter for f's armor
        Assert.Equal(monsterLife - 8, m.life);

        Buff(4, f, s);    // ignore damage: armor 100 against attack 100 gives half
        Assert.Equal(0.5f, f.curAttr.ignoreDamagePer, 3);
        Buff(1, f);
        Buff(2, f);
        Buff(3, f);
        Buff(5, f);
        Buff(6, f);
        Buff(7, f);
        Buff(8, f);
        // Each of the seven buffs raises one value by 10: atkSpeed, precision, crit and dodge from
        // 0, attack and armor from 100, life from 200.
        Assert.Equal(new[] { 10f, 210, 10, 110, 110, 10, 10 },
            new[] { f.curAttr.atkSpeed, f.life, f.curAttr.precision, f.curAttr.attack, f.curAttr.armor, f.curAttr.crit, f.curAttr.dodge });
        float power = f.power;
        Buff(13, f);
        Assert.Equal(power + 10, f.power);

        Buff(9, s);       // damage 10 on an unarmoured ship
        Assert.Equal(290f, s.life);
        Buff(10, s);      // shield 10 takes the first 10 of a 30 hit
        s.ReduceLife(new Damage { damage = 30 });
        // The shield soaks 10 of the 30, so 290 falls by 20 to 270.
        Assert.Equal(270f, s.life);
        Buff(12, s);      // temporary life
        // Temporary life adds 10 to both maximum and current life: 300 to 310, 270 to 280.
        Assert.Equal(new[] { 310f, 280 }, new[] { s.maxLife, s.life });

        Buff(14, f);      // transformer
        Buff(15, f);      // model scale x2
        Buff(16, f);
        Buff(17, f);
        Buff(18, f);
        Buff(19, f);
        Frames(5);
        // The list follows the order of buffs 11, 14, 16, 17, 18 and 19; the scale buff adds no
        // state.
        Assert.Equal(new[] { "Whirlwind", "Transformer", "Dizzy", "Silent", "StoneGaze", "Invincible" }, f.spacialStateList);
        Assert.False(f.transform.Find("Model").gameObject.activeSelf);
        Assert.True(f.transform.Find("Transformer").gameObject.activeSelf);
        Assert.Equal(2f, f.transform.localScale.x, 2);
        // With these states active, every clip on the model is frozen at speed 0.
        Assert.All(f.transform.Find("Model").GetComponent<Animation>().Cast<AnimationState>(), a => Assert.Equal(0f, a.speed));
        float life = f.life;
        f.ReduceLife(new Damage { damage = 50 });
        // Invincible drops all 50 damage and only shows fly text, recorded last in Calls.
        Assert.Equal(life, f.life);
        Assert.StartsWith("HeroLifeUI.ShowFlyTextByInfo(invincible", Calls.Last());

        Frames(12);
        // Twelve more frames outlast every buff here, so states, bonuses, ignoreDamagePer, model
        // and scale all return to base.
        Assert.Empty(f.spacialStateList);
        Assert.Equal(new[] { 0f, 0, 100, 100, 0, 0, 0 },
            new[] { f.curAttr.atkSpeed, f.curAttr.precision, f.curAttr.attack, f.curAttr.armor, f.curAttr.crit, f.curAttr.dodge, f.curAttr.ignoreDamagePer });
        // Losing temporary life lowers only the maximum; 280 still fits under 300 and stays.
        Assert.Equal(new[] { 300f, 280 }, new[] { s.maxLife, s.life });
        Assert.True(f.transform.Find("Model").gameObject.activeSelf);
        Assert.False(f.transform.Find("Transformer").gameObject.activeSelf);
        Assert.Equal(1f, f.transform.localScale.x, 2);
    }

    [Fact]
    public void PurgeAndShieldBreakReachEveryBuff()
    {
        Start(Fleet("1001", "1001"), Fleet("m:2003"));
        Entity f = Fight.liveFriends[0], s = Fight.liveFriends[1];
        Buff(16, f);
        Buff(17, f);
        // A purge with argument 1 clears both states at once.
        f.RemoveBuff(new List<Entity> { f }, 1);
        Assert.Empty(f.spacialStateList);

        Buff(10, s);
        Buff(10, s);
        s.ReduceLife(new Damage { damage = 15 });
        // A second shield of 10 does not stack: one shield takes 10 of the 15 hit and 5 reaches
        // life, 300 to 295.
        Assert.Equal(295f, s.life);
        Frames(1);
        // One frame later the broken shield leaves no effect object behind.
        Assert.Empty(Object.FindObjectsOfType<EffectInfo>());
    }

    [Fact]
    public void APurgedBuffStopsWorking()
    {
        Start(Fleet("1003"), Fleet("m:2003"));
        Entity f = Fight.liveFriends[0];
        Buff(20, f);
        Frames(12);
        f.RemoveBuff(new List<Entity> { f }, 1);
        Frames(40);
        // The buff takes 20 in the first 12 frames; after the purge, 40 more frames take nothing.
        Assert.Equal(280f, f.life);
    }

    [Fact]
    public void DamageOverTimeDealsItsTableValue()
    {
        Start(Fleet("1003"), Fleet("m:2003"));
        Entity f = Fight.liveFriends[0];
        Buff(20, f);
        Frames(50);
        // A full run deals 40, 300 to 260.
        Assert.Equal(260f, f.life);
        Buff(20, f);      // a frame time that lands exactly on each tick
        Frames(20, 0.25f);
        // With ticks landing on frame boundaries the same buff still deals exactly 40, with no
        // extra tick.
        Assert.Equal(220f, f.life);
        Buff(22, f);      // without end: 10 each second, never a division by no ticks
        Assert.Equal(210f, f.life);
        Frames(25);
        // Twenty-five more frames add two ticks of 10.
        Assert.Equal(190f, f.life);
    }

    [Fact]
    public void ShieldsEndWhenTheyExpireOrBreak()
    {
        Start(Fleet("1003"), Fleet("m:2003"));
        Entity s = Fight.liveFriends[0];
        Buff(10, s);      // 10 for 1 s, 5 left when it runs out
        s.ReduceLife(new Damage { damage = 5 });
        // Twelve frames outlast the 1 s shield, so the 30 hit lands in full: 300 to 270.
        Frames(12);
        s.ReduceLife(new Damage { damage = 30 });
        Assert.Equal(270f, s.life);
        Buff(21, s);      // 20 ticking 3 x 1 s: a 50 hit breaks it for good
        s.ReduceLife(new Damage { damage = 50 });
        // The 20 shield soaks 20 of the 50, so 30 reaches life.
        Assert.Equal(240f, s.life);
        Frames(15);
        s.ReduceLife(new Damage { damage = 10 });
        // A broken shield does not tick back: after 15 frames the 10 hit lands in full.
        Assert.Equal(230f, s.life);
    }
}
