/// <summary>
/// How a hunt mission ends: when its objectives are done, when the player falls, or when its time runs out.
/// </summary>
public enum MissionType
{
	useObjectives,
	survival,
	timeTrial
}
