/*
 * Models one timed status effect read from the "Buff" config table. Init loads its lifetime and
 * tick interval, works out how many ticks its effect is split over, and attaches it to the target
 * entity. BuffManager then calls Update each frame, which counts both timers down and calls
 * dest.BuffInterval on each tick. GetBuffResult turns the configured rate and value into a
 * per-tick Damage. StartEffect and BuffEffect play the lasting and per-tick visuals, and Release
 * or DeadRelease tear the buff down.
 */
using UnityEngine;

public class Buff {
	public int			buffId;
	public int          buffLv;
	public Skill		skill;
	public float        lifeTime;
	public float        interval;
	public int          intervalCount;
	public Entity       src;
	public Entity       dest;
	public Effect       continueEffect;
	public int          skillId;

	public bool         limitless;
	int                 ticks;
	
	public Buff() {
	}
	
	public void Init(int id, int lv, Entity srcHero, Entity destHero, Skill s) {
		buffId = id;
        buffLv = lv;
		skill = s;
		skillId = skill.id;
		src = srcHero;
		dest = destHero;

		// Config stores times in milliseconds, and dividing by 1000f gives seconds, so 2500
		// becomes 2.5.
		lifeTime = Singleton<StaticDataManager>.Instance.GetInt("Buff", buffId, "lifeTime") / 1000f;
		interval = Singleton<StaticDataManager>.Instance.GetInt("Buff", buffId, "interval") / 1000f;
		intervalCount = 1;
		// Interval 0 keeps intervalCount at 1. ToInt32 rounds half to even, so 2.5 s over 1 s
		// gives 2 ticks; a limitless (zero) lifetime, or one under half an interval, still gives 1.
		if (interval != 0) {
			intervalCount = System.Math.Max(1, System.Convert.ToInt32(lifeTime / interval));
		}


		// A configured lifetime of zero marks the buff as limitless, and BuffManager does not
		// expire those on lifeTime.
		if (lifeTime == 0) {
			limitless = true;
		} else {
			limitless = false;
		}

		// With no target the buff is not attached, and StartEffect and BuffEffect also skip their
		// visuals.
		if (dest != null) {
			dest.AddBuff(this);
		}
	}

    /// <summary>
    /// 除以间隔,不持续性的也算间隔
    /// </summary>
    /// <returns></returns>
	public Damage GetBuffResult() {
        int effectRate = Singleton<StaticDataManager>.Instance.GetInt("Buff", buffId, "effectRate");
        int effectValue = Singleton<StaticDataManager>.Instance.GetInt("Buff", buffId, "effectValue");
        // Each level past 1 adds the base value again, so base 50 at level 3 gives 50 + 50 × 2 =
        // 150.
        effectValue += Singleton<StaticDataManager>.Instance.GetInt("Buff", buffId, "effectValue") * (buffLv - 1);

        Damage damage = new Damage();
		damage.flyType = FlyTextType.skill;
		// With no rate and no value, the result carries only its flyType.
		if (effectRate == 0 && effectValue == 0) {
			return damage;
		}

		// 攻击类参数都除以interval
		BuffType buffType = (BuffType)Singleton<StaticDataManager>.Instance.GetInt("Buff", buffId, "effectType");
		switch(buffType) {
			case BuffType.ChangeAtkSpeed:
                    // effectRate is in ten-thousandths of the stat, so speed 200, rate 2500, value
                    // 150 and 2 ticks give (50 + 150) / 2 = 100.
                    damage.damage = (dest.curAttr.atkSpeed * effectRate / 10000f + effectValue) / intervalCount;
				break;
			case BuffType.ChangeLife:
                    damage.damage = (dest.life * effectRate / 10000f + effectValue) / intervalCount;
				break;
			case BuffType.ChangePrecision:
                    damage.trueDamage = (dest.curAttr.precision * effectRate / 10000f + effectValue)/ intervalCount;
				break;
			case BuffType.ChangeIgnoreDamage:
                    // Takes the target's armor as a share of the source's attack plus that armor,
                    // then scales it like the other cases.
                    damage.trueDamage = dest.curAttr.armor/(src.curAttr.attack + dest.curAttr.armor);
                    damage.trueDamage = (damage.trueDamage * effectRate / 10000f + effectValue) / intervalCount;
				break;
			case BuffType.ChangeAttack:
                    damage.damage = (dest.curAttr.attack * effectRate / 10000f + effectValue)/ intervalCount;
				break;
			case BuffType.ChangeArmor:
                    damage.damage = (dest.curAttr.armor * effectRate / 10000f + effectValue)/ intervalCount;
				break;
			case BuffType.ChangeCrit:
                    damage.trueDamage = (dest.curAttr.crit * effectRate / 10000f + effectValue)/ intervalCount;
				break;
			case BuffType.ChangeDodge:
                    damage.trueDamage = (dest.curAttr.dodge * effectRate / 10000f + effectValue)/ intervalCount;
				break;
			case BuffType.Damage:
                    damage.damage = (src.curAttr.attack * effectRate / 10000f + effectValue)/ intervalCount;
                    // The Damage built above, flyType included, is replaced by what
                    // Util.CalculateDamage returns for the raw value.
                    damage = Util.CalculateDamage(damage.damage, src.curAttr, dest.curAttr);
				break;
			case BuffType.Shield:
                // Shield and TempLife use the level-scaled value whole and ignore both the rate
                // and the tick count.
                damage.damage = effectValue;
				break;
            case BuffType.Whirlwind:
                    damage.damage = (src.curAttr.attack * effectRate / 10000f + effectValue) / intervalCount;
                    damage = Util.CalculateDamage(damage.damage, src.curAttr, dest.curAttr);
                break;
            case BuffType.TempLife:
                damage.damage = effectValue;
                break;
			case BuffType.ChangePower:
                damage.damage = (dest.power * effectRate / 10000f + effectValue)/ intervalCount;
                break;
			default: break;
		}
		return damage;
	}
	
	public Effect StartEffect() {
		if (dest != null) {

			string effect = Singleton<StaticDataManager>.Instance.GetString("Buff", buffId, "effect");
			// Kept so that Release and DeadRelease can stop the lasting effect.
			continueEffect = SceneSingleton<EffectManager>.Instance.PlayEffect(effect, dest.transform);
		}
		return continueEffect;
	}

	public void BuffEffect() {
		if (dest != null) {
			string effect = Singleton<StaticDataManager>.Instance.GetString("Buff", buffId, "intervalEffect");
			SceneSingleton<EffectManager>.Instance.PlayEffect(effect, dest.transform);
		}
	}

	/// <summary>
	/// A tick fires only when interval crosses from positive to zero or below. Any overshoot is
	/// dropped on reload. With the tick on add, a buff that runs out ticks intervalCount times in all.
	/// </summary>
	public void Update() {
		float oldLifeTime = lifeTime;
		float oldInterval = interval;

		// lifeTime keeps falling for limitless buffs too, and only the limitless flag keeps them
		// alive.
		lifeTime -= Time.deltaTime;
		interval -= Time.deltaTime;

		// When the buff is limitless, ++ticks is skipped. With intervalCount 3, ticks 1 and 2 fire
		// and the third crossing does not. interval is then not reloaded and stays at or below
		// zero, so no later tick occurs.
		if (oldInterval > 0 && interval <= 0 && (limitless || ++ticks < intervalCount)) {
			BuffEffect();
			dest.BuffInterval(this);
			interval = Singleton<StaticDataManager>.Instance.GetInt("Buff", buffId, "interval") / 1000f;//还原
		}	
	}
	
	public void Release() {
		if (continueEffect != null) {
			continueEffect.Release();
		}

		if (dest != null) {
			// BuffManager removes the buff from its own list before it calls this.
			dest.RemoveBuff(this);
		}
	}

	/// <summary>
	/// Unlike Release, this does not call dest.RemoveBuff.
	/// </summary>
	public void DeadRelease() {
		if (continueEffect != null) {
			continueEffect.Release();
        }

        // Drops the buff from BuffManager's list so that no further Update runs on it.
        SceneSingleton<BuffManager>.Instance.RemoveBuff(this);
	}
}
