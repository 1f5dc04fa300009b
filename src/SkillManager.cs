/*
 * Keeps every active skill in the scene and advances it each frame. UseSkill picks a Skill,
 * RemoteSkill or FlySkill from the SkillInfo and stores it in the matching list. Update ticks each
 * list, detects the moment a skill completes, sets destroyTime to 3 at that point, and drops the
 * skill once destroyTime is below zero. OnTriggerEnterCheck connects projectile collisions back to
 * the FlySkill that owns the effect.
 */
using UnityEngine;
using System.Collections.Generic;
using Scorpio;
using SimpleJson;

public class SkillManager : SceneSingleton<SkillManager>
{
    private List<Skill> instantSkills = new List<Skill>();
    private List<RemoteSkill> remoteSkills = new List<RemoteSkill>();
    private List<FlySkill> flySkills = new List<FlySkill>();

    /// <summary>
    /// A flyEffect makes it a FlySkill. Without one, a positive fireDelay gives a plain Skill that
    /// honours isShow, and zero or negative gives a RemoteSkill. RemoteSkill and FlySkill pass true
    /// instead of isShow. The result is true on every path.
    /// </summary>
    public bool UseSkill(SkillInfo info, Entity src, Entity mainDest, List<Entity> destEntities, bool isShow = true)
    {
        if (info.flyEffect == null)
        {
            if (info.fireDelay > 0)
            {
                Skill skill = new Skill();
                skill.Init(info, src, mainDest, destEntities, isShow);
                instantSkills.Add(skill);
            }
            else
            {
                RemoteSkill skill = new RemoteSkill();
                skill.Init(info, src, mainDest, destEntities, true);
                skill.InitRemote(info);
                remoteSkills.Add(skill);
            }
        }
        else
        {
            FlySkill skill = new FlySkill();
            skill.Init(info, src, mainDest, destEntities, true);
            skill.InitFly();
            flySkills.Add(skill);
        }
        return true;
    }

    void Update()
    {
        // i advances only when the skill is kept, because each removal shifts the following skills
        // down into slot i.
        for (int i = 0; i < instantSkills.Count;)
        {
            Skill skill = instantSkills[i];
            if (skill.src == null)
            {
                instantSkills.Remove(skill);
                continue;
            }

            // Firing is detected as fireTime crossing from zero or above to below zero during this
            // update, for example 0.02 to -0.01, so damage is applied on exactly one frame.
            float oFireTime = skill.fireTime;
            skill.Update();
            if (skill.fireTime < 0 && oFireTime >= 0)
            {
                // Damage is skipped only when the caster is Dizzy or Transformer, is also Silent,
                // and this skill is its normalSkill.
                if (!skill.src.HasSpacialState("Dizzy") && !skill.src.HasSpacialState("Transformer"))
                {
                    skill.GetSkillDamage();
                    skill.HitTarget();
                }
                else
                {
                    if(!(skill.src.HasSpacialState("Silent") && skill.src.normalSkill==skill.id))
                    {
                        skill.GetSkillDamage();
                        skill.HitTarget();
                    }
                }
                // The removal countdown starts right after firing.
                skill.destroyTime = 3;
            }

            if (skill.destroyTime < 0)
            {
                instantSkills.RemoveAt(i);
                continue;
            }
            else
            {
                i++;
            }
        }

        for (int i = 0; i < remoteSkills.Count;)
        {
            RemoteSkill skill = remoteSkills[i];
            if (skill.src == null)
            {
                remoteSkills.Remove(skill);
                continue;
            }

            float oMaxFireDelay = skill.maxFireDelay;
            skill.Update();
            // Only the maxFireDelay crossing is watched here, and it just starts the removal
            // countdown.
            if (skill.maxFireDelay < 0 && oMaxFireDelay >= 0)
            {
                skill.destroyTime = 3;
            }

            if (skill.destroyTime < 0)
            {
                remoteSkills.RemoveAt(i);
                continue;
            }
            else
            {
                i++;
            }
        }

        for (int i = 0; i < flySkills.Count;)
        {
            FlySkill skill = flySkills[i];
            // A lost caster or a dead main target releases all remaining effects before the skill
            // is dropped.
            if (skill.src == null)
            {
                skill.Release();
                flySkills.Remove(skill);
                continue;
            }
            if (skill.mainDest.dead)
            {
                skill.Release();
                flySkills.Remove(skill);
                continue;
            }
            skill.Update();
            // The sum of each target's remaining hit counter; zero means every projectile has hit.
            int totalHitCount = 0;
            for (int j = 0; j < skill.hitCountList.Count; j++)
            {
                totalHitCount += skill.hitCountList[j];
            }

            // Zero pending hits across all targets releases the effects and starts the removal
            // countdown, once.
            if (totalHitCount == 0 && skill.destroyTime > 3)
            {
                skill.Release();
                skill.destroyTime = 3;
            }

            if (skill.destroyTime < 0)
            {
                flySkills.Remove(skill);
                continue;
            }
            else
            {
                i++;
            }
        }
    }
    /// <summary>
    /// A hit counts only when the effect's GameObject and the target's GameObject share the same
    /// index k. The break stops after one match per skill, but the remaining skills are still
    /// checked.
    /// </summary>
    public void OnTriggerEnterCheck(GameObject effect, GameObject obj)
    {
        for (int j = 0; j < flySkills.Count; j++)
        {
            FlySkill skill = flySkills[j];
            for (int k = 0; k < skill.flyEffList.Count; k++)
            {
                if (skill.flyEffList[k] != null && skill.flyEffList[k].effGo == effect && skill.destList[k].gameObject == obj)
                {
                    skill.GetSkillDamage();
                    skill.HitTarget(k);
                    break;
                }
            }
        }
    }

    public void OnTriggerExitCheck(GameObject effect, GameObject heroObj)
    {
    }
}
