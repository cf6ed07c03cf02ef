using UnityEngine;

/// <summary>
/// Counts kills in a row; a miss ends the streak. Each kill of the streak is worth a bonus.
/// </summary>
public class KillStreakScript : MonoBehaviour
{
	public static KillStreakScript m;

	[HideInInspector]
	public int CurKillStreak;
	/// <summary>When set, the next chain lightning is skipped (and the flag cleared).</summary>
	[HideInInspector]
	public bool SkipThisOneForExtraChainLighting;

	void Awake()
	{
		m = this;
	}
}
