using UnityEngine;

/// <summary>
/// The reward moment "mini game played": once readied by InitRewarder (when the mini game menu
/// opens), a mini game on its replay cooldown (so it has just been played) reports the moment to
/// analytics, where a reward service can answer it. There is one for the whole game; Instance
/// makes it when first asked.
/// </summary>
public class OnMiniGameEndReward : MonoBehaviour
{
	static OnMiniGameEndReward instance;
	public static OnMiniGameEndReward Instance
	{
		get
		{
			if (instance == null)
				instance = new GameObject("OnMiniGameEndReward").AddComponent<OnMiniGameEndReward>();
			return instance;
		}
	}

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
	/// Reports the moment, once per InitRewarder.
	/// </summary>
	public void AttemptMiniGame()
	{
		if (!rewarderReady)
			return;
		rewarderReady = false;
		Plugins.m.LogMetricGPC("Reward_Moment", "Mini_Game_End", MainControlScript.Instance.PlayerLevel.ToString());
	}
}
