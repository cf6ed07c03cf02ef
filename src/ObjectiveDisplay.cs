using UnityEngine;

/// <summary>
/// Shows one mission objective in the pause menu.
/// </summary>
public class ObjectiveDisplay : MonoBehaviour
{
	public MissionObjective objective;
	public Transform root;

	/// <summary>Greys the display out unless its objective was met.</summary>
	public void GrayOutBasedOn_success()
	{
		bool success = objective != null && objective.state == MissionObjective.State.success;
		foreach (tk2dSprite sprite in root.GetComponentsInChildren<tk2dSprite>(true))
		{
			sprite.color = success ? Color.white : Color.grey;
		}
	}
}
