/*
 * Connects a unit to SkillManager through five SkillInfo slots kept under a "Skill" child object.
 * Init caches the model and its Animation, a fixed list of clip names and the names of the
 * transforms under the model, then fills the slots from the entity's skillList. The use methods
 * pick a slot, pass it with the caster and targets to SkillManager.UseSkill, and turn the unit
 * toward the target. Some also play the skill's fire sound or return the length of its fire clip.
 * Init must run before any use method, because those methods read entity and the slots Init fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EntitySkill : MonoBehaviour
{
	public SkillInfo[] skillInfos = new SkillInfo[5];

	public GameObject hitTarget;

	public Transform model;

	public EntityAnimation entityAnimation;

	public Animation animation;

	public Entity entity;

	public float DefaultDelay = 0.15f;

	public string[] animationNames;

	public string[] hardPointNames;

	private bool inited;

	private void Start()
	{
	}

	public void Init(Entity ent, EntityAnimation ani)
	{
		if (this.inited)
		{
			return;
		}
		this.model = base.transform.Find("Model");
		this.entity = ent;
		this.entityAnimation = ani;
		this.animation = this.model.GetComponent<Animation>();
		this.GetAnimationNames();
		this.GetHardPointNames();
		this.InitSkillInfo();
	}

	private void Update()
	{
	}

	private void InitSkillInfo()
	{
		// Reuses an existing "Skill" child so slots already set up on the object are kept, and
		// creates the child only when it is absent.
		Transform skillRoot = base.transform.Find("Skill");
		if (skillRoot == null)
		{
			GameObject skillRootObject = new GameObject();
			skillRootObject.name = "Skill";
			skillRootObject.transform.parent = base.transform;
			skillRoot = skillRootObject.transform;
		}
		for (int i = 0; i < this.skillInfos.Length; i++)
		{
			// Each empty slot gets a new child object named after its index, holding a fresh
			// SkillInfo.
			if (this.skillInfos[i] == null)
			{
				GameObject slotObject = new GameObject();
				SkillInfo skillInfo = slotObject.AddComponent<SkillInfo>();
				slotObject.transform.parent = skillRoot;
				this.skillInfos[i] = skillInfo;
				slotObject.name = i.ToString();
			}
			// Ids and levels are copied only when skillList has exactly five entries, matching the
			// five slots. Otherwise each slot keeps its current values.
			if (this.entity.skillList != null && this.entity.skillList.Count == 5)
			{
				this.skillInfos[i].skillId = this.entity.skillList[i].skillId;
				this.skillInfos[i].skillLv = this.entity.skillList[i].skillLv;
			}
			this.skillInfos[i].index = i;
		}
	}

	public void Switch1To2()
	{
		// Swaps only the slot objects. Each SkillInfo keeps its old index value.
		SkillInfo skillInfo = this.skillInfos[1];
		this.skillInfos[1] = this.skillInfos[2];
		this.skillInfos[2] = skillInfo;
	}

	public SkillInfo GetSkillInfo(int skillId)
	{
		// Returns the first slot with this id, or null when none matches.
		for (int i = 0; i < this.skillInfos.Length; i++)
		{
			if (this.skillInfos[i].skillId == skillId)
			{
				return this.skillInfos[i];
			}
		}
		return null;
	}

	private void GetAnimationNames()
	{
		this.animationNames = new string[6];
		this.animationNames[0] = "Idle";
		this.animationNames[1] = "Walk";
		this.animationNames[2] = "Attack";
		this.animationNames[3] = "Dead";
		this.animationNames[4] = "Skill01";
		this.animationNames[5] = "Skill02";
	}

	private void GetHardPointNames()
	{
		List<string> list = new List<string>();
		// GetComponentsInChildren includes the model's own transform and skips inactive children.
		Transform[] componentsInChildren = this.model.GetComponentsInChildren<Transform>();
		foreach (Transform transform in componentsInChildren)
		{
			list.Add(transform.name);
		}
		this.hardPointNames = list.ToArray();
	}

	public void EditorUseSkill(int index, GameObject targetGo)
	{
		SkillInfo skillInfo = this.skillInfos[index];
		Entity mainTarget = targetGo.GetComponent<Entity>();
		List<Entity> list = new List<Entity>();
		list.Add(mainTarget);
		RunSkillEditor editor = GameObject.Find("SkillEditor").GetComponent<RunSkillEditor>();
		// Replaces the one-item list with the editor's chosen targets. mainTarget is still the main
		// target.
		list = editor.GetDests(base.gameObject);
		SceneSingleton<SkillManager>.Instance.UseSkill(skillInfo, this.entity, mainTarget, list, true);
		this.entity.SetTransformDir(targetGo.transform.localPosition - base.transform.localPosition, false);
	}

	public void UseSkill(int skillId, Entity mainTarget, List<Entity> targetList)
	{
		if (mainTarget != null)
		{
			int slot = 0;
			int skillLv = 0;
			// The slot index is the skill's position in skillList. If skillId is not found, slot
			// reaches Count (5), so skillInfos[slot] goes out of range.
			for (int i = 0; i < this.entity.skillList.Count; i++)
			{
				if (this.entity.skillList[i].skillId == skillId)
				{
					skillLv = this.entity.skillList[i].skillLv;
					break;
				}
				slot++;
			}
			// The matched entry's id and level are written into the slot at the same position. For
			// ids [101, 102, 103, 104, 105] and skillId 103, the slot is 2.
			SkillInfo skillInfo = this.skillInfos[slot];
			skillInfo.skillId = skillId;
			skillInfo.skillLv = skillLv;
			skillInfo.index = slot;
			SceneSingleton<SkillManager>.Instance.UseSkill(skillInfo, this.entity, mainTarget, targetList, true);
			this.entity.SetTransformDir(mainTarget.transform.localPosition - base.transform.localPosition, false);
			// Type 1 plays the fire sound of this skill id.
			this.SkillSound(1, skillInfo.skillId);
		}
	}

	public void UseSkillByIndex(int skillIndex, Entity mainTarget, List<Entity> targetList, bool isShow = true)
	{
		SceneSingleton<SkillManager>.Instance.UseSkill(this.skillInfos[skillIndex], this.entity, mainTarget, targetList, isShow);
		this.entity.SetTransformDir(mainTarget.transform.localPosition - base.transform.localPosition, false);
	}

	public void UseSkillByIndex(int skillIndex, Entity mainTarget, Vector3 startPos, Vector3 endPos)
	{
		List<Entity> targetList = new List<Entity>();
		targetList.Add(mainTarget);
		SceneSingleton<SkillManager>.Instance.UseSkill(this.skillInfos[skillIndex], this.entity, mainTarget, targetList, true);
		// Faces along startPos − endPos with the flag set. The other overloads face the target
		// with the flag cleared.
		this.entity.SetTransformDir(startPos - endPos, true);
	}

	public float UseSkillRandom()
	{
		// Range(0, 1000) gives 0 to 999, so the remainder is 0 for 334 of the 1000 values. Those
		// rolls pick slot 1, and the rest pick any slot uniformly, slot 1 included.
		int roll = UnityEngine.Random.Range(0, 1000) % 3;
		int slot = 1;
		if (roll != 0)
		{
			slot = UnityEngine.Random.Range(0, this.skillInfos.Length);
		}
		Debug.Log("skill:" + slot.ToString());
		// The unit targets itself. The returned length is 0 when the fire clip is missing.
		SceneSingleton<SkillManager>.Instance.UseSkill(this.skillInfos[slot], this.entity, this.entity, new List<Entity>
		{
			this.entity
		}, true);
		return this.entityAnimation.GetAnimationLength(this.skillInfos[slot].fireAnim);
	}

	public float UseSkillDisplay(int index)
	{
		SceneSingleton<SkillManager>.Instance.UseSkill(this.skillInfos[index], this.entity, this.entity, new List<Entity>
		{
			this.entity
		}, true);
		return this.entityAnimation.GetAnimationLength(this.skillInfos[index].fireAnim);
	}

	public void SkillSound(int type, int skillId)
	{
		string sound = string.Empty;
		if (type == 0)
		{
			string[] nameParts = this.entity.name.Split('_');
			int shipSkillId = Singleton<StaticDataManager>.Instance.GetInt("Ship", nameParts[1], "skills" + skillId);
			sound = Singleton<StaticDataManager>.Instance.GetString("Skill", shipSkillId, "fireSound");
			Singleton<MusicManager>.Instance.PlayRoar(sound);
		}
		else
		{
			// Other types play the skill's sound only when the entity name is a row of the Ship
			// table.
			object ship = Singleton<StaticDataManager>.Instance.Get("Ship", this.entity.name);
			if (ship != null)
			{
				sound = Singleton<StaticDataManager>.Instance.GetString("Skill", skillId, "fireSound");
				Singleton<MusicManager>.Instance.PlaySound(sound);
			}
		}
	}

	public void ClickSound(string heroId, int index)
	{
		object[] sounds = Singleton<StaticDataManager>.Instance.GetArray("Ship", heroId, "sound1");
		if (sounds.Length > 0)
		{
			// Picks one entry of sound1 at random. The int overload of Range excludes its upper
			// bound, so every index it returns is valid.
			string sound = sounds[UnityEngine.Random.Range(0, sounds.Length)].ToString();
			Singleton<MusicManager>.Instance.PlayCV(sound);
		}
	}
}
