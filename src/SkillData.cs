using UnityEngine;

/// <summary>
/// Plain data copy of a skill's effect settings, filled by SkillInfo.CopyTo. The three-slot arrays
/// must keep at least as many slots as SkillInfo's arrays, or the copy throws.
/// </summary>
public class SkillData {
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
	public float[] fireEffectDelay = new float[3];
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
	public string catchTargets = "Model";
	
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
	public float[] hitEffectDelay = new float[3];
}
