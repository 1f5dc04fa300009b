/*
 * Runs one cast of a skill against its targets, frame by frame. Init copies the skill info, starts
 * the fire animation and sets the fireTime countdown. It also builds three index-aligned slot
 * lists, destList, beHitList and beHitInfoList, with one slot per target per flight. Each Update
 * counts timers down and drives cast, hit and catch effects. On the frame fireTime crosses zero,
 * Update applies any push on the caster. GetSkillDamage fills damageList in slot order, and
 * HitTarget applies it with buffs and flags slots as hit. HitEffect plays hit effects only for
 * flagged slots.
 */
using System.Collections.Generic;
using UnityEngine;

public class Damage
{
    float damageValue;
    /// <summary>
    /// The setter keeps the raw value in trueDamage and rounds the readable damage up, so 12.3
    /// gives damage 13. A compound update like damage /= 2 then starts from the rounded 13, leaving
    /// damage 7 and trueDamage 6.5.
    /// </summary>
    public float damage { get { return damageValue; } set { trueDamage = value; damageValue = Mathf.CeilToInt(value); } }
    public FlyTextType flyType;
    public float trueDamage = 0;
    public bool crit = false;
    public string text = string.Empty;
}

public class Skill
{
    public int id = 0;
    public Entity src;
    public float fireTime = 0;
    public Entity mainDest;
    public List<Entity> destList = new List<Entity>();
    public List<Damage> damageList = new List<Damage>();
    public SkillData skillData = new SkillData();
    public List<bool> beHitList = new List<bool>();
    public List<SkillData> beHitInfoList = new List<SkillData>();

    /// <summary>
    /// Counted down each Update; Init resets it to 99999.
    /// </summary>
    public float destroyTime = 99999;
    /// <summary>
    /// Passed to PlayEffect for hit effects.
    /// </summary>
    public bool isSelfMarch = true;

    public void Init(SkillInfo info, Entity srcEntity, Entity destEntity, List<Entity> destEntities, bool isShow = true)
    {
        id = info.skillId;
        src = srcEntity;
        isSelfMarch = isShow;
        mainDest = destEntity;
        // id, src and skillData are set before AttackAnimation runs, since it reads all three.
        info.CopyTo(skillData);

        //动画
        AttackAnimation();

        //效果
        fireTime = Mathf.Abs(info.fireDelay);

        // Slot index is flight i * target count + j. Each slot gets its own SkillData copy, so its
        // hit effect delays count down apart from the other slots. fireTime above takes the
        // absolute fire delay, so a negative delay counts as positive.
        for (int i = 0; i < info.flyCount; ++i)
        {
            for (int j = 0; j < destEntities.Count; ++j)
            {
                destList.Add(destEntities[j]);
                beHitList.Add(false);
                SkillData skillData = new SkillData();
                info.CopyTo(skillData);
                beHitInfoList.Add(skillData);
            }
        }
        destroyTime = 99999;
    }

    public void GetSkillDamage()
    {
        int damageType = Singleton<StaticDataManager>.Instance.GetInt("Skill", id, "damageType");
        // damagePercent is stored out of 10000. For example, attack 200, damagePercent 15000,
        // damage 50, skill level 3 and levelUpDamage 10 give 200 * 1.5 + 50 + 2 * 10 = 370.
        float damagePercent = (float)Singleton<StaticDataManager>.Instance.GetInt("Skill", id, "damagePercent") / 10000;
        float fixDamage = Singleton<StaticDataManager>.Instance.GetInt("Skill", id, "damage");
        float levelUpDamage = Singleton<StaticDataManager>.Instance.GetInt("Skill", id, "levelUpDamage");
        float realDamage = src.curAttr.attack * damagePercent + fixDamage + (skillData.skillLv - 1) * levelUpDamage;

        // Rebuilt from scratch, one entry per slot, so index i lines up with destList[i].
        damageList.Clear();
        for (int i = 0; i < destList.Count; ++i)
        {
            Damage damageInfo = new Damage();
            switch (damageType)
            {
                // Heals restore the flat value, split across flights like FixPhysical.
                case (int)DamageType.Heal: // 治疗
                case (int)DamageType.TrueHeal: // 真实治疗
                    damageInfo.damage = realDamage / skillData.flyCount;
                    damageList.Add(damageInfo);
                    break;
                // With flyCount 2, each of a target's two slots gets half the result, so after
                // both flights the target has taken the full amount.
                case (int)DamageType.Physical: // 物理
                    damageInfo = Util.CalculateDamage(realDamage, src.curAttr, destList[i].curAttr);
                    damageInfo.damage /= skillData.flyCount; // 伤害可以多次叠加
                    damageList.Add(damageInfo);
                    break;
                case (int)DamageType.FixPhysical: // 固定物理
                    damageInfo.damage = realDamage / skillData.flyCount; // 伤害可以多次叠加
                    damageList.Add(damageInfo);
                    break;
                // These two types use the table damage alone, without attack or skill level.
                case (int)DamageType.FixSinglaPhysical:  // 单次固定物理
                case (int)DamageType.FixSinglaMagic:  // 单次固定魔法
                    damageInfo.damage = fixDamage / skillData.flyCount; // 伤害可以多次叠加
                    damageList.Add(damageInfo);
                    break;
                // Unknown types add a zero Damage, so those slots are hit for nothing.
                default:
                    damageList.Add(damageInfo);
                    break;
            }
        }
    }

    /// <summary>
    /// Computes one slot on demand. Unlike GetSkillDamage, it leaves out the level bonus, returns
    /// zero damage for heals and runs FixPhysical through CalculateDamage. An index out of range or
    /// a null target gives an empty Damage.
    /// </summary>
    public Damage GetTargetSkillDamage(int index)
    {

        Damage damageInfo = new Damage();
        if (index < 0 || index >= destList.Count)
            return damageInfo;

        if (destList[index] == null)
            return damageInfo;

        int damageType = Singleton<StaticDataManager>.Instance.GetInt("Skill", id, "damageType");
        float damagePercent = (float)Singleton<StaticDataManager>.Instance.GetInt("Skill", id, "damagePercent") / 10000;
        float fixDamage = Singleton<StaticDataManager>.Instance.GetInt("Skill", id, "damage");
        float realDamage = src.curAttr.attack * damagePercent + fixDamage;

        switch (damageType)
        {
            case (int)DamageType.Heal: // 治疗
            case (int)DamageType.TrueHeal: // 真实治疗
                break;
            case (int)DamageType.Physical: // 物理
            case (int)DamageType.FixPhysical: // 固定物理
                damageInfo = Util.CalculateDamage(realDamage, src.curAttr, destList[index].curAttr);
                damageInfo.damage /= skillData.flyCount; // 伤害可以多次叠加
                break;
            case (int)DamageType.FixSinglaPhysical: // 单次固定物理
            case (int)DamageType.FixSinglaMagic:  // 单次固定魔法
                damageInfo.damage = fixDamage / skillData.flyCount; // 伤害可以多次叠加
                break;
            default:
                break;
        }

        return damageInfo;
    }

    public void AttackAnimation()
    {
        int skillType = Singleton<StaticDataManager>.Instance.GetInt("Skill", id, "type");
        if (skillType != 2)
        {
            src.entityAni.DoAnimationOnce(skillData.fireAnim);
        }
    }

    public void AttackEffect()
    {
        // Three effect slots are checked, so fireEffects, firePoints and fireEffectDelay need at
        // least three entries.
        for (int i = 0; i < 3; ++i)
        {
            if (skillData.fireEffects[i] != null && skillData.firePoints[i] != string.Empty)
            {
                float temp = skillData.fireEffectDelay[i];
                skillData.fireEffectDelay[i] -= Time.deltaTime;

                // Each delay fires once, on the frame it crosses from >= 0 to below zero. With
                // 0.05 s left and 0.033 s frames it reads 0.017, then -0.016, and plays on the
                // second frame. A delay that starts negative never plays.
                if (temp >= 0 && skillData.fireEffectDelay[i] < 0)
                {
                    // Dizzy and Transformer suppress cast effects. Silent suppresses them only for
                    // the source's normal skill.
                    if (src.HasSpacialState("Dizzy") || src.HasSpacialState("Transformer"))
                        continue;

                    if (src.HasSpacialState("Silent") && this.src.normalSkill == this.id)
                        continue;

                    string effectName = skillData.fireEffects[i].name;
                    string bindPoint = skillData.firePoints[i];
                    Transform parent = Util.FindChildRecursively(src.transform, bindPoint);

                    // A missing bind point plays nothing here, while hit and catch effects fall
                    // back to HP_Body.
                    if (parent != null)
                    {
                        SceneSingleton<EffectManager>.Instance.PlayEffect(effectName, parent);
                    }
                }
            }
        }
    }

    public void HitEffect()
    {
        for (int i = 0; i < beHitList.Count; ++i)
        {
            // Hit effect delays only count down once a slot is flagged as hit, so they run from
            // the moment of impact rather than from the start of the cast.
            if (!beHitList[i])
                continue;

            for (int j = 0; j < 3; ++j)
            {
                if (beHitInfoList[i].hitEffects[j] != null && beHitInfoList[i].hitPoints[j] != string.Empty)
                {
                    float temp = beHitInfoList[i].hitEffectDelay[j];
                    beHitInfoList[i].hitEffectDelay[j] -= Time.deltaTime;

                    if (temp >= 0 && beHitInfoList[i].hitEffectDelay[j] < 0)
                    {
                        string effectName = beHitInfoList[i].hitEffects[j].name;
                        string bindPoint = beHitInfoList[i].hitPoints[j];
                        Transform parent = Util.FindChildRecursively(destList[i].transform, bindPoint);

                        if (parent == null)
                            parent = Util.FindChildRecursively(destList[i].transform, "HP_Body");

                        // 如果交互技能，需要去技能源头的绑点，同时终点添加Effect的LineRenderer
                        LineRenderer lineRenderer = beHitInfoList[i].hitEffects[j].GetComponentInChildren<LineRenderer>();
                        Effect tmpEffect = SceneSingleton<EffectManager>.Instance.PlayEffect(effectName, parent, isSelfMarch);
                        if (lineRenderer != null)
                        {   //需要处理连接两个目标
                            int specialType = 0;
                            if(this.skillData.skillId != 0){
                                specialType = Singleton<StaticDataManager>.Instance.GetInt ("Skill",this.skillData.skillId, "specialType");
                            }
                            Transform tmpSrc = Util.FindChildRecursively (this.src.transform, "HP_Body");
                            // With specialType 4, each beam after the first starts at the previous
                            // slot's target, chaining caster to A, A to B, then B to C. Other
                            // types draw every beam from the caster's HP_Body.
                            if (specialType == 4)
                            { //当技能建立多条激光是，需要处理（一般为小怪使用，Boss攻击为单目标有其他逻辑）
                                if (i > 0)
                                {
                                    tmpSrc = Util.FindChildRecursively(destList[i - 1].transform, bindPoint);
                                    if (tmpSrc == null)
                                    {
                                        tmpSrc = Util.FindChildRecursively(destList[i - 1].transform, "HP_Body");
                                    }
                                }
                            }
                            tmpEffect.SetLineRendererInfo(tmpSrc, parent);
                        }
                    }
                }
            }
        }
    }

    public void CatchEffect()
    {
        // Unlike hit effects, the catch effect has one timer and plays only on mainDest.
        if (mainDest == null)
            return;

        if (skillData.catchEffect == null || skillData.catchTargets == string.Empty)
            return;

        float temp = skillData.catchEffectDelay;
        skillData.catchEffectDelay -= Time.deltaTime;

        if (temp >= 0 && skillData.catchEffectDelay < 0)
        {
            string effectName = skillData.catchEffect.name;
            string bindPoint = skillData.catchTargets;
            Transform parent = Util.FindChildRecursively(mainDest.transform, bindPoint);

            if (parent == null)
                parent = Util.FindChildRecursively(mainDest.transform, "HP_Body");

            SceneSingleton<EffectManager>.Instance.PlayEffect(effectName, parent);
        }
    }

    // 命中目标，计算伤害，ApplyFlyText
    // 增加额外的状态
    public void HitTarget()
    {
        // damageList must already hold an entry for every slot, so GetSkillDamage has to run
        // first. Null slots get no damage or buff and stay unflagged.
        for (int i = 0; i < destList.Count; ++i)
        {
            if (destList[i] == null)
                continue;

			destList [i].UnderAttack (this.id, damageList [i], src);

            AddBuff(i);

            beHitList[i] = true;
        }
    }

    public void Update()
    {
        // The old value lets the check below find the crossing frame.
        float temp = fireTime;
        fireTime -= Time.deltaTime;
        destroyTime -= Time.deltaTime;
        AttackEffect();
        HitEffect();
        CatchEffect();

        // Runs once, on the frame fireTime crosses from >= 0 to below 0, as the hit does.
        if (temp >= 0 && fireTime < 0)
        {
            if (mainDest != null)
            {
				// 技能产生的推开先存储为centerEntity
				string[] targets = Singleton<StaticDataManager>.Instance 
					.GetString ("Skill", this.skillData.skillId, "pushTarget")
					.Split ('$');

				for (int i = 0; i < targets.Length; ++i) {
					if (targets [i] == "1") {
						string[] dists = Singleton<StaticDataManager>.Instance.
							GetString ("Skill", this.skillData.skillId, "pushDist")
							.Split ('$');
						string[] speeds = Singleton<StaticDataManager>.Instance
							.GetString ("Skill", this.skillData.skillId, "pushSpeed")
							.Split ('$');
						Vector3 toTargetDire = Vector3.Normalize (mainDest.transform.position - src.transform.position);
						src.ShoveAway (toTargetDire, float.Parse (dists [i]), float.Parse (speeds [i]));
						break;
					}
				}
            }
        }
    }

    public void AddBuff(int index)
    {
        // buffId, buffTarget and buffProbability are parallel '$'-separated lists. An empty or 0
        // buffId means the skill adds no buffs.
        string buffs = Singleton<StaticDataManager>.Instance.GetString("Skill", id, "buffId");
        if (buffs == string.Empty || buffs == "0")
            return;

        string buffTargets = Singleton<StaticDataManager>.Instance.GetString("Skill", id, "buffTarget");
        string buffProbabilities = Singleton<StaticDataManager>.Instance.GetString("Skill", id, "buffProbability");
        string[] bufflist = buffs.Split('$');
        string[] bufftargetlist = buffTargets.Split('$');
        string[] buffprobabilitylist = buffProbabilities.Split('$');

        for (int i = 0; i < bufflist.Length; ++i)
        {
            int buffId = System.Convert.ToInt32(bufflist[i]);
            // A 0 id ends the loop, so entries after it are never applied.
            if (buffId == 0)
                return;

            int buffTarget = System.Convert.ToInt32(bufftargetlist[i]);
            int buffProbability = System.Convert.ToInt32(buffprobabilitylist[i]);

            // Other target values add nothing. Random.Range with floats can return 10000, so the
            // roll runs from 0 to 10000 and only a probability of 10000 is certain to pass.
            if (buffTarget == 1 && index == 0)
            {
                // Probability is out of 10000, so 2500 gives about a 25% chance. Target 1 buffs
                // the caster once a cast, on the first slot; target 2 rolls separately for each
                // hit target.
                if (buffProbability >= Mathf.FloorToInt(Random.Range(0f, 10000f))) // 随机做随机数
                    SceneSingleton<BuffManager>.Instance.AddBuff(buffId, src, src, this);
            }
            else if (buffTarget == 2)
            {
                if (buffProbability >= Mathf.FloorToInt(Random.Range(0f, 10000f))) // 随机做随机数目标各自做随机数判定
                    SceneSingleton<BuffManager>.Instance.AddBuff(buffId, src, destList[index], this);
            }
        }
    }
}
