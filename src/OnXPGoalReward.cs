using UnityEngine;

/// <summary>
/// The reward moment "XP goal": the first time in each level the player's XP reaches half of what
/// the level needs, the moment is reported to analytics, where a reward service can answer it.
/// The level last reported is kept in the Client key "XPGoalReward_LastLevel". There is one for
/// the whole game; Instance makes it when first asked.
/// </summary>
public class OnXPGoalReward : MonoBehaviour
{
	static OnXPGoalReward instance;
	public static OnXPGoalReward Instance
	{
		get
		{
			if (instance == null)
				instance = new GameObject("OnXPGoalReward").AddComponent<OnXPGoalReward>();
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Checks the goal; called a moment after XP changes.
	/// </summary>
	public void InitRewarder()
	{
		MainControlScript main = MainControlScript.Instance;
		if (main == null || main.PlayerLevel >= main.ExperienceTable.Count)
			return;
		if (Client.GetInt("XPGoalReward_LastLevel") >= main.PlayerLevel)
			return;
		if (main.PlayerXP * 2 < main.ExperienceTable[main.PlayerLevel])
			return;

		Client.SetInt("XPGoalReward_LastLevel", main.PlayerLevel);
		Plugins.m.LogMetricGPC("Reward_Moment", "XP_Goal", main.PlayerLevel.ToString(), main.PlayerXP.ToString());
	}
}
