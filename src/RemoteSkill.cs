/*
 * Extends Skill so that hits land after a flight delay for each target instead of at fire time. On
 * the frame the base fireTime drops below zero, Update rebuilds the target slots from src and
 * gives each slot a delay of distance / 10. From then on, UpdateRemote counts those delays down.
 * As each delay crosses zero, it recomputes damageList and hits that one slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class RemoteSkill : Skill
{
    public SkillInfo skillInfo;
    public float maxFireDelay; // 最大延迟时间，超过销毁
    public bool startUpdate;

    public List<float> fireDelays = new List<float>();

    public void InitRemote(SkillInfo info)
    {
        skillInfo = info;
    }

    void GetSkillTargetAndDelay()
    {
        destList.Clear();
        beHitList.Clear();
        beHitInfoList.Clear();
        List<Entity> entities = src.GetSkillTarget(skillInfo.skillId);

        // Slots are laid out flight by flight: with flyCount 2 and targets A, B the lists read A,
        // B, A, B, so each target is hit once per flight.
        for (int i = 0; i < skillInfo.flyCount; ++i)
        {
            for (int j = 0; j < entities.Count; ++j)
            {
                destList.Add(entities[j]);
                beHitList.Add(false);
                SkillData skillData = new SkillData();
                skillInfo.CopyTo(skillData);
                beHitInfoList.Add(skillData);
            }
        }

        for (int k = 0; k < destList.Count; ++k)
        {
            float dist = Vector3.Distance(src.transform.position, destList[k].transform.position);
            // A target 25 units away gets a 2.5 s delay.
            float distDelay = dist / 10.0f; // 先按照距离计算，可以读表

            fireDelays.Add(distDelay);

            if (maxFireDelay < distDelay + fireTime)
                maxFireDelay = distDelay + fireTime; // 目前按照远程技能单发考虑
        }
    }

    public void Update()
    {
        // fireTime is read before base.Update decrements it, so the check below sees the one frame
        // on which it crosses zero.
        float temp = fireTime;
        base.Update();
        if (startUpdate)
            maxFireDelay -= Time.deltaTime;
        if (temp >= 0 && fireTime < 0)
        {
            GetSkillTargetAndDelay();
            startUpdate = true;
        }

        if (startUpdate)
            UpdateRemote();
    }

    // 计算距离时间，命中标记。主表添加触发技能，buff等效果
    void UpdateRemote()
    {
        for (int i = 0; i < fireDelays.Count; ++i)
        {
            float temp = fireDelays[i];
            fireDelays[i] -= Time.deltaTime;
            // 远程武器飞行延迟
            if (temp >= 0 && fireDelays[i] < 0)
            {
                // With neither Dizzy nor Transformer the hit lands. With either of them it still
                // lands, unless the source is also Silent and this is its normal skill.
                if (!src.HasSpacialState("Dizzy") && !src.HasSpacialState("Transformer"))
                {
                    GetSkillDamage();
                    HitTarget(i);
                }
                else
                {
                    if (!src.HasSpacialState("Silent") || src.normalSkill != this.id)
                    {
                        GetSkillDamage();
                        HitTarget(i);
                    }
                }

            }
        }
    }

    // 命中目标，计算伤害，ApplyFlyText
    // 增加额外的状态
    public void HitTarget(int index)
    {
        if (destList[index] != null)
        {
			// 不致命中添加状态
			AddBuff(index);

				// Unlike Skill.HitTarget, the buff roll happens here before UnderAttack. A null
				// slot is still flagged as hit at the end.
				destList[index].UnderAttack(id, damageList[index], src);
        }

        beHitList[index] = true;
    }
}
