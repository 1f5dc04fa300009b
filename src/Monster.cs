/*
 * Builds a monster from the Monster and Skill tables by id. Unlike a hero, it reads only type and
 * shipId from the JSON. Most combat stats are scaled by the fight's instancePowerCoefficient. The
 * skill list, start skills and queue follow the same five-slot layout heroes use.
 */
using System;
using SimpleJson;

public class Monster : Entity
{
	public override void Init(JsonObject info)
	{
		this.entityType = "Monster";
		this.type = info.TryGet("type").ToString();
		this.id = Convert.ToInt32(info.TryGet("shipId"));
		this.name = this.id.ToString();
		this.InitAttribute();
		this.ChooseFriendsAndEnemies();
		base.Init(info);
	}

	protected override void InitAttribute()
	{
		// The coefficient scales armor, attack, crit, precision and dodge but not attack speed.
		// For example, _ap 200 with coefficient 1.5 gives attack 300, and the setters compute
		// rates from the scaled values.
		float instancePowerCoefficient = SceneSingleton<FightManager>.Instance.instancePowerCoefficient;
		this.curAttr.armor = Singleton<StaticDataManager>.Instance.GetInt(new object[]
		{
			"Monster",
			this.id,
			"_armor"
		}) * instancePowerCoefficient;
		this.curAttr.attack = Singleton<StaticDataManager>.Instance.GetInt(new object[]
		{
			"Monster",
			this.id,
			"_ap"
		}) * instancePowerCoefficient;
		this.curAttr.atkSpeed = Singleton<StaticDataManager>.Instance.GetInt(new object[]
		{
			"Monster",
			this.id,
			"_attackSpeed"
		});
		this.curAttr.crit = Singleton<StaticDataManager>.Instance.GetInt(new object[]
		{
			"Monster",
			this.id,
			"_attackCrit"
		}) * instancePowerCoefficient;
		this.curAttr.precision = Singleton<StaticDataManager>.Instance.GetInt(new object[]
		{
			"Monster",
			this.id,
			"_accuracy"
		}) * instancePowerCoefficient;
		this.curAttr.dodge = Singleton<StaticDataManager>.Instance.GetInt(new object[]
		{
			"Monster",
			this.id,
			"_avoid"
		}) * instancePowerCoefficient;
		this.range = Singleton<StaticDataManager>.Instance.GetFloat(new object[]
		{
			"Monster",
			this.id,
			"_attackDistance"
		});
		this.attackPower = Singleton<StaticDataManager>.Instance.GetInt(new object[]
		{
			"Monster",
			this.id,
			"attackPower"
		});
		this.beAttackPower = Singleton<StaticDataManager>.Instance.GetInt(new object[]
		{
			"Monster",
			this.id,
			"beAttackPower"
		});
		// maxPower is fixed at 100 and killGainPower at 0 rather than read from the table.
		this.maxPower = 100f;
		this.killGainPower = 0f;
		this.speed = Singleton<StaticDataManager>.Instance.GetFloat(new object[]
		{
			"Monster",
			this.id,
			"speed"
		});
		string skillsOrder = Singleton<StaticDataManager>.Instance.GetString(new object[]
		{
			"Monster",
			this.id,
			"skillsorder"
		});
		for (int i = 0; i < skillsOrder.Length; i++)
		{
			if (skillsOrder[i] != 'a')
			{
				int slot = Convert.ToInt32(skillsOrder[i].ToString());
				string key = "skills" + ((slot != 0) ? slot.ToString() : string.Empty);
				int skillId = Singleton<StaticDataManager>.Instance.GetInt(new object[]
				{
					"Monster",
					this.id,
					key
				});
				// A slot whose id is 0 is left out of the queue, not replaced, and the queue is
				// built before skillList.
				if (skillId != 0)
				{
					this.skillQueue.Add(skillId);
				}
			}
		}
		string[] skillEffects = Singleton<StaticDataManager>.Instance.GetString(new object[]
		{
			"Monster",
			this.id,
			"skillEffect"
		}).Split(new char[]
		{
			'$'
		});
		for (int j = 0; j < 5; j++)
		{
			string key = "skills" + ((j != 0) ? j.ToString() : string.Empty);
			int skillId = Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Monster",
				this.id,
				key
			});
			int specialType = Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Skill",
				skillId,
				"specialType"
			});
			int skillType = Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Skill",
				skillId,
				"type"
			});
			// Slot 0 is always level 1. Other slots read a column named after the slot plus "Lv",
			// such as skills2Lv.
			int skillLv = (j != 0) ? Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Monster",
				this.id,
				key + "Lv"
			}) : 1;
			// Unlike heroes, start skills are added whatever their level.
			if (specialType == 1 || skillType == 2)
			{
				this.startSkills.Add(skillId);
			}
			EntitySkillInfo item;
			item.skillId = skillId;
			item.skillLv = skillLv;
			this.skillList.Add(item);
			this.skillEffectIndexList.Add(Convert.ToInt32(skillEffects[j]));
		}
		this.normalSkill = this.skillList[0].skillId;
		this.powerSkill = this.skillList[1].skillId;
		// range comes from _attackDistance, while curRange comes from the normal skill's
		// skillRange.
		this.curRange = Singleton<StaticDataManager>.Instance.GetFloat(new object[]
		{
			"Skill",
			this.normalSkill,
			"skillRange"
		});
		base.InitAttribute();
	}
}
