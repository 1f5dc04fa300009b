/*
 * Moves projectile effects from a caster to each of its targets and hands collisions on to damage.
 * InitFly must run after the base Init has filled destList, because it sizes the per-target hit
 * counters from that list. Each Update runs the base Skill update first. Once fireTime is no
 * longer positive, it fires the next batch of effects when its interval is due and steers every
 * live effect toward its target. The lists flyEffList, destList, hitCountList, startUpSpeedList
 * and upSpeedList are matched by index, so entry i in each describes the same projectile.
 * HitTarget is driven from collision checks and releases an effect when its target's hit counter
 * runs out.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Scorpio;
using SimpleJson;

public class FlySkill : Skill
{
    public float speed;
    public float flyFireTime;
    public int curBatch;//当前已经发射的批次
    public List<Effect> flyEffList = new List<Effect>();
    public List<int> hitCountList = new List<int>();
    public List<Vector3> dirList = new List<Vector3>();
    public List<float> startUpSpeedList = new List<float>();
    public List<float> upSpeedList = new List<float>();
    public int batch = 1;//抛射次数
    /// <summary>
    /// Each target starts with one pending hit, so the first HitTarget on that index releases its
    /// effect. Setting flyFireTime to the current time makes the first batch due on the first
    /// update that gets past the fireTime check.
    /// </summary>
    public void InitFly()
    {
        speed = skillData.flySpeed;
        for (int i = 0; i < destList.Count; i++)
        {
            hitCountList.Add(1);
            dirList.Add(Vector3.up);
        }
        flyFireTime = Time.realtimeSinceStartup;
        batch = skillData.flyCount;
        curBatch = 0;
    }

    /// <summary>
    /// Spawns one effect per target in a single pass and does nothing once any effects exist. The
    /// spawn point is the caster's flyStartPoint child if it is found, otherwise one unit above the
    /// caster.
    /// </summary>
    private void FlyEffect()
    {
        if (flyEffList.Count > 0)
        {
            return;
        }
        for (int i = 0; i < destList.Count; i++)
        {
            Vector3 pos = src.transform.position + Vector3.up;
            string point = skillData.flyStartPoint;
            if (Util.FindChildRecursively(src.transform, point) != null)
            {
                pos = Util.FindChildRecursively(src.transform, point).position;
            }
            string key = skillData.flyEffect.name;
            Effect eff = SceneSingleton<EffectManager>.Instance.PlayEffect(key, pos);
            flyEffList.Add(eff);
        }
    }

    /// <summary>
    /// Emits at most one batch per call and stops after batch batches. Effects and speed entries
    /// are appended in order, so their indices stay aligned with destList.
    /// </summary>
    private void CreateFlyEffect()
    {
        if (curBatch == batch)
        {
            return;
        }
        if (Time.realtimeSinceStartup >= flyFireTime)
        {
            // Integer division splits the targets evenly across batches. For example, 6 targets
            // over 3 batches gives 2 effects per batch, and 5 targets over 2 batches also gives 2.
            int destCnt = destList.Count / batch;

            for (int i = 0; i < destCnt; i++)
            {
                Effect eff = null;
                Vector3 pos = Vector3.zero;
                // With no caster the effect stays null, but it is still added below so later
                // indices keep lining up with destList.
                if (src != null)
                {
                    pos = src.transform.position + Vector3.up;
                    string point = skillData.flyStartPoint;
                    if (Util.FindChildRecursively(src.transform, point) != null)
                    {
                        pos = Util.FindChildRecursively(src.transform, point).position;
                    }
                    string key = skillData.flyEffect.name;
                    eff = SceneSingleton<EffectManager>.Instance.PlayEffect(key, pos);
                }
                if (skillData.flyType == "Track")
                {
                    startUpSpeedList.Add(0);
                    upSpeedList.Add(0);
                }
                else if (skillData.flyType == "ParabolaTrack")
                {
                    if (destList[i] != null)
                    {
                        Vector3 targetPos = destList[i].transform.position + Vector3.up;
                        string point = skillData.flyEndPoint;
                        Transform endPoint = Util.FindChildRecursively(destList[i].transform, point);
                        if (endPoint != null)
                        {
                            targetPos = endPoint.position;
                        }
                        //忽略y轴距离
                        pos.y = targetPos.y = 0;
                        // The distance here is horizontal only, because both y values were zeroed
                        // above.
                        float dis = Vector3.Distance(pos, targetPos);

                        float time = dis / speed;//求出到达目标点的时间
                        // Half of the flight time times flyAcc makes the vertical speed reach zero
                        // at the horizontal midpoint. For example, dis 10 and speed 5 give time 2,
                        // and flyAcc 4 then gives a start speed of 4, which reaches 0 after 1
                        // second.
                        startUpSpeedList.Add(skillData.flyAcc * time * 0.5f);
                        upSpeedList.Add(skillData.flyAcc * time * 0.5f);
                    }
                    else
                    {
                        startUpSpeedList.Add(0);
                        upSpeedList.Add(0);
                    }
                }
                flyEffList.Add(eff);
            }
            curBatch++;
            // Schedules the next batch flyTimeInterval after this one.
            flyFireTime = Time.realtimeSinceStartup + skillData.flyTimeInterval;
        }
    }
    public void UpdateFlyEffect()
    {
        if (fireTime > 0)
        {
            return;
        }
        CreateFlyEffect();
        for (int i = 0; i < flyEffList.Count; i++)
        {
            if (flyEffList[i] == null || flyEffList[i].effGo == null)
            {
                continue;
            }
            if (src == null)
            {
                continue;
            }
            GameObject effectObj = flyEffList[i].effGo;
            Vector3 nowPos = effectObj.transform.position;//获取当前飞行物的位置
            // With no live target the effect is steered toward src.transform.forward scaled by
            // 1000.
            Vector3 targetPos = src.transform.forward * 1000;
            if (destList[i] != null)
            {
                targetPos = destList[i].transform.position + Vector3.up;
                string point = skillData.flyEndPoint;
                Transform endPoint = Util.FindChildRecursively(destList[i].transform, point);
                if (endPoint != null)
                {
                    targetPos = endPoint.position;
                }
            }
            Vector3 dir = Vector3.Normalize(targetPos - nowPos);
            if (skillData.flyType == "Track")
            {
                effectObj.transform.localPosition += dir * Time.deltaTime * speed;
                effectObj.transform.forward = dir;
            }
            else if (skillData.flyType == "ParabolaTrack")
            {
                upSpeedList[i] -= skillData.flyAcc * Time.deltaTime;
                // The arc gives way to straight homing with MoveTowards once the vertical speed
                // falls below -0.7 times its start value. For example, a start of 4 with flyAcc 4
                // switches after about 1.7 seconds.
                if (upSpeedList[i] < startUpSpeedList[i] * -0.7f)
                {
                    effectObj.transform.localPosition = Vector3.MoveTowards(effectObj.transform.localPosition, targetPos, speed * Time.deltaTime);
                    effectObj.transform.forward = dir;
                }
                else
                {
                    // During the arc, horizontal motion runs at speed along the flattened
                    // direction while the vertical part comes from upSpeedList. The effect faces
                    // along this combined velocity.
                    dir.y = 0;
                    dir = Vector3.Normalize(dir);
                    Vector3 resultDir = dir * speed;
                    resultDir.y = upSpeedList[i];
                    effectObj.transform.localPosition += resultDir * Time.deltaTime;
                    effectObj.transform.forward = Vector3.Normalize(resultDir);
                }
            }
        }
    }
    /// <summary>
    /// index selects the target and its effect together. beHitList is marked even when the target
    /// is already gone. The effect is released but stays in the list, and SkillManager reads the
    /// counters to decide when the skill is finished.
    /// </summary>
    public void HitTarget(int index)
    {
        if (destList[index] != null)
        {
            AddBuff(index);
            destList[index].UnderAttack(id, damageList[index], src);
        }
        beHitList[index] = true;
        hitCountList[index]--;
        if (hitCountList[index] <= 0)
        {
            flyEffList[index].Release();
        }
    }
    /// <summary>
    /// Because this hides Skill.Update rather than overriding it, only calls made through a
    /// FlySkill-typed reference run the projectile logic, as SkillManager does.
    /// </summary>
    new public void Update()
    {
        base.Update();
        UpdateFlyEffect();
    }

    /// <summary>
    /// Each entry is released if non-null, then removed, and i is stepped back, so the loop ends
    /// with flyEffList empty.
    /// </summary>
    public void Release()
    {
        //销毁未击中的弹道特效
        for (int i = 0; i < flyEffList.Count; i++)
        {
            if (flyEffList[i] == null)
            {
                flyEffList.RemoveAt(i);
                i--;
                continue;
            }
            flyEffList[i].Release();
            flyEffList.RemoveAt(i);
            i--;
        }
    }
}
