/// <summary>
/// The boosts (duck calls) of the duck shoot. The names match the "Duck Call Type" of Group_DuckCalls.
/// </summary>
public enum DuckBoostFXType
{
	ChainLightning,
	NoReload,
	ScoreX2,
	FreezeTime,
	Explosion,
	IceShot,
	Fire
}
