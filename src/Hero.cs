using System;
using System.Collections.Generic;
using SimpleJson;

/// <summary>
/// Hero stats come from fight info or the Ship table, depending on which keys the fight info has.
/// </summary>
public class Hero : Entity
{
	public override void Init(JsonObject info)
	{
		this.fightInfo = info;
		this.entityType = "Hero";
		this.type = info.TryGet("type").ToString();
		this.id = Convert.ToInt32(info.TryGet("shipId"));
		this.name = this.id.ToString();
		this.InitAttribute();
		this.ChooseFriendsAndEnemies();
		base.Init(info);
	}

	protected override void InitAttribute()
	{
		// Summons take armor and attack from the fight info, and the other stats from the Ship
		// table.
		if (this.fightInfo.ContainsKey("summon"))
		{
			this.curAttr.armor = float.Parse(this.fightInfo.TryGet("armor").ToString());
			this.curAttr.attack = float.Parse(this.fightInfo.TryGet("attack").ToString());
			this.curAttr.atkSpeed = (float)Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Ship",
				this.id,
				"attackSpeed"
			});
			this.curAttr.crit = (float)Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Ship",
				this.id,
				"crit"
			});
			this.curAttr.precision = (float)Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Ship",
				this.id,
				"precision"
			});
			this.curAttr.dodge = (float)Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Ship",
				this.id,
				"dodge"
			});
		}
		else if (this.fightInfo.ContainsKey("armor"))
		{
			// The server sends final rates. Each rate is set after its stat so it replaces the
			// value the setter worked out.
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
			this.curAttr.armor = (float)Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Ship",
				this.id,
				"armor"
			});
			this.curAttr.attack = (float)Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Ship",
				this.id,
				"attack"
			});
			this.curAttr.atkSpeed = (float)Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Ship",
				this.id,
				"attackSpeed"
			});
			this.curAttr.crit = (float)Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Ship",
				this.id,
				"crit"
			});
			this.curAttr.precision = (float)Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Ship",
				this.id,
				"precision"
			});
			this.curAttr.dodge = (float)Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Ship",
				this.id,
				"dodge"
			});
		}
		this.range = (float)Singleton<StaticDataManager>.Instance.GetInt(new object[]
		{
			"Ship",
			this.id,
			"range"
		});
		this.attackPower = (float)Singleton<StaticDataManager>.Instance.GetInt(new object[]
		{
			"Ship",
			this.id,
			"attackPower"
		});
		this.beAttackPower = (float)Singleton<StaticDataManager>.Instance.GetInt(new object[]
		{
			"Ship",
			this.id,
			"beAttackPower"
		});
		this.maxPower = (float)Singleton<StaticDataManager>.Instance.GetInt(new object[]
		{
			"Ship",
			this.id,
			"maxPower"
		});
		this.killGainPower = (float)Singleton<StaticDataManager>.Instance.GetInt(new object[]
		{
			"Ship",
			this.id,
			"killGainPower"
		});
		// Maps skill id to level. A skill missing from it counts as level 0, or not learned.
		Dictionary<int, int> dictionary = new Dictionary<int, int>();
		if (this.type == "FriendChild" || this.type == "EnemyChild" || this.fightInfo.ContainsKey("isfake"))
		{
			string @string = Singleton<StaticDataManager>.Instance.GetString(new object[]
			{
				"Ship",
				this.id,
				"skillsorder"
			});
			// skillsorder is a string of digits. 'a' is skipped, 0 means key "skills", and n means
			// "skillsn". Child or fake units get every listed skill at level 1.
			for (int i = 0; i < @string.Length; i++)
			{
				if (@string[i] != 'a')
				{
					int num = Convert.ToInt32(@string[i].ToString());
					string key = "skills" + ((num != 0) ? num.ToString() : string.Empty);
					int int2 = Singleton<StaticDataManager>.Instance.GetInt(new object[]
					{
						"Ship",
						this.id,
						key
					});
					dictionary[int2] = 1;
				}
			}
		}
		else
		{
			// Throws if the fight info has no skillMsg list.
			List<JsonObject> list = (List<JsonObject>)this.fightInfo.TryGet("skillMsg");
			for (int j = 0; j < list.Count; j++)
			{
				int num2 = Convert.ToInt32(list[j].TryGet("skillId"));
				int value = Convert.ToInt32(list[j].TryGet("lv"));
				dictionary[num2] = value;
			}
		}
		this.speed = Singleton<StaticDataManager>.Instance.GetFloat(new object[]
		{
			"Ship",
			this.id,
			"speed"
		});
		string[] array = Singleton<StaticDataManager>.Instance.GetString(new object[]
		{
			"Ship",
			this.id,
			"skillEffect"
		}).Split(new char[]
		{
			'$'
		});
		// Always five slots, matched by position to the '$'-split skillEffect. Fewer than five
		// parts throws.
		for (int k = 0; k < 5; k++)
		{
			string key2 = "skills" + ((k != 0) ? k.ToString() : string.Empty);
			int int3 = Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Ship",
				this.id,
				key2
			});
			int int4 = Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Skill",
				int3,
				"specialType"
			});
			int int5 = Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"Skill",
				int3,
				"type"
			});
			EntitySkillInfo item;
			item.skillId = int3;
			item.skillLv = ((!dictionary.ContainsKey(int3)) ? 0 : dictionary[int3]);
			// Passive skills (specialType 1 or type 2) start at battle start only if learned.
			if (int4 == 1 || int5 == 2)
			{
				if (item.skillLv != 0)
				{
					this.startSkills.Add(int3);
				}
			}
			this.skillList.Add(item);
			this.skillEffectIndexList.Add(Convert.ToInt32(array[k]));
		}
		// Slot 0 is the normal attack and slot 1 is the power skill.
		this.normalSkill = this.skillList[0].skillId;
		this.powerSkill = this.skillList[1].skillId;
		string string2 = Singleton<StaticDataManager>.Instance.GetString(new object[]
		{
			"Ship",
			this.id,
			"skillsorder"
		});
		for (int l = 0; l < string2.Length; l++)
		{
			if (string2[l] != 'a')
			{
				int num3 = Convert.ToInt32(string2[l].ToString());
				string key3 = "skills" + ((num3 != 0) ? num3.ToString() : string.Empty);
				int num4 = Singleton<StaticDataManager>.Instance.GetInt(new object[]
				{
					"Ship",
					this.id,
					key3
				});
				// An unlearned skill in the order is replaced by the normal attack, so the queue
				// length always matches the order.
				if (!dictionary.ContainsKey(num4))
				{
					num4 = this.normalSkill;
				}
				this.skillQueue.Add(num4);
			}
		}
		this.curRange = Singleton<StaticDataManager>.Instance.GetFloat(new object[]
		{
			"Skill",
			this.normalSkill,
			"skillRange"
		});
		// The base class setup runs last because it may rely on the fields set here.
		base.InitAttribute();
	}
}
