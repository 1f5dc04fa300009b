/// <summary>
/// Resource kinds, numbered as ResManager.PreLoadRes receives them (99 queues a hot update).
/// </summary>
public enum ResType
{
	VERSION = 0,
	STATIC_DATA = 1,
	UI_OBJ = 2,
	UI_ATLAS = 3,
	UI_TEXTURE = 4,
	UNIT = 5,
	ICON = 6,
	SCORPIO_SCRIPT = 7,
	SOUND = 8,
	VIDEO = 9,
	UPDATE = 99,
}

/// <summary>
/// World map unit types, the server's "type". Units are named "type*unitid" and a monster is
/// found as "10*id" (WorldMap.NewMonsterInfo), so monster is 10; the rest follow the order of
/// WorldUnit.InitByJson.
/// </summary>
public enum UnitType
{
	player = 0,
	resource = 1,
	sinkShip = 2,
	treasureShip = 3,
	pearlIsland = 4,
	pearlIslandDie = 5,
	guildBoss = 6,
	guildBossDie = 7,
	center = 8,
	guardCity = 9,
	monster = 10,
}

/// <summary>
/// March target types, the server's "type", in the order WorldMarch.ParsePosAndState lists them.
/// </summary>
public enum MarchType
{
	food = 0,
	wood,
	mineral,
	player,
	suport,
	massPlayer,
	concentrate,
	suportCenter,
	suportGuardCity,
	GuildBoss,
	GuildBossDie,
	shipTreasure,
	sinkShip,
	monster,
	pearlIsland,
	pearlIslandDie,
	guardCity,
	massGuardCity,
	massFightGuardCity,
	center,
	massCenter,
	massFightCenter,
}

/// <summary>
/// March states, the server's "state": the moving ones first, then the settled ones, as
/// WorldMap.ShowMarchInfo groups them.
/// </summary>
public enum MarchState
{
	goTo = 0,
	fight,
	back,
	concentrate,
	suportPlayer,
	arrive,
	center,
	guardCity,
}

/// <summary>
/// The central city's state, the server's "centerState"; WorldUnit only keeps the number.
/// </summary>
public enum CenterState
{
}

/// <summary>
/// Floating text kinds; the name is the key the HeroLifeUI script's ShowFlyTextByInfo receives.
/// A plain hit keeps the default, normal.
/// </summary>
public enum FlyTextType
{
	normal = 0,
	skill,
	addLife,
	invincible,
}

/// <summary>
/// Where rage comes from (Entity.AddPower).
/// </summary>
public enum GainPowerType
{
	attack = 0,
	behit,
	killOther,
	buffAddPower,
}

/// <summary>
/// The Buff table's "effectType", in the order of Entity.BuffWork, then the control states of
/// Entity.BuffState. 0 is a buff with no effect.
/// </summary>
public enum BuffType
{
	ChangeAtkSpeed = 1,
	ChangeLife,
	ChangePrecision,
	ChangeIgnoreDamage,
	ChangeAttack,
	ChangeArmor,
	ChangeCrit,
	ChangeDodge,
	Damage,
	Shield,
	Whirlwind,
	TempLife,
	ChangePower,
	Transformer,
	ModelScale,
	Dizzy,
	Slient,
	StoneGaze,
	Invincible,
}

/// <summary>
/// The Buff table's "valueType".
/// </summary>
public enum BuffValueType
{
	Add = 1,
	Reduce = 2,
}

/// <summary>
/// The Skill table's "damageType". Entity.UnderAttack reads 2 as damage, 3 as heal and 4/5 as
/// rage up/down by the skill's flat "damage" value, so Physical is 2, Heal is 3 and the single
/// fixed kinds (fixDamage) are 4 and 5.
/// </summary>
public enum DamageType
{
	FixPhysical = 1,
	Physical = 2,
	Heal = 3,
	FixSinglaPhysical = 4,
	FixSinglaMagic = 5,
	TrueHeal = 6,
}
