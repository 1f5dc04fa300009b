/*
 * Checks how units animate in battle and how characters are loaded and shared. The first test
 * starts a fight with clip lengths set by Clips, waits frame by frame for each animation in turn
 * from Stand to Win, then compares the rates on each ship's attributes. The second stores
 * templates through Resource, loads characters from them through CharacterManager, plays their
 * actions at 10 fps, and checks that a template stays loaded while any object still uses it.
 */
using System.Linq;
using Engine;
using UnityEngine;
using Xunit;

public class CharacterTests : BattleTest
{
    [Fact]
    public void UnitAnimationFollowsItsStateAndStatsGiveTheirRates()
    {
        // ShipA gets an Attack clip of 0.5 s and ShipB a Dead clip of 1 s; the rest last 0.
        Clips("ShipA", ("Stand", 0), ("Walk", 0), ("Idle", 0), ("Win", 0), ("Attack", 0.5f));
        Clips("ShipB", ("Dead", 1f));
        Singleton<UIManager>.Instance.Push("BattleUI");
        Fight.fightPower = 1000;
        // The first ship carries its own rates, while 1008 is sent with no fields and must get its
        // rates from its stats.
        Fight.StartFight(1, Fleet("1001|'quality':3,'armor':100,'attack':100,'atkSpeed':50,'attackInterval':0.5,'crit':50,'critRate':12,"
            + "'precision':0,'hitRate':7,'dodge':0,'avoidRate':3", "1008"), Fleet("m:2001"), 540, 1);
        Assert.True(FramesUntil(() => Fight.liveFriends.Count == 2 && Fight.liveEnemies.Count == 1, 10));
        Entity sent = Fight.liveFriends.First(e => e.id == 1001), table = Fight.liveFriends.First(e => e.id == 1008), monster = Fight.liveEnemies[0];
        Animation anim = sent.transform.Find("Model").GetComponent<Animation>();
        Assert.True(anim.IsPlaying("Stand"));
        Assert.True(FramesUntil(() => sent.state == "Move" && anim.IsPlaying("Walk"), 20));
        Assert.True(FramesUntil(() => anim.IsPlaying("Attack"), 100));
        // aniTime stays within the 0.5 s Attack clip.
        Assert.InRange(sent.entityAni.aniTime, 0.01f, 0.5f);
        Assert.True(FramesUntil(() => monster.dead, 200));
        Assert.True(monster.transform.Find("Model").GetComponent<Animation>().IsPlaying("Dead"));
        Assert.True(FramesUntil(() => anim.IsPlaying("Win"), 300));
        // The dead monster is hidden within 40 frames of dying.
        Assert.True(FramesUntil(() => !monster.gameObject.activeSelf, 40));

        // Rates sent with the ship are kept; the table's stats are turned into rates by GameParams.
        Assert.Equal(new[] { 0.5f, 12, 7, 3, 0.25f }, new[] { sent.curAttr.atkRate, sent.curAttr.critRate, sent.curAttr.precisionRate,
            sent.curAttr.dodgeRate, sent.curAttr.ignoreDamageRate });
        Assert.Equal(12f, sent.baseAttr.critRate);
        // Values are rounded to three places so repeating thirds compare exactly.
        Assert.Equal(new[] { 0.667f, 33.333f, 50, 50, 0 }, new[] { table.curAttr.atkRate, table.curAttr.critRate, table.curAttr.precisionRate,
            table.curAttr.dodgeRate, table.curAttr.ignoreDamageRate }.Select(v => (float)System.Math.Round(v, 3)));

        // A state with no clip of its own plays Idle; a name with no clip changes nothing.
        sent.entityAni.DoAnimation("Dizzy");
        Assert.True(anim.IsPlaying("Idle"));
        sent.entityAni.DoAnimation("Stun");
        Assert.True(anim.IsPlaying("Idle"));
    }

    const string Template = "{'texture':'tex/hero','actions':[{'name':'Idle','fps':10,'frames':[{'vertices':[0,0,0,1,0,0,0,1,0],'uv':[0,0,1,0,0,1],'triangles':[0,1,2]}]},"
        + "{'name':'Attack','fps':10,'frames':[{'vertices':[0,0,0,2,0,0,0,2,0],'triangles':[0,1,2],'weapons':[{'vertices':[1,1,0,2,1,0,1,2,0],'triangles':[0,1,2]}]},"
        + "{'vertices':[0,0,0,3,0,0,0,3,0],'triangles':[0,1,2]}]}]}";

    [Fact]
    public void PrebakedCharactersLoadPlayAndAreCountedPerObject()
    {
        // Both templates hold an Idle action with one triangle and an Attack action with two
        // frames, the first carrying a weapon triangle.
        Resource("fcb/hero1.txt", J(Template));
        Resource("Hero2.txt", J(Template));
        Resource("tex/hero.png", "png");
        CharacterManager manager = Singleton<CharacterManager>.Instance;
        GameObject a = manager.Load("Hero1"), b = manager.Load("Hero1");
        Character ca = a.GetComponent<Character>(), cb = b.GetComponent<Character>();
        // Loading is spread over frames, so the test waits until the Attack action appears.
        Assert.True(FramesUntil(() => ca.GetContainsAin("Attack"), 20), "the template did not load");
        Frames(1);
        Assert.Equal("hero", a.GetComponent<MeshRenderer>().material.mainTexture.name);

        ca.SetWeapon(0);
        ca.PlayOnce("Attack");
        Frames(1, 0.05f);
        // At 10 fps, 0.05 s is still the first Attack frame: 3 body vertices plus 3 from weapon 0.
        Assert.Equal(6, a.GetComponent<MeshFilter>().mesh.vertices.Length);
        Frames(3);
        // Three more frames pass the 0.2 s the two Attack frames take, so the one-shot play has
        // finished.
        Assert.True(ca.GetFinish());
        ca.tint(2, 0.5f, 0.5f);
        Assert.Equal(new Color(1, 0.5f, 0.5f, 1), a.GetComponent<MeshRenderer>().material.color);

        // A play by name judges the action it is given.
        cb.Play("Idle");
        // Attack lasts 0.2 s, so 0.15 falls short of its end and 0.25 passes it, even right after
        // Idle was played.
        cb.Play("Attack", 0.15f);
        Assert.False(cb.GetFinish());
        cb.Play("Attack", 0.25f);
        Assert.True(cb.GetFinish());

        // Removing one of two objects keeps the template the other one uses.
        manager.RemoveObj(a, true);
        Frames(1);
        // Unity's overloaded equality reports the destroyed object as null.
        Assert.True(a == null);
        Assert.True(cb.GetContainsAin("Idle"));

        // A character made directly is counted, so a Load of the same name shares its template.
        GameObject c = manager.CreateCharacter("Hero2");
        Assert.True(c.GetComponent<Character>().GetContainsAin("Idle"));
        GameObject d = manager.Load("Hero2");
        Assert.True(d.GetComponent<Character>().GetContainsAin("Attack"));
        Object.Destroy(c);
        Frames(1);
        // Destroying the directly made object still leaves d its template.
        Assert.True(d.GetComponent<Character>().GetContainsAin("Attack"));
    }
}
