using UnityEngine;

/// <summary>
/// The reward moment "task started": once readied by InitRewarder (when the task menu is set up),
/// starting a task of at least minimumTaskMinutes reports the moment to analytics, where a reward
/// service can answer it. There is one for the whole game; Instance makes it when first asked.
/// </summary>
public class OnStartTaskReward : MonoBehaviour
{
	static OnStartTaskReward instance;
	public static OnStartTaskReward Instance
	{
		get
		{
			if (instance == null)
				instance = new GameObject("OnStartTaskReward").AddComponent<OnStartTaskReward>();
			return instance;
		}
	}

	public float minimumTaskMinutes = 60f;

	bool rewarderReady = false;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void InitRewarder()
	{
		rewarderReady = true;
	}

	/// <summary>
	/// Reports a started task of the character as a reward moment, once per InitRewarder.
	/// </summary>
	public void AttemptTaskWithReward(float taskMinutes, ddCharacter character)
	{
		if (!rewarderReady || taskMinutes < minimumTaskMinutes)
			return;
		rewarderReady = false;
		Plugins.m.LogMetricGPC("Reward_Moment", "Task_Start", character.data["Display Name"], taskMinutes.ToString());
	}
}
