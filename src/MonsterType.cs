/// <summary>
/// The monsters in the order the levels bring them (see GConst.TIP_MONSTER_COUNT_ON_LEVELS); the
/// names are part of the stats pref keys ("KilledBy_" + type) and of the tip textures.
/// </summary>
public enum MonsterType {
	SmallBridge, BigBridge,
	SmallForest, FlyingForest,
	SmallGraveyard, BigGraveyard,
	FlyingWindMill,
	BigCastle,
	SmallGhostTown, FlyingGhostTown,
	SmallChristmas,
	LavaBallLavaPit, BigLavaPit
}
