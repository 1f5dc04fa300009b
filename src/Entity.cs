/*
 * Drives one battle unit: its life, shield, power, skills, buffs, movement and choice of targets.
 * Skill, buff and ship data come from StaticDataManager tables, and the side lists are taken from
 * FightManager. Init reads a fight-info JsonObject, sets life, power and ground position, and
 * creates the head life bar. Each frame Update selects a skill, finds targets with GetSkillTarget,
 * walks to a point in range and hands the cast to EntitySkill through ProcessSkill; it skips all
 * of this when the fight is over or the unit is Ready, marching or being shoved. Hits, heals and
 * buffs arrive through UnderAttack, AddBuff and RemoveBuff, which change curAttr, life and power
 * and rebuild the special-state list that blocks moving and casting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Scorpio;
using SimpleJson;

public class Entity : MonoBehaviour
{
    /// <summary>
    /// Buffs add to and subtract from curAttr, and ProcessSkill reads atkRate from it. When an
    /// attribute buff ends, BuffOver resets the matching curAttr field to its baseAttr value.
    /// </summary>
    public EntityAttribute baseAttr = new EntityAttribute();
    public EntityAttribute curAttr = new EntityAttribute();

    /// <summary>
    /// While above 0, it absorbs damage before life in ReduceLife. A Shield buff sets it outright
    /// rather than adding to it, and after a hit breaks it the value can be negative.
    /// </summary>
    public float shield = 0.0f;
    /// <summary>
    /// The maxLife read from "hp" in Init. A TempLife buff raises maxLife, and BuffOver restores it
    /// from here.
    /// </summary>
    public float oldMaxLife = 0.0f;

    public int quality = 5;
    /// <summary>
    /// Init sets both from "hp", then may lower life from an optional "life" entry.
    /// </summary>
    public float life = 1.0f;
    public float maxLife = 1.0f;
    /// <summary>
    /// AddPower and ReducePower clamp it to 0..maxPower, while the power-skill checks compare it
    /// with a fixed 100.
    /// </summary>
    public float power = 0;
    public float maxPower;
    /// <summary>
    /// Power gained per cast (ProcessSkill), per hit taken (ReduceLife) and per kill (KillAnEnemy).
    /// </summary>
    public float attackPower;
    public float beAttackPower;
    public float killGainPower;

    /// <summary>
    /// Only GetSkillTarget's longest-range choice reads range. curRange is the current skill's
    /// "skillRange", set in SelectSkill and UsePowerSkill, and movement uses it to stop short of
    /// the target.
    /// </summary>
    public float range;
    public float curRange = 0.0f;
    /// <summary>
    /// Units per second, halved while the "Slow" special state is present.
    /// </summary>
    public float speed;

    /// <summary>
    /// Seconds taken from the skill's "skillTime", which is given in milliseconds. While this is
    /// positive, UsePowerSkill refuses to fire.
    /// </summary>
    protected float skillStiffTime = 0.0f;
    /// <summary>
    /// ProcessSkill casts only when this is 0 or less, and starting far below 0 lets the first
    /// selected skill fire at once. When it runs out, UpdateSkillCoolDown clears curSkillId.
    /// </summary>
    protected float skillCoolDown = -9999;
    /// <summary>
    /// A curSkillId of 0 means no skill is selected. curSkillIndex walks skillQueue round-robin.
    /// </summary>
    protected int curSkillId = 0;
    protected int curSkillIndex = 0;
    public Entity mainTarget = null;
    public List<EntitySkillInfo> skillList = new List<EntitySkillInfo>();
    /// <summary>
    /// Skill ids for the power skill and the basic attack. A powerSkill of 0 means the unit has
    /// none.
    /// </summary>
    protected int powerSkill = 0;
    public int normalSkill = 0;
    public List<int> skillEffectIndexList = new List<int>();
    /// <summary>
    /// Only one buff effect is shown at a time. buffId is the buff whose effect AddBuff last
    /// started.
    /// </summary>
    protected Effect buffEffect = null;
    protected int buffId = 0;

    public int entityId;
    public int id = 0;
    public bool dead = false;
    
    public string entityType = "Entity";
    /// <summary>
    /// Side tag: "Friend", "Enemy", or the summoned "FriendChild" or "EnemyChild". Every side test
    /// in this class compares these strings.
    /// </summary>
    public string type = String.Empty;
    /// <summary>
    /// Set here to "Ready", "March", "Move", "Attack", "Normal", "Dead" or "Win". Change it only
    /// through SetState so the animation stays in step.
    /// </summary>
    public string state = string.Empty;
    /// <summary>
    /// BuffState rebuilds this from the buff list. It holds names such as "Dizzy" and "Silent" that
    /// movement and casting check.
    /// </summary>
    public List<string> spacialStateList = new List<string>();

    /// <summary>
    /// Skill ids that SelectSkill cycles through.
    /// </summary>
    protected List<int> skillQueue = new List<int>();
    public List<Entity> curTargetList = new List<Entity>();
    /// <summary>
    /// Skills that UseStartSkill casts once each, as soon as they find a target.
    /// </summary>
    protected List<int> startSkills = new List<int>();

    /// <summary>
    /// Shove destination in world space, or Vector3.zero for no shove. UpdateShove moves toward it
    /// at shoveSpeed.
    /// </summary>
    public float shoveSpeed;
    public Vector3 shovePosition = Vector3.zero;
    /// <summary>
    /// Destination for MoveToTargetPos after the fight ends, with Vector3.zero meaning none.
    /// arriveCallback runs once on arrival.
    /// </summary>
    private Vector3 targetPosition = Vector3.zero;
    private ResManager.voidDelegate arriveCallback = null;
    public JsonObject marchInfo = null;

    /// <summary>
    /// Defaults used until Init reads the capsule collider. Other units use modelSize as this
    /// unit's radius when they measure attack range.
    /// </summary>
    public float modelSize = 0.4f;
    public float modelHeight = 0.4f;

    protected List<Buff> buffList = new List<Buff>();

    /// <summary>
    /// Taken from FightManager's liveFriends and liveEnemies as seen from this unit's side, so for
    /// enemy-side units the two are swapped. Dead removes this unit from liveFriends.
    /// </summary>
    public List<Entity> liveFriends;
    public List<Entity> liveEnemies;

    public EntityAnimation entityAni = null;
    public EntitySkill entitySkill = null;

    public JsonObject fightInfo = new JsonObject();

    protected ScriptComponent heroLifeCom = null;

    /// <summary>
    /// Units registered through AddTail. NearestAvailableEnemy skips an enemy whose tail count
    /// exceeds FightManager.maxTargetCount.
    /// </summary>
    protected List<Entity> tailList = new List<Entity>();
    /// <summary>
    /// childEntity is the unit this one summoned, and parentEntity is its summoner. childExistTime
    /// is a lifetime in seconds, counted down only while above 0; -1 means no limit.
    /// </summary>
    protected Entity childEntity = null;
    protected Entity parentEntity = null;
    protected float childExistTime = -1.0f;

    /// <summary>
    /// beScaled stops a second ModelScale buff from rescaling the model. localScale keeps the scale
    /// to restore.
    /// </summary>
    protected bool beScaled = false;

    /// <summary>
    /// Set by Revive. A positive reviveTime is counted down in UpdateChildEntity, and the unit dies
    /// again when it reaches zero.
    /// </summary>
    public bool revived;
    public float reviveTime;
    public bool isfake;
    protected float deltaTime;
    private ScriptComponent battleUI;

    protected Vector3 localScale = Vector3.zero;

    private void Start()
    {
        // A trigger collider keeps physics from pushing units apart. Spacing is done in code by
        // FindVacantPos instead.
        GetComponent<CapsuleCollider>().isTrigger = true;
    }

    /// <summary>
    /// Reuses EntityAnimation and EntitySkill if they are already attached, or adds them. It then
    /// binds the skill component to this unit and its animation.
    /// </summary>
    public void InitComponent()
    {
        entityAni = GetComponent<EntityAnimation>();
        if (entityAni == null)
        {
            entityAni = gameObject.AddComponent<EntityAnimation>();
        }

        entitySkill = gameObject.GetComponent<EntitySkill>();
        if (entitySkill == null)
        {
            entitySkill = gameObject.AddComponent<EntitySkill>();
        }
        entitySkill.Init(this, entityAni);
    }

    public virtual void Init(JsonObject info)
    {
        fightInfo = info;
        entityId = Convert.ToInt32(fightInfo.TryGet("entityId"));

        // Must come before SetTransformDir and SetState below, because both read entityAni.
        InitComponent();
        
        // hp fills life, maxLife and oldMaxLife, so a TempLife buff later has a value to fall back
        // to.
        life = Convert.ToInt32(fightInfo.TryGet("hp"));
        maxLife = life;
        oldMaxLife = maxLife;

        // An optional "life" lets a unit start hurt, while maxLife stays at hp.
        if (fightInfo.ContainsKey("life"))
        {
            life = Convert.ToInt32(fightInfo.TryGet("life"));
        }

        power = Convert.ToInt32(fightInfo.TryGet("power"));

        // 位置
        Vector3 v = Vector3.zero;
        // Only x and z come from the data; the height comes from Util.GetGroundPos.
        v.x = float.Parse(info.TryGet("x").ToString());
        v.z = float.Parse(info.TryGet("z").ToString());

        transform.localPosition = Util.GetGroundPos(v);

        // HP UI
        CapsuleCollider col = transform.GetComponent<CapsuleCollider>();
        if (col != null)
        {
            modelSize = col.radius;
            // The capsule's full height: radius 0.3 and height 1.0 give 0.3*2 + 1.0 = 1.6.
            modelHeight = col.radius*2 + col.height;
        }
        

        // SetTransformDir flips x and z, so friends end up with transform.forward along -z and
        // other units along +z. GetTransformDir reports the unflipped direction back.
        if (type == "Friend" || type == "FriendChild")
        {
            SetTransformDir(Vector3.forward, false);
        }
        else
        {
            SetTransformDir(Vector3.back, false);
        }

        // 创建头顶UI
        GameObject go = Singleton<UIManager>.Instance.CreateUI("HeroLifeUI");
        // The bar is created through UIManager and shrunk to 0.6. UpdateHeadUIPos positions it
        // each frame.
        go.transform.localScale = Vector3.one * 0.6f;
        heroLifeCom = go.GetComponent<ScriptComponent>();

        heroLifeCom.CallScorpioScriptFunction("Init", type);
        heroLifeCom.CallScorpioScriptFunction("UpdateLife", life, maxLife);

        // Update does nothing for a Ready unit, so the state has to be changed from outside before
        // the unit fights.
        SetState("Ready");
        // Only "Friend" units report to BattleUI. The component found here is kept for
        // ProcessSkill's power-skill message.
        if (type == "Friend")
        {
            GameObject battleUIGO = Singleton<UIManager>.Instance.GetUI("BattleUI");
            if (battleUIGO != null)
            {
                battleUI = battleUIGO.GetComponent<ScriptComponent>();
                if (battleUI != null)
                {
                    battleUI.CallScorpioScriptFunction("UpdateHeroHP", id, life, maxLife);
                    battleUI.CallScorpioScriptFunction("UpdateHeroPower", id, power, maxPower);
                }
            }
        }
    }

    /// <summary>
    /// 忽略全局timeScale,用于新手引导
    /// </summary>
    public void IgnoreTimeScale(bool b)
    {
        // Samples one frame's delta, unscaled when b is true.
        deltaTime = b ? RealTime.deltaTime : Time.deltaTime;
    }

    protected virtual void InitAttribute()
    {
        curAttr.CopyTo(baseAttr);
    }

    public virtual void ChooseFriendsAndEnemies()
    {
        // Friend and FriendChild units take FightManager.liveEnemies as enemies and liveFriends as
        // friends. Every other type gets them the other way round, so each unit sees the opposite
        // side as its enemies.
        liveEnemies = (type == "Friend" || type == "FriendChild") ? SceneSingleton<FightManager>.Instance.liveEnemies : SceneSingleton<FightManager>.Instance.liveFriends;
        liveFriends = (type == "Friend" || type == "FriendChild") ? SceneSingleton<FightManager>.Instance.liveFriends : SceneSingleton<FightManager>.Instance.liveEnemies;
    }

    /// <summary>
    /// The order matters. SelectSkill sets curRange before SwitchTarget picks a target, Move sets
    /// the Attack state in the same frame that ProcessSkill checks it, and the power skill is tried
    /// last.
    /// </summary>
    private void Update()
    {
        // After the fight ends, only the walk set up by Flee or SetEndMusterPos runs.
        if (SceneSingleton<FightManager>.Instance.fightOver || SceneSingleton<FightManager>.Instance.endlessFightOver)
        {
            MoveToTargetPos();
            return;
        }
        

        if (state == "Ready")
        {
            return;
        }

        if (state == "March")
        {
            return;
        }

        // While a shove is in progress nothing else runs. On the frame the shove lands, the rest
        // of Update continues.
        if (UpdateShove())
        {
            return;
        }

        ChooseFriendsAndEnemies();


        UpdateHeadUIPos();

        UpdateSkillCoolDown();

        UseStartSkill();

        Check();
        Move();
        Attack();

        UpdateChildEntity();

        UpdateUsePowerSkill();
    }

    /// <summary>
    /// The head life bar is a separate object made by UIManager, so it is destroyed together with
    /// the unit.
    /// </summary>
    private void OnDestroy()
    {
        if (heroLifeCom != null)
        {
            Destroy(heroLifeCom.gameObject);
            heroLifeCom = null;
        }
    }

    /// <summary>
    /// Only entityType "Monster" casts its power skill by itself. UsePowerSkill still applies the
    /// state and stiff-time checks, but skips the maxPower check for monsters.
    /// </summary>
    void UpdateUsePowerSkill()
    {
        if (entityType != "Monster")
            return;

        if (power >= 100)
            UsePowerSkill();
    }

    private void UpdateHeadUIPos()
    {
        if (heroLifeCom != null)
        {
            // Projects the unit's position into UI space and lifts the bar 100 UI units above it.
            heroLifeCom.transform.localPosition = Util.WorldToUIPosition(transform.position) + Vector3.up*100;
        }
    }

    /// <summary>
    /// With no skill selected, both timers run. A specialType 2 skill, which is cast on the move,
    /// counts down in any state; other skills count down only in Attack, so leaving Attack pauses
    /// the cooldown. Example: atkRate 1 and skillTime 500 give a cooldown of 1.5 s, after which
    /// curSkillId returns to 0.
    /// </summary>
    private void UpdateSkillCoolDown()
    {
        if (curSkillId == 0)
        {
            skillCoolDown -= Time.deltaTime;
            skillStiffTime -= Time.deltaTime;
        }
        else
        {
            int skillType = Singleton<StaticDataManager>.Instance.GetInt("Skill", curSkillId, "specialType");

            // 非瞬前型技能边走边放,不占用腾挪时间，但是占用技能后摇时间
            if (skillType == 2)
            {
                skillCoolDown -= Time.deltaTime;
                skillStiffTime -= Time.deltaTime;
            }
            else
            {
                // This early return also skips the reset below, so curSkillId is kept until the
                // unit is attacking again.
                if (state != "Attack")
                {
                    return;
                }
                else
                {
                    skillCoolDown -= Time.deltaTime;
                    skillStiffTime -= Time.deltaTime;
                }
            }
        }

        if (skillCoolDown <= 0)
        {
            curSkillId = 0;
        }
    }

    /// <summary>
    /// A dead unit drops its targets. Otherwise skill choice must come before targeting, and
    /// CheckTarget then clears a dead target.
    /// </summary>
    private void Check()
    {
        if (state == "Dead")
        {
            mainTarget = null;
            curTargetList.Clear();
            return;
        }
        SelectSkill();
        SwitchTarget();
        CheckTarget();
    }

    /// <summary>
    /// Movement stops while a skill animation moves the unit (aniTime &gt; 0) and under Dizzy or
    /// StoneGaze.
    /// </summary>
    private void Move()
    {
        if (dead)
        {
            return;
        }
        if (mainTarget == null)
        {
            return;
        }

        // 技能移动时，不自动寻路
        if (entityAni.aniTime > 0)
        {
            return;
        }

        // 眩晕
        if (HasSpacialState("Dizzy"))
        {
            return;
        }

        // 石化
        if (HasSpacialState("StoneGaze"))
        {
            return;
        }

        // SwitchTargetPos may clear mainTarget, so a new target is picked next frame. Within 0.2
        // of the point the unit switches to Attack, which most skill types in ProcessSkill need.
        Vector3 realTarget = SwitchTargetPos();
        if (Vector3.Distance(transform.localPosition, realTarget) > 0.2f)
        {
            MoveTo(realTarget);
            SetState("Move");
        }
        else
        {
            SetState("Attack");
            realTarget = Vector3.zero;
        }
    }

    /// <summary>
    /// Sets the global fightOver flag, which makes every unit's Update do nothing but walk to its
    /// targetPosition. Friends head back to friendStartZ and enemies to enemyStartZ, keeping their
    /// x; other types keep their current destination.
    /// </summary>
    public void Flee()
    {
        SceneSingleton<FightManager>.Instance.fightOver = true;
        if (type == "Friend")
        {
            targetPosition = new Vector3(transform.position.x, 0, SceneSingleton<FightManager>.Instance.friendStartZ);
        }
        else if (type == "Enemy")
        {
            targetPosition = new Vector3(transform.position.x, 0, SceneSingleton<FightManager>.Instance.enemyStartZ);
        }

        // Runs once, when the unit has arrived.
        arriveCallback = delegate()
        {
            // 新手引导 加载战斗UI
            if (SceneSingleton<FightManager>.Instance.newUserStep == 21)
            {
                SceneSingleton<FightManager>.Instance.NewUserFightEnd();
            }
        };
    }

    /// <summary>
    /// On arrival the unit faces (0, 0, 7), sets Win and reports to FightManager.HeroArrival.
    /// </summary>
    public void SetEndMusterPos(Vector3 pos)
    {
        targetPosition = pos;
        arriveCallback = delegate()
        {
            Vector3 target = new Vector3(0, 0, 7);
            Vector3 myDir = Vector3.Normalize(target - transform.position);
            SetTransformDir(myDir);
            SetState("Win");

            SceneSingleton<FightManager>.Instance.HeroArrival(this);
        };
    }

    // 特殊情况,走到目的地
    public void MoveToTargetPos()
    {
        // Vector3.zero means no destination, so the origin itself can't be used as one.
        if (targetPosition == Vector3.zero)
        {
            return;
        }
        if (Vector3.Distance(transform.localPosition, targetPosition) > 0.2f)
        {
            MoveTo(targetPosition);
            SetState("Move");
        }
        else
        {
            // Arrived: the destination is cleared so the callback runs once.
            targetPosition = Vector3.zero;
            arriveCallback();
        }
    }

    /// <summary>
    /// Stores the flipped direction: passing (1, 0, 0) sets transform.forward to (-1, 0, 0), and y
    /// is dropped. The call is ignored while a skill animation runs unless force is true, and for a
    /// zero vector, which can't be normalized.
    /// </summary>
    public void SetTransformDir(Vector3 v, bool force = false)
    {
        if (entityAni.aniTime > 0 && force == false)
        {
            return;
        }
        if (v == Vector3.zero)
        {
            return;
        }
        v.x *= -1;
        v.z *= -1;
        v.y = 0;
        transform.forward = Vector3.Normalize(v);
    }

    /// <summary>
    /// Undoes the flip from SetTransformDir, giving a flat direction in the same convention that
    /// callers pass in.
    /// </summary>
    public Vector3 GetTransformDir()
    {
        Vector3 dir = transform.forward;

        dir.x *= -1;
        dir.z *= -1;
        dir.y = 0;

        return dir;
    }

    /// <summary>
    /// Returns the point to walk to. Within reach (attackRadius + 0.2), FindVacantPos supplies a
    /// free spot around the target; otherwise the point sits attackRadius short of the target,
    /// along z only when the target is far off in z. Example: me (0,0,10), target (3,0,20),
    /// curRange 1.5, modelSize 0.5 give attackRadius 2 and v = (0,0,10). Since 2/10 = 0.2 ≤ 0.9,
    /// the point is (0,0,10)*0.8 + (0,0,10) = (0,0,18).
    /// </summary>
    private Vector3 SwitchTargetPos()
    {
        Vector3 myPos = transform.localPosition;
        Vector3 targetPos = mainTarget.transform.localPosition;

        Vector3 pointPos = Vector3.zero;

        Vector3 dirVec = targetPos - myPos;
        float attackRadius = curRange + mainTarget.modelSize;

        if (dirVec.magnitude <= attackRadius + 0.2f)
        {
            pointPos = FindVacantPos(myPos, targetPos);
        }
        else
        {
            Vector3 v = new Vector3(0, dirVec.y, dirVec.z);
            // A ratio above 0.9 means the target is close in z, so the straight line to it is
            // used. If v has zero length the ratio is infinite and this branch is taken.
            if (attackRadius / v.magnitude > 0.9)
            {
                pointPos = dirVec * (1 - attackRadius / dirVec.magnitude) + myPos;
            }
            else
            {
                pointPos = v * (1 - attackRadius / v.magnitude) + myPos;
            }
            // Forgetting the target while out of reach makes SwitchTarget choose again next frame,
            // so the unit can change to a closer one.
            mainTarget = null;
        }
        return pointPos;
    }

    /// <summary>
    /// Keeps the current spot if FightManager.CheckVacantPos accepts it. Otherwise it samples
    /// points on a circle around center, about 1.8 units apart, and returns the vacant one nearest
    /// the unit, or pos if none is vacant. Example: radius 2 gives 2π·2/1.8 ≈ 6.98, rounded to 7
    /// points about 51.6° apart. A radius below about 0.14 yields no points.
    /// </summary>
    private Vector3 FindVacantPos(Vector3 pos, Vector3 center)
    {
        Vector3 orgPos = transform.position;
        Vector3 dir = pos - center;
        dir.y = 0;

        float radius = curRange + mainTarget.modelSize;

        // The unit is already closer than the attack radius, so the search uses its current
        // distance and the unit does not step back out.
        if (dir.sqrMagnitude < (radius * radius))
        {
            radius = dir.magnitude;
        }

        int intervalCount = Convert.ToInt32(2 * Mathf.PI * radius / 1.8f);
        float intervalAngle = 360 / (2 * Mathf.PI * radius / 1.8f);

        // A far-off sentinel: any vacant point is nearer. It keeps this value at the end only when
        // no sample was vacant.
        Vector3 retPos = Vector3.one * 9999;
        // 距离推荐点的长度
        // 如果没有可用位置，则返回自身位置
        float retDis = Vector3.Distance(orgPos, retPos);

        if (SceneSingleton<FightManager>.Instance.CheckVacantPos(orgPos, this))
        {
            return orgPos;
        }

        for (int i = 0; i < intervalCount; i++)
        {
            float angle = i * intervalAngle;
            Vector3 tempPos = Vector3.zero;
            tempPos.x = center.x + radius * Mathf.Cos(angle * Mathf.Deg2Rad);
            tempPos.z = center.z + radius * Mathf.Sin(angle * Mathf.Deg2Rad);

            if (SceneSingleton<FightManager>.Instance.CheckVacantPos(tempPos, this))
            {
                float dis = Vector3.Distance(tempPos, orgPos);
                if (dis <= retDis)
                {
                    retDis = dis;
                    retPos = tempPos;
                }
            }
        }

        if (retPos != Vector3.one * 9999)
        {
            return retPos;
        }
        return pos;
    }

    /// <summary>
    /// Steps toward pos on the ground plane at speed, halved under Slow, stopping exactly at pos
    /// rather than overshooting. It then snaps the height with Util.GetGroundPos and turns to face
    /// the way it moved.
    /// </summary>
    private void MoveTo(Vector3 pos)
    {
        Vector3 targetPos = pos;
        Vector3 myPos = transform.localPosition;

        targetPos.y = myPos.y = 0;
        Vector3 myDir = (Vector3.Normalize(targetPos - myPos));
        float mySpeed = HasSpacialState("Slow") ? speed * 0.5f : speed;
        Vector3 nextPos = transform.localPosition + myDir * mySpeed * Time.deltaTime;

        if (Vector3.Distance(transform.localPosition, nextPos) > Vector3.Distance(transform.localPosition, pos))
        {
            nextPos = pos;
        }
        else
        {
            nextPos = transform.localPosition + myDir * mySpeed * Time.deltaTime;
        }
            
        transform.localPosition = Util.GetGroundPos(nextPos);

        if (myDir != Vector3.zero)
        {
            SetTransformDir(myDir);
        }
        else
        {
            // With no flat direction the unit faces mainTarget instead, so mainTarget must not be
            // null here.
            SetTransformDir(mainTarget.transform.localPosition - transform.localPosition);
        }
    }

    /// <summary>
    /// Faces the target before casting. ProcessSkill applies its own cooldown and state checks.
    /// </summary>
    private void Attack()
    {
        if (dead)
        {
            return;
        }

        if (mainTarget != null)
        {
            SetTransformDir(mainTarget.transform.localPosition - transform.localPosition);
        }
        ProcessSkill();
    }

    /// <summary>
    /// Counts down the summon's lifetime and kills the summon through SetDead when it ends. It also
    /// counts down the reviveTime of a unit raised by a group revive and kills that unit again when
    /// it expires.
    /// </summary>
    private void UpdateChildEntity()
    {
        if (dead)
        {
            return;
        }
        
        if (childExistTime > 0)
        {
            childExistTime -= Time.deltaTime;

            if (childExistTime < 0)
            {
                childExistTime = -1;
                childEntity.SetDead();
                childEntity = null;
            }
        }

        // 死亡后的召唤技，延迟其死亡
        if (reviveTime > 0)
        {
            reviveTime -= Time.deltaTime;
            if (reviveTime < 0)
            {
                reviveTime = 0;
                SetDead();
            }
        }
    }

    /// <summary>
    /// Returns the targets for a skill with the main target first, or an empty list. A "targetType"
    /// of 1 picks from friends and any other value from enemies. "targetChoose" picks the main
    /// target; an unlisted value picks none, which leaves the list empty.
    /// </summary>
    public List<Entity> GetSkillTarget(int skillId)
    {
        // Refills the side lists when they are unset or empty, so this can be called before the
        // first Update.
        if (liveEnemies == null || liveFriends == null || liveEnemies.Count == 0 || liveFriends.Count == 0)
        {
            ChooseFriendsAndEnemies();
        }

        int skillTargetType = Singleton<StaticDataManager>.Instance.GetInt("Skill", skillId, "targetType");

        List<Entity> targetEntitys = null;
        List<Entity> retList = new List<Entity>();

        if (skillTargetType == 1)
            targetEntitys = liveFriends;
        else
            targetEntitys = liveEnemies;

        if (targetEntitys.Count == 0)
            return retList;
        Entity target = null;

        int skillChooseType = Singleton<StaticDataManager>.Instance.GetInt("Skill", skillId, "targetChoose");
        switch (skillChooseType)
        {
            case 1:
                target = this;
                break;

            // NearestEnemy searches liveEnemies whatever the targetType, skipping this unit.
            case 2:
                // 找最近的
                target = NearestEnemy();
                break;

            // On a tie, the earlier unit in list order is kept.
            case 3:
                // 找最远的
                float dis = 0;
                for (int i = 0; i < targetEntitys.Count; i++)
                {
                    float curDis = Vector3.Distance(transform.position, targetEntitys[i].transform.position);
                    if (target == null)
                    {
                        dis = curDis;
                        target = targetEntitys[i];
                    }
                    else
                    {
                        if (curDis > dis)
                        {
                            dis = curDis;
                            target = targetEntitys[i];
                        }
                    }
                }
                break;

            case 4:
                // 随机
                int num = UnityEngine.Random.Range(0, targetEntitys.Count);
                // Random.Range with ints excludes the upper bound, so every index can be chosen.
                target = targetEntitys[num];
                break;

            case 5:
                // 血量最少
                float life = 1.0f;
                // Compares life as a fraction of maxLife. The local life here hides the field of
                // the same name.
                for (int i = 0; i < targetEntitys.Count; i++)
                {
                    float curLife = targetEntitys[i].life/targetEntitys[i].maxLife;
                    if (target == null)
                    {
                        life = curLife;
                        target = targetEntitys[i];
                    }
                    else
                    {
                        if (curLife < life)
                        {
                            life = curLife;
                            target = targetEntitys[i];
                        }
                    }
                }
                break;

            // Takes everyone. No main target is set, so the area widening below is skipped.
            case 6:
                // 全体
                for (int i = 0; i < targetEntitys.Count; i++)
                {
                    retList.Add(targetEntitys[i]);
                }
                break;

            // Compares absolute life rather than the fraction used in case 5.
            case 7:
                // 当前血量最低
                for (int i = 0; i < targetEntitys.Count; i++)
                {
                    if (target == null)
                    {
                        target = targetEntitys[i];
                    }
                    else
                    {
                        if (target.life > targetEntitys[i].life)
                        {
                            target = targetEntitys[i];
                        }
                    }
                }
                break;

            // The local range hides the field of the same name; what is compared is each
            // candidate's range field.
            case 8:
                // 射程最远的
                float range = 0;
                // The first entity and its range are taken, and a later one replaces it only with
                // a longer range.
                for (int i = 0; i < targetEntitys.Count; i++)
                {
                    if (target == null)
                    {
                        target = targetEntitys[i];
                        range = targetEntitys[i].range;
                    }
                    else
                    {
                        if (targetEntitys[i].range > range)
                        {
                            target = targetEntitys[i];
                            range = targetEntitys[i].range;
                        }
                    }
                }
                break;
        }

        // A nonzero "targetRadius" adds every candidate within that distance of this unit, not of
        // the main target. Otherwise a nonzero "skillAngle" adds candidates inside a cone toward
        // the main target and nearer than "skillRange". Units already in the list are not added
        // twice.
        if (target != null)
        {
            retList.Add(target);

            // Read with GetInt, so the radius is a whole number.
            float radius = Singleton<StaticDataManager>.Instance.GetInt("Skill", skillId, "targetRadius");
            float dist = Singleton<StaticDataManager>.Instance.GetFloat("Skill", skillId, "skillRange");
            int angle = Singleton<StaticDataManager>.Instance.GetInt("Skill", skillId, "skillAngle");

            // 如果有范围
            if (radius != 0)
            {
                for (int i = 0; i < targetEntitys.Count; i++)
                {
                    if (Vector3.Distance(targetEntitys[i].transform.localPosition, transform.localPosition) <= radius)
                    {
                        if (!retList.Contains(targetEntitys[i]))
                        {
                            retList.Add(targetEntitys[i]);
                        }
                    }
                }
            }
            else if (angle != 0)
            {
                Vector3 targetDir = Vector3.Normalize(target.transform.localPosition - transform.localPosition);
                for (int i = 0; i < targetEntitys.Count; i++)
                {
                    Vector3 compareDir = Vector3.Normalize(targetEntitys[i].transform.localPosition - transform.localPosition);

                    float targetDist = Vector3.Distance(targetEntitys[i].transform.localPosition, transform.localPosition);

                    // The angle between the two directions, in degrees. With a "skillAngle" of 90,
                    // a unit 40° off the main direction is inside, since 40 < 45.
                    float cosAngle = Vector3.Dot(compareDir, targetDir);
                    cosAngle = Mathf.Acos(cosAngle) * 180 / Mathf.PI;

                    if (cosAngle < angle / 2f && targetDist < dist)
                    {
                        if (!retList.Contains(targetEntitys[i]))
                        {
                            retList.Add(targetEntitys[i]);
                        }
                    }
                }
            }
        }

        return retList;
    }

    /// <summary>
    /// Start skills fire once, as soon as each finds a target. If one has no target, the loop stops
    /// and it and the skills after it are kept to try again next frame; those that fired leave the
    /// list.
    /// </summary>
    private void UseStartSkill()
    {
        if (startSkills.Count == 0)
            return;

        for (int i = 0; i < startSkills.Count; i++)
        {
            List<Entity> targetList = GetSkillTarget(startSkills[i]);
            if (targetList.Count == 0)
                return;

            entitySkill.UseSkill(startSkills[i], targetList[0], targetList);
            startSkills.RemoveAt(i--);
        }

        startSkills.Clear();
    }

    /// <summary>
    /// With force false, it gives up under Dizzy, StoneGaze, Silent, Whirlwind or Transformer,
    /// during stiff time, or when a non-monster has less than maxPower. It then selects the power
    /// skill, retargets for its range, clears the cooldown and calls ProcessSkill. If ProcessSkill
    /// returns early, the power skill stays selected and is tried again on later frames.
    /// </summary>
    public void UsePowerSkill(bool force = false)
    {
        if (!force)
        {
            // 眩晕
            if (HasSpacialState("Dizzy"))
            {
                return;
            }

            // 石化
            if (HasSpacialState("StoneGaze"))
            {
                return;
            }

            // 沉默
            if (HasSpacialState("Silent"))
            {
                return;
            }

            // 旋子
            if (HasSpacialState("Whirlwind"))
            {
                return;
            }

            // 变形者
            if (HasSpacialState("Transformer"))
            {
                return;
            }

            if (skillStiffTime > 0)
            {
                return;
            }

            if (power < maxPower && entityType != "Monster")
            {
                return;
            }
        }

        curSkillId = powerSkill;

        curRange = Singleton<StaticDataManager>.Instance.GetFloat("Skill", curSkillId, "skillRange");
        mainTarget = null;
        curTargetList.Clear();
        SwitchTarget();

        skillCoolDown = 0;
        ReducePower(100);

        ProcessSkill();
    }

    /// <summary>
    /// Casts curSkillId once its cooldown has run out, unless Dizzy, StoneGaze or Transformer is
    /// active. "specialType" decides how: 0 and 4 need the Attack state, 2 casts in any state, 3
    /// jumps behind the target first, 5 summons, 6 and 7 strip buffs, and 8 and 9 revive. Most
    /// branches set the cooldown to atkRate plus stiff time and give attackPower.
    /// </summary>
    private void ProcessSkill()
    {
        if (skillCoolDown > 0)
        {
            return;
        }

        // 眩晕
        if (HasSpacialState("Dizzy"))
        {
            return;
        }

        // 石化
        if (HasSpacialState("StoneGaze"))
        {
            return;
        }

        // 变形者
        if (HasSpacialState("Transformer"))
        {
            return;
        }

        if (curSkillId == 0)
        {
            return;
        }

        // The skill's level from skillList, or 0 if this unit doesn't list the skill. Summons and
        // revives use it.
        int skillLv = 0;
        for (int i = 0; i < skillList.Count; i++)
        {
            if (skillList[i].skillId == curSkillId)
            {
                skillLv = skillList[i].skillLv;
                break;
            }
        }

        int skillType = Singleton<StaticDataManager>.Instance.GetInt("Skill", curSkillId, "specialType");
        // skillTime is in milliseconds, so 800 becomes 0.8 s. It is set before any branch, even
        // one that returns without casting.
        skillStiffTime = Singleton<StaticDataManager>.Instance.GetInt("Skill", curSkillId, "skillTime") / 1000.0f;

        // 时前施法
        if (skillType == 0 || skillType ==4)
        {
            if (state != "Attack")
            {
                return;
            }
            SceneSingleton<FightManager>.Instance.cameraRepositionNow = true;
            // The cooldown is spent before the Silent check, so a silenced basic attack uses up
            // its turn without casting.
            skillCoolDown = (curAttr.atkRate + skillStiffTime);

            if (curSkillId == normalSkill &&  HasSpacialState("Silent"))
            {
                return;
            }

            AddPower(attackPower, GainPowerType.attack, curSkillId);

            entitySkill.UseSkill(curSkillId, mainTarget, curTargetList);
        }
            // 非瞬前施法（跑动,跳）
        else if (skillType == 2)
        {
            skillCoolDown = (curAttr.atkRate + skillStiffTime);
            AddPower(attackPower, GainPowerType.attack, curSkillId);
            entitySkill.UseSkill(curSkillId, mainTarget, curTargetList);
        }
            // 瞬前施法（跑动，跳）
        else if (skillType == 3)
        {
            if (state != "Attack")
            {
                return;
            }
            // GetTransformDir is the target's facing, so its negation points behind the target.
            // Example: target at (0,0,20) facing (0,0,-1), basic skillRange 1.5 and modelSize 0.5
            // put the unit at (0,0,20) + (0,0,1)*1.8 = (0,0,21.8), inside its basic range.
            Vector3 targetDir = mainTarget.GetTransformDir();
            targetDir *= -1;
            float targetSkillRange = Singleton<StaticDataManager>.Instance.GetFloat("Skill", normalSkill, "skillRange");
            Vector3 myTargetPos = mainTarget.transform.localPosition + targetDir * (targetSkillRange + mainTarget.modelSize - 0.2f);

            transform.localPosition = myTargetPos;

            skillCoolDown = (curAttr.atkRate + skillStiffTime);
            SetState("Attack");
            AddPower(attackPower, GainPowerType.attack, curSkillId);

            entitySkill.UseSkill(curSkillId, mainTarget, curTargetList);
        }

            // 召唤
        else if (skillType == 5)
        {
            SetState("Attack");

            // Only one summon is allowed at a time. While one is alive the skill is dropped
            // without any cooldown.
            if (childEntity != null)
            {
                curSkillId = 0;
                return;
            }
            skillCoolDown = (curAttr.atkRate + skillStiffTime);

            // releaseInfo is a fight-info object of the kind Init reads. The summon appears 2
            // units further along z than its summoner.
            int summonId = Singleton<StaticDataManager>.Instance.GetInt("Skill", curSkillId, "summoned");

            JsonObject releaseInfo = new JsonObject();

            releaseInfo.TrySet("entityId", 0);

            releaseInfo.TrySet("x", transform.localPosition.x);
            releaseInfo.TrySet("z", transform.localPosition.z+ 2);

            releaseInfo.TrySet("entityType", "Hero");
            releaseInfo.TrySet("shipId", summonId);

            releaseInfo.TrySet("deadShip", 0);
            releaseInfo.TrySet("skillLv", skillLv);

            // The side follows the summoner: a Friend makes a FriendChild, and any other type
            // makes an EnemyChild.
            if (type == "Friend")
            {
                releaseInfo.TrySet("type", "FriendChild");
            }
            else
            {
                releaseInfo.TrySet("type", "EnemyChild");
            }

            int power = Singleton<StaticDataManager>.Instance.GetInt("Ship", summonId, "DefaultPower");
            releaseInfo.TrySet("power", power);

            // 召唤物属性
            ScriptTable scriptTable = Singleton<ResManager>.Instance.GetStaticScript("ScriptCalculation");
            // hp, armor and attack come from the script function GetSummonAtt(summonId, skillLv),
            // whose result is parsed as JSON.
            ScriptObject[] scriptObjectArray = new ScriptObject[2];
            scriptObjectArray[0] = scriptTable.Script.CreateObject(summonId);
            scriptObjectArray[1] = scriptTable.Script.CreateObject(skillLv);
            object o = scriptTable.GetValue("GetSummonAtt").Call(scriptObjectArray);
            JsonObject summonAtt = GameData.StrToJson(o.ToString());

            releaseInfo.TrySet("hp", Convert.ToInt32(summonAtt.TryGet("hp")));
            releaseInfo.TrySet("armor", Convert.ToInt32(summonAtt.TryGet("armor")));
            releaseInfo.TrySet("attack", Convert.ToInt32(summonAtt.TryGet("attack")));
            releaseInfo.TrySet("summon", 1);

            // Runs once ModelManager has the model. The summon is initialised, linked to this
            // unit, added to the live list of the summoner's side (Friend, otherwise enemies),
            // given a shadow and set moving; the skill is then cast on it.
            ResManager.goDelegate cb = delegate(GameObject go)
            {
                childEntity = go.GetComponent<Hero>();
                if (childEntity == null)
                {
                    childEntity = go.AddComponent<Hero>();
                }

                childEntity.Init(releaseInfo);
                childEntity.SetParentEntity(this);
                if (type == "Friend")
                {
                    SceneSingleton<FightManager>.Instance.liveFriends.Add(childEntity);
                }
                else
                {
                    SceneSingleton<FightManager>.Instance.liveEnemies.Add(childEntity);
                }

                GameObject shadow = (GameObject)Instantiate(Singleton<ResManager>.Instance.GetUnit("Shadow"));
                Util.AddChild(go, shadow);
                shadow.transform.localEulerAngles = new Vector3(-90, 0, 0);
                shadow.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

                childEntity.SetState("Move");
                entitySkill.UseSkill(curSkillId, childEntity, curTargetList);
            };

            SceneSingleton<ModelManager>.Instance.CreateHeroModel(summonId, cb);
        }

            // 清除Buff
        else if (skillType == 6)
        {
            skillCoolDown = (curAttr.atkRate + skillStiffTime);
            // Before casting, removes from every target each buff whose "buffType" is 1.
            RemoveBuff(curTargetList, 1);
            entitySkill.UseSkill(curSkillId, mainTarget, curTargetList);
        }

            // 释放buff技能 眩晕
        else if (skillType == 7)
        {
            SetState("Attack");
            skillCoolDown = (curAttr.atkRate + skillStiffTime);

            // Before casting, removes from every target each buff whose "buffType" is 2.
            RemoveBuff(curTargetList, 2);
            entitySkill.UseSkill(curSkillId, mainTarget, curTargetList);
        }
        else if (skillType == 8)
        {
            // Revives one fallen ally. If none is found nothing is cast, but the cooldown is still
            // spent.
            skillCoolDown = (curAttr.atkRate + skillStiffTime);
            List<Entity> retList = Revive(true, 0, skillLv);
            if (retList != null)
            {
                entitySkill.UseSkill(curSkillId, retList[0], curTargetList);
            }
        }
        else if (skillType == 9)
        {
            // Revives every fallen ally for "damage" + (skillLv − 1) × "levelUpDamage" seconds,
            // e.g. 5 + (3 − 1) × 2 = 9 at level 3. If nobody is revived, the cooldown is cleared
            // so the next skill can follow.
            skillCoolDown = (curAttr.atkRate + skillStiffTime);
            float value = Singleton<StaticDataManager>.Instance.GetFloat("Skill", curSkillId, "damage");
            int addValue = Singleton<StaticDataManager>.Instance.GetInt("Skill", curSkillId, "levelUpDamage");

            value += (skillLv - 1) * addValue;
            List<Entity> retList = Revive(false, value, skillLv);

            if (retList != null)
            {
                entitySkill.UseSkill(curSkillId, retList[0], retList);
            }
            else
            {
                skillCoolDown = 0;
            }
        }

        // Reached only when no branch returned. After a power skill, the cooldown is cleared so
        // the next queued skill follows at once, 100 power is taken and BattleUI shows the
        // message.
        if (curSkillId == powerSkill)
        {
            skillCoolDown = 0;
            ReducePower(100);

            if (battleUI != null)
            {
                battleUI.CallScorpioScriptFunction("ShowMsg", id, transform, powerSkill);
            }
        }
    }

    /// <summary>
    /// Applies a skill's hit according to "damageType": 2 damages, 3 heals, 4 gives power and 5
    /// takes power. The skill may then push this unit away from src.
    /// </summary>
    public void UnderAttack(int skillId, Damage damageInfo, Entity src)
    {
        int damageType = Singleton<StaticDataManager>.Instance.GetInt("Skill", skillId, "damageType");
        // 伤害
        if (damageType == 2)
        {
            // The attacker gets kill credit only for the hit that turns this unit from alive to
            // dead.
            bool missDead = dead;
            if (skillId != src.normalSkill)
            {
                damageInfo.flyType = FlyTextType.skill;
            }
            ReduceLife(damageInfo);
            if (!missDead && dead)
            {
                src.KillAnEnemy(this, skillId);
            }
        }
        // 治疗
        else if (damageType == 3)
        {
            damageInfo.flyType = FlyTextType.addLife;
            AddLife(damageInfo);
        }
        else if (damageType == 4)
        {
            // The skill id passed is -1, so AddPower's power-skill filter does not block the gain.
            AddPower(damageInfo.damage, GainPowerType.buffAddPower, -1);
        }
        else if (damageType == 5)
        {
            ReducePower(damageInfo.damage);
        }

        // 推飞目标
        string[] targetNums = Singleton<StaticDataManager>.Instance.GetString("Skill", skillId, "pushTarget").Split('$');
        // "pushTarget", "pushDist" and "pushSpeed" are parallel '$'-separated lists, and the first
        // "2" in pushTarget selects the matching distance and speed. Example: "1$2", "0$3" and
        // "0$10" shove the unit 3 units at speed 10 away from src.
        for (int i = 0; i < targetNums.Length; i++)
        {
            if (targetNums[i] == "2")
            {
                string[] dists = Singleton<StaticDataManager>.Instance.GetString("Skill", skillId, "pushDist").Split('$');
                string[] speeds = Singleton<StaticDataManager>.Instance.GetString("Skill", skillId, "pushSpeed").Split('$');

                Vector3 dir = Vector3.Normalize(transform.position - src.transform.position);
                ShoveAway(dir, float.Parse(dists[i]), float.Parse(speeds[i]));

                break;
            }
        }
    }

    /// <summary>
    /// Applies the buff at once, rebuilds the special states and swaps the shown effect for the new
    /// buff's effect.
    /// </summary>
    public void AddBuff(Buff buff)
    {
        buffList.Add(buff);
        BuffWork(buff);
        BuffState();

        if (buffEffect != null)
        {
            buffEffect.Release();
        }
        buffEffect = buff.StartEffect();
        buffId = buff.buffId;
    }

    /// <summary>
    /// Repeats the buff's effect each interval, so attribute buffs add up until BuffOver resets the
    /// attribute.
    /// </summary>
    public void BuffInterval(Buff buff)
    {
        BuffWork(buff);
    }

    /// <summary>
    /// Matches on the table's "buffType" column, not the "effectType" that BuffWork uses.
    /// </summary>
    public void RemoveBuff(List<Entity> targetList, int state)
    {
        for (int i = 0; i < targetList.Count; i++)
        {
            // Backwards, so removing a buff does not shift the ones still to be checked.
            for (int j = targetList[i].buffList.Count - 1; j >= 0; j--)
            {
                int buffState = Singleton<StaticDataManager>.Instance.GetInt("Buff", targetList[i].buffList[j].buffId, "buffType");
                if (buffState == state)
                {
                    targetList[i].RemoveBuff(targetList[i].buffList[j]);
                }
            }
        }
    }
    
    /// <summary>
    /// Undoes the buff's effect, takes it out of BuffManager and rebuilds the state flags. If the
    /// shown effect belonged to this buff, it is replaced by the newest remaining buff's effect.
    /// </summary>
    public void RemoveBuff(Buff buff)
    {
        buffList.Remove(buff);
        SceneSingleton<BuffManager>.Instance.RemoveBuff(buff);
        BuffOver(buff);
        BuffState();

        if (buffEffect == null)
        {
            if (buffList.Count > 0)
            {
                buffEffect = buffList[buffList.Count - 1].StartEffect();
            }
        }
        else
        {
            if (buffId == buff.buffId)
            {
                buffEffect.Release();
                if (buffList.Count > 0)
                {
                    buffEffect = buffList[buffList.Count - 1].StartEffect();
                }
            }
        }
    }

    /// <summary>
    /// buff实际操作 开始
    /// </summary>
    /// <param name="buff"></param>
    private void BuffWork(Buff buff)
    {
        // Invincible blocks every buff effect, helpful or not, and only shows the fly text.
        if (HasSpacialState("Invincible"))
        {
            if (heroLifeCom != null)
            {
                heroLifeCom.CallScorpioScriptFunction("ShowFlyTextByInfo", FlyTextType.invincible.ToString(), "免疫", 0, false);
            }
            return;
        }

        Damage buffResult = buff.GetBuffResult();

        // "effectType" picks what changes, and a "valueType" of Add or Reduce picks the sign.
        // Attack speed, attack, armor, shield, temporary life and power use buffResult.damage;
        // precision, ignore-damage, crit and dodge use trueDamage.
        BuffType buffType = (BuffType)Singleton<StaticDataManager>.Instance.GetInt("Buff", buff.buffId, "effectType");
        BuffValueType valueType = (BuffValueType)Singleton<StaticDataManager>.Instance.GetInt("Buff", buff.buffId, "valueType");
        switch (buffType)
        {
            case BuffType.ChangeAtkSpeed:
                if (valueType == BuffValueType.Add)
                {
                    curAttr.atkSpeed += buffResult.damage;
                }
                else if (valueType == BuffValueType.Reduce)
                {
                    curAttr.atkSpeed -= buffResult.damage;
                }
                break;
            case BuffType.ChangeLife:
                if (valueType == BuffValueType.Add)
                {
                    AddLife(buffResult);
                }
                else if (valueType == BuffValueType.Reduce)
                {
                    ReduceLife(buffResult);
                }
                break;
            case BuffType.ChangePrecision:
                if (valueType == BuffValueType.Add)
                {
                    curAttr.precision += buffResult.trueDamage;
                }
                else if (valueType == BuffValueType.Reduce)
                {
                    curAttr.precision -= buffResult.trueDamage;
                }
                break;
            case BuffType.ChangeIgnoreDamage:
                if (valueType == BuffValueType.Add)
                {
                    curAttr.ignoreDamagePer += buffResult.trueDamage;
                }
                else if (valueType == BuffValueType.Reduce)
                {
                    curAttr.ignoreDamagePer -= buffResult.trueDamage;
                }
                break;
            case BuffType.ChangeAttack:
                if (valueType == BuffValueType.Add)
                {
                    curAttr.attack += buffResult.damage;
                }
                else if (valueType == BuffValueType.Reduce)
                {
                    curAttr.attack -= buffResult.damage;
                }
                break;
            case BuffType.ChangeArmor:
                if (valueType == BuffValueType.Add)
                {
                    curAttr.armor += buffResult.damage;
                }
                else if (valueType == BuffValueType.Reduce)
                {
                    curAttr.armor -= buffResult.damage;
                }
                break;
            case BuffType.ChangeCrit:
                if (valueType == BuffValueType.Add)
                {
                    curAttr.crit += buffResult.trueDamage;
                }
                else if (valueType == BuffValueType.Reduce)
                {
                    curAttr.crit -= buffResult.trueDamage;
                }
                break;
            case BuffType.ChangeDodge:
                if (valueType == BuffValueType.Add)
                {
                    curAttr.dodge += buffResult.trueDamage;
                }
                else if (valueType == BuffValueType.Reduce)
                {
                    curAttr.dodge -= buffResult.trueDamage;
                }
                break;
            case BuffType.Damage:
                ReduceLife(buffResult);
                break;
            case BuffType.Shield:
                // Sets rather than adds, so a new shield replaces whatever is left of the old one.
                shield = buffResult.damage;
                break;
            // Hurts every enemy within the buff's "targetRadius" plus that enemy's modelSize plus
            // 0.2. It needs liveEnemies to have been set by ChooseFriendsAndEnemies.
            case BuffType.Whirlwind:
                float radius = Singleton<StaticDataManager>.Instance.GetFloat("Buff", buff.buffId, "targetRadius");
                for (int i = 0; i < liveEnemies.Count; i++)
                {
                    if (Vector3.Distance(liveEnemies[i].transform.localPosition, transform.localPosition) <= radius + liveEnemies[i].modelSize + 0.2f)
                    {
                        liveEnemies[i].ReduceLife(buffResult);
                    }
                }
                break;
            // Raises both values: 300/500 with 100 gives 400/600. BuffOver drops maxLife back to
            // oldMaxLife and trims life to it.
            case BuffType.TempLife:
                maxLife += buffResult.damage;
                life += buffResult.damage;
                if (heroLifeCom != null)
                {
                    heroLifeCom.CallScorpioScriptFunction("UpdateLife", life, maxLife);
                }
                break;
            case BuffType.ChangePower:
                if (valueType == BuffValueType.Add)
                {
                    AddPower(buffResult.damage, GainPowerType.buffAddPower, -1);
                }
                else if (valueType == BuffValueType.Reduce)
                {
                    ReducePower(buffResult.damage);
                }
                break;
            case BuffType.Transformer:
                string model = Singleton<StaticDataManager>.Instance.GetString("Buff", buff.buffId, "model");
                SceneSingleton<ModelManager>.Instance.ReplaceModel(gameObject, model);
                break;
            // The original scale is saved only when the model is not already scaled, so stacked
            // ModelScale buffs don't compound.
            case BuffType.ModelScale:
                float scale = Singleton<StaticDataManager>.Instance.GetFloat("Buff", buff.buffId, "modelsize");
                if (!beScaled)
                {
                    localScale = gameObject.transform.localScale;

                    ScaleTo(localScale*scale, gameObject);
                }
                beScaled = true;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Tweens the local scale with iTween over 0.3 s, ignoring timeScale.
    /// </summary>
    void ScaleTo(Vector3 t, GameObject go)
    {
        Hashtable ht = new Hashtable();
        ht.Add("x", t.x);
        ht.Add("y", t.y);
        ht.Add("z", t.z);
        ht.Add("time", 0.3f);
        ht.Add("islocal", true);
        ht.Add("easetype", "easeOutBack");
        ht.Add("ignoretimescale", true);
        iTween.ScaleTo(go, ht);
    }

    /// <summary>
    /// Undoes a buff when it ends. Attribute changes are undone by copying the baseAttr value back
    /// rather than by subtracting, so the end of any one buff of a kind resets that attribute
    /// fully. Types not listed here have no end step.
    /// </summary>
    private void BuffOver(Buff buff)
    {
        BuffType buffType = (BuffType)Singleton<StaticDataManager>.Instance.GetInt("Buff", buff.buffId, "effectType");

        switch (buffType)
        {
            case BuffType.ChangeAtkSpeed:
                curAttr.atkSpeed = baseAttr.atkSpeed;
                break;
            case BuffType.ChangeLife:
                // Tutorial hooks. Step 17 advances when a life buff ends, and step 20 advances two
                // seconds after a Whirlwind ends, through Invoke by method name.
                if (SceneSingleton<FightManager>.Instance.newUserStep == 17 && SceneSingleton<FightManager>.Instance.newUserCheckUpdate)
                {
                    SceneSingleton<FightManager>.Instance.DoNewUserStep();
                }
                break;
            case BuffType.ChangePrecision:
                curAttr.precision = baseAttr.precision;
                break;
            case BuffType.ChangeIgnoreDamage:
                curAttr.ignoreDamagePer = baseAttr.ignoreDamagePer;
                break;
            case BuffType.ChangeAttack:
                curAttr.attack = baseAttr.attack;
                break;
            case BuffType.ChangeArmor:
                curAttr.armor = baseAttr.armor;
                break;
            case BuffType.ChangeCrit:
                curAttr.crit = baseAttr.crit;
                break;
            case BuffType.ChangeDodge:
                curAttr.dodge = baseAttr.dodge;
                break;
            case BuffType.Whirlwind:
                if (SceneSingleton<FightManager>.Instance.newUserStep == 20 && SceneSingleton<FightManager>.Instance.newUserCheckUpdate)
                {
                    SceneSingleton<FightManager>.Instance.newUserCheckUpdate = false;
                    Invoke("DoNewUserStepDelay", 2.0f);
                }
                break;
            case BuffType.Shield:
                // A shield broken by a hit keeps its overflow (below 0) for ReduceLife.
                shield = Math.Min(shield, 0);
                break;
            case BuffType.TempLife:
                maxLife = oldMaxLife;
                if (life > maxLife)
                {
                    life = maxLife;
                }
                break;
            case BuffType.Transformer:
                // Expects child objects named "Model" and "Transformer", and shows "Model" again.
                GameObject model = transform.Find("Model").gameObject;
                GameObject transformModel = transform.Find("Transformer").gameObject;
                transformModel.SetActive(false);
                model.SetActive(true);
                break;
            case BuffType.ModelScale:

                if (beScaled)
                {
                    ScaleTo(localScale, gameObject);
                }
                beScaled = false;
                break;

            default:
                break;
        }
    }

    private void DoNewUserStepDelay()
    {
        SceneSingleton<FightManager>.Instance.DoNewUserStep();
    }

    /// <summary>
    /// Rebuilds the list from scratch from every remaining buff, so removing one buff keeps states
    /// that other buffs give. It then syncs the animation.
    /// </summary>
    private void BuffState()
    {
        spacialStateList.Clear();
        for (int i = 0; i < buffList.Count; i++)
        {
            int buffId = buffList[i].buffId;

            BuffType buffType = (BuffType)Singleton<StaticDataManager>.Instance.GetInt("Buff", buffId, "effectType");

            switch (buffType)
            {
                case BuffType.Dizzy:
                    spacialStateList.Add("Dizzy");
                    break;
                case BuffType.Slient:
                    spacialStateList.Add("Silent");
                    break;
                case BuffType.Whirlwind:
                    spacialStateList.Add("Whirlwind");
                    break;
                case BuffType.StoneGaze:
                    spacialStateList.Add("StoneGaze");
                    break;
                case BuffType.Transformer:
                    spacialStateList.Add("Transformer");
                    break;
                case BuffType.Invincible:
                    spacialStateList.Add("Invincible");
                    break;
                default:
                    break;
            }
        }

        entityAni.SyncSpacialState(spacialStateList);
    }

    public bool HasSpacialState(string s)
    {
        return spacialStateList.Contains(s);
    }

    /// <summary>
    /// Dead schedules this after the death animation, and Revive cancels it.
    /// </summary>
    private void DestroySelf()
    {
        TweenAlpha.Begin(gameObject, 2.0f, 0.0f);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Also tears down the summon and releases every buff's resources. Destroy takes effect at the
    /// end of the frame, so the rest of the method still runs.
    /// </summary>
    public void DestroyHero()
    {
        Destroy(gameObject);
        if (childEntity != null)
        {
            childEntity.DestroyHero();
        }
        for (int i = 0; i < buffList.Count; i++)
        {
            buffList[i].DeadRelease();
        }
    }

    /// <summary>
    /// Heals up to maxLife. It is ignored when the unit is dead or Invincible.
    /// </summary>
    public void AddLife(Damage damageInfo)
    {
        if (dead)
        {
            return;
        }

        if (HasSpacialState("Invincible"))
        {
            if (heroLifeCom != null)
            {
                heroLifeCom.CallScorpioScriptFunction("ShowFlyTextByInfo", FlyTextType.invincible.ToString(), "免疫", 0, false);
            }
            return;
        }

        damageInfo.flyType = FlyTextType.addLife;
        life += damageInfo.damage;
        if (life > maxLife)
        {
            life = maxLife;
        }

        if (heroLifeCom != null)
        {
            heroLifeCom.CallScorpioScriptFunction("UpdateLife", life, maxLife);
            heroLifeCom.CallScorpioScriptFunction("ShowFlyTextByInfo", damageInfo.flyType.ToString(), damageInfo.text, damageInfo.damage, damageInfo.crit);
        }

        if (type == "Friend")
        {
            GameObject battleUIGO = Singleton<UIManager>.Instance.GetUI("BattleUI");
            if (battleUIGO != null)
            {
                ScriptComponent scriptCom = battleUIGO.GetComponent<ScriptComponent>();
                scriptCom.CallScorpioScriptFunction("UpdateHeroHP", id, life, maxLife);
            }
        }
    }

    /// <summary>
    /// Ignored when the unit is dead or Invincible, after the fight, or for NaN damage. Each hit
    /// gives beAttackPower, even one the shield absorbs.
    /// </summary>
    public void ReduceLife(Damage damageInfo)
    {
        if (dead)
        {
            return;
        }

        if (HasSpacialState("Invincible"))
        {
            if (heroLifeCom != null)
            {
                heroLifeCom.CallScorpioScriptFunction("ShowFlyTextByInfo", FlyTextType.invincible.ToString(), "免疫", 0, false);
            }
            return;
        }

        if (SceneSingleton<FightManager>.Instance.fightOver || SceneSingleton<FightManager>.Instance.endlessFightOver)
        {
            return;
        }
        if (float.IsNaN(damageInfo.damage))
        {
            return;
        }

        // 得到挨打的怒气
        AddPower(beAttackPower, GainPowerType.behit, -1);

        if (shield > 0)
        {
            // Example: shield 30 and damage 50 leave shield −20 and 20 damage to life, while
            // damage 10 leaves shield 20 and 0 damage shown as absorbed. At 0 or below, the shield
            // buffs are released.
            shield -= damageInfo.damage;
            if (shield <=0 )
            {
                ReleaseShieldEffect();
            }
            if (shield >= 0)
            {
                damageInfo.damage = 0;
                damageInfo.text = "吸收伤害";
            }
            else
            {
                damageInfo.damage = shield * -1;
            }
        }
        
        life -= damageInfo.damage;
        if (heroLifeCom != null)
        {
            heroLifeCom.CallScorpioScriptFunction("UpdateLife", life, maxLife);
            heroLifeCom.CallScorpioScriptFunction("ShowFlyTextByInfo", damageInfo.flyType.ToString(), damageInfo.text, damageInfo.damage, damageInfo.crit);
        }

        // Dead runs once, and the dead flag it sets stops later hits.
        if (life <= 0 && !dead)
        {
            Dead();
        }

        if (type == "Friend")
        {
            GameObject battleUIGO = Singleton<UIManager>.Instance.GetUI("BattleUI");
            if (battleUIGO != null)
            {
                ScriptComponent scriptCom = battleUIGO.GetComponent<ScriptComponent>();
                scriptCom.CallScorpioScriptFunction("UpdateHeroHP", id, life, maxLife);
            }
        }
    }

    /// <summary>
    /// Releases every buff whose "effectType" is Shield, walking backwards in case releasing
    /// removes it from the list.
    /// </summary>
    public void ReleaseShieldEffect()
    {
        for (int i = buffList.Count - 1; i >= 0; i--)
        {
            int buffId = buffList[i].buffId;

            int buffType = Singleton<StaticDataManager>.Instance.GetInt("Buff", buffId, "effectType");
            if (buffType == (int)BuffType.Shield)
            {
                buffList[i].Release();
            }
        }
    }

    /// <summary>
    /// Ignored after the fight and for gains from the power skill itself, and clamped to
    /// 0..maxPower. Reaching 100 calls SelectSkill, which switches to the power skill only if no
    /// skill is selected at that moment.
    /// </summary>
    public void AddPower(float p, GainPowerType fromType, int skillId)
    {
        if (SceneSingleton<FightManager>.Instance.fightOver || SceneSingleton<FightManager>.Instance.endlessFightOver)
        {
            return;
        }
        if (skillId == powerSkill)
        {
            return;
        }
        power += p;
        power = Mathf.Clamp(power, 0, maxPower);
        if (type == "Friend")
        {
            GameObject battleUIGO = Singleton<UIManager>.Instance.GetUI("BattleUI");
            if (battleUIGO != null)
            {
                ScriptComponent scriptCom = battleUIGO.GetComponent<ScriptComponent>();
                scriptCom.CallScorpioScriptFunction("UpdateHeroPower", id, power, maxPower);
            }
        }
        if (power >= 100)
        {
            SelectSkill();
        }
    }

    /// <summary>
    /// Clamped at 0; friends update BattleUI.
    /// </summary>
    public void ReducePower(float p)
    {
        if (SceneSingleton<FightManager>.Instance.fightOver || SceneSingleton<FightManager>.Instance.endlessFightOver)
        {
            return;
        }

        power -= p;
        power = Mathf.Clamp(power, 0, maxPower);
        if (type == "Friend")
        {
            GameObject battleUIGO = Singleton<UIManager>.Instance.GetUI("BattleUI");
            if (battleUIGO != null)
            {
                ScriptComponent scriptCom = battleUIGO.GetComponent<ScriptComponent>();
                scriptCom.CallScorpioScriptFunction("UpdateHeroPower", id, power, maxPower);
            }
        }
    }

    /// <summary>
    /// Brings back dead units of this unit's type from FightManager.deadEntities in list order,
    /// skipping those already in a live list: one when single, otherwise all. A single revive sets
    /// life from the script GetRevivePercent(skillLv, hp). A group revive gives full hp and a
    /// reviveTime of existTime. Returns null when nobody was revived.
    /// </summary>
    private List<Entity> Revive(bool single, float existTime, int skillLv)
    {
        List<Entity> retList = new List<Entity>();
        List<Entity> deadList = SceneSingleton<FightManager>.Instance.deadEntities;
        int count = single ? 1 : deadList.Count;

        int num = 0;
        for (int i = 0; i < deadList.Count; i++)
        {
            if (num < count)
            {
                Entity deadHero = deadList[i];

                if (deadHero.type != this.type)
                {
                    continue;
                }
                if (deadHero.type == "Friend")
                {
                    if (SceneSingleton<FightManager>.Instance.liveFriends.Contains(deadHero))
                    {
                        continue;
                    }
                    SceneSingleton<FightManager>.Instance.liveFriends.Add(deadHero);
                }
                else
                {
                    if (SceneSingleton<FightManager>.Instance.liveEnemies.Contains(deadHero))
                    {
                        continue;
                    }
                    SceneSingleton<FightManager>.Instance.liveEnemies.Add(deadHero);
                }

                deadHero.revived = true;
                deadHero.reviveTime = existTime;

                // Stops the pending DestroySelf and reactivates the object.
                deadHero.CancelInvoke("DestroySelf");
                deadHero.gameObject.SetActive(true);

                int h = Convert.ToInt32(deadHero.fightInfo.TryGet("hp"));

                if (single)
                {
                    ScriptTable scriptTable = Singleton<ResManager>.Instance.GetStaticScript("ScriptCalculation");
                    ScriptObject[] scriptObjectArray = new ScriptObject[2];
                    scriptObjectArray[0] = scriptTable.Script.CreateObject(skillLv);
                    scriptObjectArray[1] = scriptTable.Script.CreateObject(h);
                    object o = scriptTable.GetValue("GetRevivePercent").Call(scriptObjectArray);
                    string percent = o.ToString();

                    deadHero.life = Convert.ToSingle(percent);
                }
                else
                {
                    deadHero.life = h;
                }

                deadHero.dead = false;
                deadHero.SetState("Move");

                retList.Add(deadHero);

                num++;
            }
        }
        if (retList.Count == 0)
        {
            return null;
        }
        return retList;
    }

    /// <summary>
    /// Marks the unit dead, zeroes power (ReducePower pushes the 0 to BattleUI), plays the death
    /// animation and releases all buffs without running BuffOver. Its summon dies, and its parent
    /// forgets it.
    /// </summary>
    private void Dead(bool enterFightManager = true)
    {
        power = 0;
        mainTarget = null;
        dead = true;
        ReducePower(100);
        SetState("Dead");
        float ani = entityAni.DoAnimationOnce("Dead");

        for (int i = 0; i < buffList.Count; i++)
        {
            buffList[i].DeadRelease();
        }
        buffList.Clear();
        // With enterFightManager false, the object hides right after the animation instead of 2 s
        // later.
        if (enterFightManager)
            Invoke("DestroySelf", ani + 2);
        else
            Invoke("DestroySelf", ani);
        if (childEntity != null)
        {
            childEntity.SetDead();
            childEntity = null;
        }

        if (parentEntity != null)
        {
            parentEntity.ClearParentsChild();
        }

        // 如果在战斗场景中死亡
        if (type != "FriendChild" && type != "EnemyChild" && enterFightManager)
        {
            // Main units dying in battle are handed to FightManager.HeroDead. Summons, and any
            // unit killed through SetDead, only leave liveFriends, which for enemy-side units was
            // taken from FightManager.liveEnemies.
            SceneSingleton<FightManager>.Instance.HeroDead(this);
        }
            // 在计算战斗过程中死亡
        else
        {
            if (liveFriends.Contains(this))
            {
                liveFriends.Remove(this);
            }
        }
    }

    /// <summary>
    /// The skill id is passed on, so kills made with the power skill give no power.
    /// </summary>
    public void KillAnEnemy(Entity enemyBeKilled, int useSkill)
    {
        AddPower(killGainPower, GainPowerType.killOther, useSkill);
    }

    /// <summary>
    /// Setting the current state again does nothing, so the animation is synced only on a change.
    /// </summary>
    public void SetState(string s)
    {
        if (s == state)
        {
            return;
        }
        state = s;
        entityAni.SyncState(state);
    }

    public void AddTail(Entity h)
    {
        if (!tailList.Contains(h))
        {
            tailList.Add(h);
        }
    }

    /// <summary>
    /// A unit removed as a tail is also dropped as this unit's main target.
    /// </summary>
    public void RemoveTail(Entity h)
    {
        if (tailList.Contains(h))
        {
            tailList.Remove(h);
        }
        if (mainTarget == h)
        {
            mainTarget = null;
        }
    }

    /// <summary>
    /// Keeps a live target. Otherwise the first result of GetSkillTarget becomes mainTarget and the
    /// whole list becomes the skill's target list.
    /// </summary>
    private void SwitchTarget()
    {
        if (mainTarget != null)
        {
            return;
        }
        curTargetList = GetSkillTarget(curSkillId);
        if (curTargetList.Count != 0)
        {
            mainTarget = curTargetList[0];
        }
    }

    /// <summary>
    /// With no target the unit goes to Normal. A dead target drops both the target and the skill,
    /// so a new skill is chosen next frame.
    /// </summary>
    private void CheckTarget()
    {
        if (mainTarget == null)
        {
            SetState("Normal");
            return;
        }
        if (mainTarget.dead)
        {
            curSkillId = 0;
            mainTarget = null;
            return;
        }
    }

    /// <summary>
    /// Runs only when no skill is selected. It picks the next skillQueue entry, wrapping to the
    /// start, but a main unit with at least 100 power and a power skill takes the power skill
    /// instead, and the index still advances. E.g. with queue [A, B] and index 1, B is picked and
    /// the index becomes 2, which wraps to 0 next time.
    /// </summary>
    private void SelectSkill()
    {
        if (state == "Ready")
        {
            return;
        }
        if (curSkillId != 0)
        {
            return;
        }
        if (skillQueue.Count == 0)
        {
            return;
        }
        if (curSkillIndex >= skillQueue.Count)
        {
            curSkillIndex = 0;
        }

        curSkillId = skillQueue[curSkillIndex];
        curSkillIndex++;
        if (power >= 100 && powerSkill != 0 && type != "FriendChild" && type != "EnemyChild")
        {
            curSkillId = powerSkill;
        }

        curRange = Singleton<StaticDataManager>.Instance.GetFloat("Skill", curSkillId, "skillRange");
        mainTarget = null;
        curTargetList.Clear();
    }

    // 击飞、推飞
    public void ShoveAway(Vector3 dir, float dist, float speed)
    {
        // The destination is clamped to the field: x in −5..5 and z in 7..35. Since z is at least
        // 7, it never equals the "no shove" value Vector3.zero.
        shovePosition = transform.position + Vector3.Normalize(dir)*dist;
        shovePosition.x = Mathf.Clamp(shovePosition.x, -5, 5);
        shovePosition.z = Mathf.Clamp(shovePosition.z, 7, 35);
        shoveSpeed = speed;
    }

    bool CheckShove()
    {
        return shovePosition != Vector3.zero;
    }

    /// <summary>
    /// Snaps to the destination once within 20 × deltaTime (0.4 units at 0.02 s frames), and
    /// otherwise moves at shoveSpeed. True tells Update to stop for this frame.
    /// </summary>
    bool UpdateShove()
    {
        if (shovePosition == Vector3.zero)
        {
            return false;
        }

        if (Vector3.Distance(shovePosition, transform.position) <= Time.deltaTime*20)
        {
            transform.position = shovePosition;
            shovePosition = Vector3.zero;
            return false;
        }
        Vector3 pos = Vector3.Normalize(shovePosition - transform.position);
        transform.position += pos * shoveSpeed * Time.deltaTime;

        return true;
    }

    /// <summary>
    /// Returns the nearest enemy closer than 999 units, skipping this unit and enemies whose tail
    /// count exceeds maxTargetCount, or null if there is none.
    /// </summary>
    private Entity NearestAvailableEnemy()
    {
        float f = 999;
        Entity e = null;
        for (int i = 0; i < liveEnemies.Count; i++)
        {
            Entity el = liveEnemies[i];
            if (el == this)
            {
                continue;
            }
            if (el.tailList.Count > SceneSingleton<FightManager>.Instance.maxTargetCount)
            {
                continue;
            }
            Vector3 p = transform.position;
            Vector3 r = el.transform.position;
            if (f > Vector3.Distance(p, r))
            {
                f = Vector3.Distance(p, r);
                e = el;
            }
        }
        return e;
    }

    /// <summary>
    /// The same search without the tail limit.
    /// </summary>
    private Entity NearestEnemy()
    {
        float f = 999;
        Entity e = null;
        for (int i = 0; i < liveEnemies.Count; i++)
        {
            Entity el = liveEnemies[i];
            if (el == this)
            {
                continue;
            }
            Vector3 p = transform.position;
            Vector3 r = el.transform.position;
            if (f > Vector3.Distance(p, r))
            {
                f = Vector3.Distance(p, r);
                e = el;
            }
        }
        return e;
    }

    /// <summary>
    /// The March state makes Update idle.
    /// </summary>
    public void IsMarchHero(JsonObject info)
    {
        SetState("March");
        marchInfo = info;
    }

    /// <summary>
    /// Dies without FightManager.HeroDead and with the shorter hide delay, and removes the head bar
    /// at once.
    /// </summary>
    public void SetDead()
    {
        Dead(false);

        if (heroLifeCom != null)
        {
            Destroy(heroLifeCom.gameObject);
            heroLifeCom = null;
        }
    }

    /// <summary>
    /// Same steps as SetDead.
    /// </summary>
    public void RemoveRevivedHero()
    {
        Dead(false);

        if (heroLifeCom != null)
        {
            Destroy(heroLifeCom.gameObject);
            heroLifeCom = null;
        }
    }

    public void HideHpBar()
    {
        if (heroLifeCom != null)
        {
            heroLifeCom.gameObject.SetActive(false);
        }
    }

    public void UsePassiveSkill()
    {
        // Casts every skill of table type 2 with level above 0 once, using GetSkillTarget. A skill
        // that finds no target is passed over.
        List<JsonObject> skillList = (List<JsonObject>)fightInfo.TryGet("skillMsg");
        // "skillMsg" must hold a List<JsonObject>. The local skillList hides the field of the same
        // name.
        if (skillList == null)
        {
            return;
        }

        // 用被动技能
        for (int i = 0; i < skillList.Count; i++)
        {
            int skillId = Convert.ToInt32(skillList[i].TryGet("skillId"));
            int skillLv = Convert.ToInt32(skillList[i].TryGet("lv"));

            if (skillLv > 0)
            {
                // "type" here is a different column from the "specialType" that ProcessSkill uses.
                int skillType = Singleton<StaticDataManager>.Instance.GetInt("Skill", skillId, "type");

                if (skillType != 2)
                {
                    continue;
                }

                List<Entity> targetList = GetSkillTarget(skillId);
                if (targetList.Count == 0)
                    continue;
                entitySkill.UseSkill(skillId, targetList[0], targetList);
            }
        }
    }

    public void SetParentEntity(Entity ent)
    {
        parentEntity = ent;
    }

    /// <summary>
    /// Clears the reference only and leaves the summon itself untouched. The summon's Dead calls
    /// this so this unit can summon again.
    /// </summary>
    public void ClearParentsChild()
    {
        if (childEntity != null)
        {
            childEntity = null;
        }
    }
}
