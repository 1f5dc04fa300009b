/*
 * Builds a hero from its fight JSON and the Ship and Skill tables. Init stores the JSON first
 * because InitAttribute reads it, then fills in stats, a five-entry skillList with levels, start
 * skills, the skill queue and attack range before the base class finishes. Base stats come from
 * one of three sources, chosen by which keys the JSON holds. Range, power values, speed and skill
 * ids always come from the Ship table.
 */
using System;
using System.Collections.Generic;
using SimpleJson;

public class Hero : Entity
{
	public override void Init(JsonObject info)
	{
		// Must be set before InitAttribute, which reads it.
		this.fightInfo = info;
		this.entityType = "Hero";
		this.type = info.TryGet("type").ToString();
		this.id = Convert.ToInt32(info.TryGet("shipId"));
		// The name is the ship id as text, and lookups keyed on the entity name, such as
		// SkillSound's Ship row check, depend on it.
		this.name = this.id.ToString();
		this.InitAttribute();
		this.ChooseFriendsAndEnemies();
		// The base Init runs last, after stats and sides are set.
		base.Init(info);
	}

	protected override void InitAttribute()
	{
		// A summon takes armor and attack from the JSON and its other base stats from the Ship
		// table, and the setters derive the rates.
		if (this.fightInfo.ContainsKey("summon"))
		{
			this.curAttr.armor = float.Parse(this.fightInfo.TryGet("armor").ToString());
			this.curAttr.attack = float.Parse(this.fightInfo.TryGet("attack").ToString());
			this.curAttr.atkSpeed = Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Ship",
				this.id,
				"attackSpeed"
			});
			this.curAttr.crit = Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Ship",
				this.id,
				"crit"
			});
			this.curAttr.precision = Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Ship",
				this.id,
				"precision"
			});
			this.curAttr.dodge = Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Ship",
				this.id,
				"dodge"
			});
		}
		else if (this.fightInfo.ContainsKey("armor"))
		{
			// Full stats come from the JSON. Each rate is assigned after its base stat, so the
			// sent rate replaces the one the setter computed, and reordering these lines would
			// change the result.
			this.quality = Convert.ToInt32(this.fightInfo.TryGet("quality"));
			this.curAttr.armor = float.Parse(this.fightInfo.TryGet("armor").ToString());
			this.curAttr.attack = float.Parse(this.fightInfo.TryGet("attack").ToString());
			this.curAttr.atkSpeed = float.Parse(this.fightInfo.TryGet("atkSpeed").ToString());
			this.curAttr.atkRate = float.Parse(this.fightInfo.TryGet("attackInterval").ToString());
			this.curAttr.crit = float.Parse(this.fightInfo.TryGet("crit").ToString());
			this.curAttr.critRate = float.Parse(this.fightInfo.TryGet("critRate").ToString());
			this.curAttr.precision = float.Parse(this.fightInfo.TryGet("precision").ToString());
			this.curAttr.precisionRate = float.Parse(this.fightInfo.TryGet("hitRate").ToString());
			this.curAttr.dodge = float.Parse(this.fightInfo.TryGet("dodge").ToString());
			this.curAttr.dodgeRate = float.Parse(this.fightInfo.TryGet("avoidRate").ToString());
		}
		else
		{
			// When the JSON has no stats, every base stat comes from the Ship table.
			this.curAttr.armor = Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Ship",
				this.id,
				"armor"
			});
			this.curAttr.attack = Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Ship",
				this.id,
				"attack"
			});
			this.curAttr.atkSpeed = Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Ship",
				this.id,
				"attackSpeed"
			});
			this.curAttr.crit = Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Ship",
				this.id,
				"crit"
			});
			this.curAttr.precision = Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Ship",
				this.id,
				"precision"
			});
			this.curAttr.dodge = Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Ship",
				this.id,
				"dodge"
			});
		}
		this.range = Singleton<StaticDataManager>.Instance.GetInt(new object[]
		{
			"Ship",
			this.id,
			"range"
		});
		this.attackPower = Singleton<StaticDataManager>.Instance.GetInt(new object[]
		{
			"Ship",
			this.id,
			"attackPower"
		});
		this.beAttackPower = Singleton<StaticDataManager>.Instance.GetInt(new object[]
		{
			"Ship",
			this.id,
			"beAttackPower"
		});
		this.maxPower = Singleton<StaticDataManager>.Instance.GetInt(new object[]
		{
			"Ship",
			this.id,
			"maxPower"
		});
		this.killGainPower = Singleton<StaticDataManager>.Instance.GetInt(new object[]
		{
			"Ship",
			this.id,
			"killGainPower"
		});
		Dictionary<int, int> skillLevels = new Dictionary<int, int>();
		// Child units and fake entries learn each skill named in skillsorder at level 1. Other
		// heroes take ids and levels from skillMsg, and if an id repeats, its last level wins.
		if (this.type == "FriendChild" || this.type == "EnemyChild" || this.fightInfo.ContainsKey("isfake"))
		{
			string order = Singleton<StaticDataManager>.Instance.GetString(new object[]
			{
				"Ship",
				this.id,
				"skillsorder"
			});
			for (int i = 0; i < order.Length; i++)
			{
				// skillsorder has one character per queued skill. An 'a' is skipped, and a digit n
				// names column "skills" for 0 or "skillsN" otherwise, so "0a12" reads skills,
				// skills1 and skills2.
				if (order[i] != 'a')
				{
					int slot = Convert.ToInt32(order[i].ToString());
					string key = "skills" + ((slot != 0) ? slot.ToString() : string.Empty);
					int skillId = Singleton<StaticDataManager>.Instance.GetInt(new object[]
					{
						"Ship",
						this.id,
						key
					});
					skillLevels[skillId] = 1;
				}
			}
		}
		else
		{
			List<JsonObject> skillMsg = (List<JsonObject>)this.fightInfo.TryGet("skillMsg");
			for (int j = 0; j < skillMsg.Count; j++)
			{
				int skillId = Convert.ToInt32(skillMsg[j].TryGet("skillId"));
				int skillLv = Convert.ToInt32(skillMsg[j].TryGet("lv"));
				skillLevels[skillId] = skillLv;
			}
		}
		this.speed = Singleton<StaticDataManager>.Instance.GetFloat(new object[]
		{
			"Ship",
			this.id,
			"speed"
		});
		// Split on '$', entry k is the effect index for slot k, so the string needs at least five
		// parts.
		string[] skillEffects = Singleton<StaticDataManager>.Instance.GetString(new object[]
		{
			"Ship",
			this.id,
			"skillEffect"
		}).Split(new char[]
		{
			'$'
		});
		// Always adds five entries, one for each column from skills to skills4. A skill that isn't
		// learned gets level 0.
		for (int k = 0; k < 5; k++)
		{
			string key = "skills" + ((k != 0) ? k.ToString() : string.Empty);
			int skillId = Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Ship",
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
			EntitySkillInfo item;
			item.skillId = skillId;
			item.skillLv = ((!skillLevels.ContainsKey(skillId)) ? 0 : skillLevels[skillId]);
			// Skills with specialType 1 or type 2 go to startSkills only when learned, that is,
			// when the level is not 0.
			if (specialType == 1 || skillType == 2)
			{
				if (item.skillLv != 0)
				{
					this.startSkills.Add(skillId);
				}
			}
			this.skillList.Add(item);
			this.skillEffectIndexList.Add(Convert.ToInt32(skillEffects[k]));
		}
		// Slot 0 holds the normal skill and slot 1 the power skill.
		this.normalSkill = this.skillList[0].skillId;
		this.powerSkill = this.skillList[1].skillId;
		string skillsOrder = Singleton<StaticDataManager>.Instance.GetString(new object[]
		{
			"Ship",
			this.id,
			"skillsorder"
		});
		for (int l = 0; l < skillsOrder.Length; l++)
		{
			if (skillsOrder[l] != 'a')
			{
				int slot = Convert.ToInt32(skillsOrder[l].ToString());
				string key = "skills" + ((slot != 0) ? slot.ToString() : string.Empty);
				int skillId = Singleton<StaticDataManager>.Instance.GetInt(new object[]
				{
					"Ship",
					this.id,
					key
				});
				// A skill in the order that isn't learned is replaced by the normal skill. With
				// order "012" and skills2 not learned, the queue is skills, skills1, skills.
				if (!skillLevels.ContainsKey(skillId))
				{
					skillId = this.normalSkill;
				}
				this.skillQueue.Add(skillId);
			}
		}
		// curRange comes from the normal skill's skillRange, separately from the Ship range read
		// above.
		this.curRange = Singleton<StaticDataManager>.Instance.GetFloat(new object[]
		{
			"Skill",
			this.normalSkill,
			"skillRange"
		});
		// The base InitAttribute runs only after every field above is filled.
		base.InitAttribute();
	}
}
