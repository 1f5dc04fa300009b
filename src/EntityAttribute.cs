/// <summary>
/// Holds a unit's combat stats. Setting a base stat (armor, atkSpeed, crit, precision or dodge)
/// also recomputes its derived rate from a GameParams constant read at that moment. A rate can
/// still be written directly, and a direct write after the setter wins.
/// </summary>
public class EntityAttribute
{
	public float Armor;

	public float ignoreDamageRate;

	public float attack;

	private float AtkSpeed;

	public float atkRate;

	private float Crit;

	public float critRate;

	private float Precision;

	public float precisionRate;

	private float Dodge;

	public float dodgeRate;

	public float ignoreDamagePer;

	public float armor
	{
		get
		{
			return this.Armor;
		}
		set
		{
			this.Armor = value;
			int reducedParams = Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"GameParams",
				"ReducedParams"
			});
			// This is a fraction, not a percent: armor 100 with ReducedParams 300 gives 100 / 400
			// = 0.25.
			this.ignoreDamageRate = this.Armor / (this.Armor + reducedParams);
		}
	}

	public float atkSpeed
	{
		get
		{
			return this.AtkSpeed;
		}
		set
		{
			this.AtkSpeed = value;
			int attackSpeedNum = Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"GameParams",
				"attackSpeedNum"
			});
			int intervalNum = Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"GameParams",
				"intervalNum"
			});
			// Higher speed shortens the interval: intervalNum 2000, attackSpeedNum 100 and
			// atkSpeed 100 give 2000 / 2 = 1000.
			this.atkRate = intervalNum / (1f + this.AtkSpeed / attackSpeedNum);
		}
	}

	public float crit
	{
		get
		{
			return this.Crit;
		}
		set
		{
			this.Crit = value;
			int critNum = Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"GameParams",
				"critNum"
			});
			// This is a percent: crit 50 with critNum 150 gives 50 / 200 × 100 = 25. Precision and
			// dodge use the same formula with their own constants.
			this.critRate = this.Crit / (this.Crit + critNum) * 100f;
		}
	}

	public float precision
	{
		get
		{
			return this.Precision;
		}
		set
		{
			this.Precision = value;
			int precisionNum = Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"GameParams",
				"precisionNum"
			});
			this.precisionRate = this.Precision / (this.Precision + precisionNum) * 100f;
		}
	}

	public float dodge
	{
		get
		{
			return this.Dodge;
		}
		set
		{
			this.Dodge = value;
			int dodgeNum = Singleton<StaticDataManager>.Instance.GetInt(new object[]
			{
				"GameParams",
				"dodgeNum"
			});
			this.dodgeRate = this.Dodge / (this.Dodge + dodgeNum) * 100f;
		}
	}

	public void CopyTo(EntityAttribute attr)
	{
		// Each setter runs first and recomputes the target's rate, then the explicit rate copy
		// overwrites it, so the target ends with the source's rates. ignoreDamageRate comes only
		// from the armor setter.
		attr.armor = this.armor;
		attr.attack = this.attack;
		attr.atkSpeed = this.atkSpeed;
		attr.atkRate = this.atkRate;
		attr.crit = this.crit;
		attr.critRate = this.critRate;
		attr.precision = this.precision;
		attr.precisionRate = this.precisionRate;
		attr.dodge = this.dodge;
		attr.dodgeRate = this.dodgeRate;
	}
}
