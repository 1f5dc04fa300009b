/*
 * Inspector-edited skill setup. CopyTo writes it into a plain SkillData object. PreLoadRes plays
 * every effect the skill refers to once, briefly and far off, then does the same for the effects
 * of its buffs from the static tables, and finally calls ResManager.BeginLoad.
 */
using UnityEngine;
using SimpleJson;

public class SkillInfo : MonoBehaviour {
	/// <summary>
	/// 技能的ID和当前的等级
	/// </summary>
	public int skillId;
	public int skillLv;
	public int index;
	/// <summary>
	/// 技能开火特效的名字
	/// </summary>
	public string[] firePoints = new string[]{"HP_Attack", "HP_Attack", "HP_Attack"};
	public GameObject[] fireEffects = new GameObject[3];
	public float[] fireEffectDelay = new float[]{0, 0, 0};
	/// <summary>
	/// 技能施法动作的名字
	/// </summary>
	public string fireAnim = "Attack";
	public float fireDelay = 0.2f;
	/// <summary>
	/// 技能飞行的起点类型
	/// </summary>
	public string flyStartPoint = "HP_Attack";

	/// <summary>
	/// 技能飞行的终点类型
	/// </summary>
	public string flyEndPoint = "HP_Body";

	/// <summary>
	/// 技能飞行特效（孢子，导弹，袭击特效）的引用
	/// </summary>
	public GameObject flyEffect;

	/// <summary>
	/// 技能飞行的类型  Track--circle 
	/// </summary>
	public string flyType = "Track";

	/// <summary>
	/// 飞行时候的速度
	/// </summary>

	public float flyAcc = 30f;
	public float flySpeed = 8f;

	/// <summary>
	/// 飞行技能的个数   /// </summary>
	public int flyCount = 1;
	
	/// <summary>
	/// 飞行特效之间的时间
	/// </summary>
	public float flyTimeInterval = 0;
	
	/// <summary>
	/// 命中特效
	/// </summary>
	public GameObject catchEffect;
	
	/// <summary>
	/// 可命中的目标类型   Ground---地面  Model--- 士兵建筑 
	/// </summary>
	public string catchTargets = "Ground";
	
	/// <summary>
	/// 命中时间
	/// </summary>
	public float catchEffectDelay = 0;

	/// <summary>
	/// 技能命中挂点   hp_body---身体中部 hp_top 头顶
	/// </summary>
	public string[] hitPoints = new string[]{"HP_Body", "HP_Body", "HP_Body"};

	/// <summary>
	/// 技能命中时候的特效
	/// </summary>
	public GameObject[] hitEffects = new GameObject[3];
	public float[] hitEffectDelay = new float[]{0, 0, 0};

	/// <summary>
	/// Scalars and effect references are assigned directly. Arrays are copied element by element
	/// into the target's own arrays, and Array.CopyTo throws if any array here has more elements
	/// than SkillData's three.
	/// </summary>
	public void CopyTo(SkillData s)
	{
		s.skillId = this.skillId;
		s.skillLv = this.skillLv;
		s.index = this.index;
		this.firePoints.CopyTo(s.firePoints, 0);
		this.fireEffects.CopyTo(s.fireEffects, 0);
		this.fireEffectDelay.CopyTo(s.fireEffectDelay, 0);
		s.fireAnim = this.fireAnim;
		s.fireDelay = this.fireDelay;
		s.flyStartPoint = this.flyStartPoint;
		s.flyEndPoint = this.flyEndPoint;
		s.flyEffect = this.flyEffect;
		s.flyType = this.flyType;
		s.flySpeed = this.flySpeed;
		s.flyAcc = this.flyAcc;
		s.flyCount = this.flyCount;
		s.flyTimeInterval = this.flyTimeInterval;
		s.catchEffect = this.catchEffect;
		s.catchTargets = this.catchTargets;
		s.catchEffectDelay = this.catchEffectDelay;
		this.hitPoints.CopyTo(s.hitPoints, 0);
		this.hitEffects.CopyTo(s.hitEffects, 0);
		this.hitEffectDelay.CopyTo(s.hitEffectDelay, 0);
	}

	public void PreLoadRes()
	{
		// One parameter object, with a duration of 0.3, is shared by every effect played here.
		JsonObject jobj = new JsonObject();
		jobj.TrySet("duration", 0.3f);
		for (int i = 0; i < fireEffects.Length; i++)
		{
			if (fireEffects[i] != null)
			{
				// Each effect plays at (9999, 9999, 9999), far from the scene, for the short
				// duration set above.
				Effect e = SceneSingleton<EffectManager>.Instance.PlayEffect(fireEffects[i].name, Vector3.one*9999);
				e.SetEffectParams(jobj);
			}
		}
		if (flyEffect != null)
		{
			Effect e = SceneSingleton<EffectManager>.Instance.PlayEffect(flyEffect.name, Vector3.one*9999);
			e.SetEffectParams(jobj);
		}
		if (catchEffect != null)
		{
			Effect e = SceneSingleton<EffectManager>.Instance.PlayEffect(catchEffect.name, Vector3.one*9999);
			e.SetEffectParams(jobj);
		}
		for (int i = 0; i < hitEffects.Length; i++)
		{
			if (hitEffects[i] != null)
			{
				Effect e = SceneSingleton<EffectManager>.Instance.PlayEffect(hitEffects[i].name, Vector3.one*9999);
				e.SetEffectParams(jobj);
			}
		}

		
		string buffs = StaticDataManager.Instance.GetString("Skill", skillId, "buffId");
		// buffId holds buff ids joined by '$'. An empty value counts as 0, and a 0 id ends the list.
		if (buffs == string.Empty) buffs = "0";
		// A buffId of "12$15$0$20" preloads buffs 12 and 15 only.
		string[] strBuffIds = buffs.Split('$');
		for (int i = 0; i < strBuffIds.Length; i++)
		{
			int buffId = System.Convert.ToInt32(strBuffIds[i]);
			// A zero id ends preloading of all later buffs.
			if (buffId == 0) break;
			string effect = StaticDataManager.Instance.GetString("Buff", buffId, "effect");
			// A "0" in a Buff effect column means the buff has no such effect.
			if (effect != "0") 
			{
				Effect e = SceneSingleton<EffectManager>.Instance.PlayEffect(effect, Vector3.one*9999);
				e.SetEffectParams(jobj);
			}
			string intervalEffect = StaticDataManager.Instance.GetString("Buff", buffId, "intervalEffect");
			if (intervalEffect != "0") 
			{
				Effect e = SceneSingleton<EffectManager>.Instance.PlayEffect(intervalEffect, Vector3.one*9999);
				e.SetEffectParams(jobj);
			}
		}

		// Called after all effects and buff effects have been requested.
		ResManager.Instance.BeginLoad(true);
	}
}
