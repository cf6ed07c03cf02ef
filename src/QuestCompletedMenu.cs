using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Tells the player a quest is done and what it gave. Completed quests wait in
/// completedQuestsQueue and are shown one at a time, each once the park has loaded, no other menu
/// is open and the menu is not held back (doNotActivateMenuRootOnOpen).
/// </summary>
public class QuestCompletedMenu : MenuScript
{
	public static QuestCompletedMenu Ref;
	public static List<Quest> completedQuestsQueue = new List<Quest>();

	internal bool running_TryOpenMenuCR = false;

	Transform rewardTemplate;
	List<Transform> uiRewards = new List<Transform>();

	void Awake()
	{
		Ref = this;
		rewardTemplate = transform.FindRecursive("RewardTemplate");
		rewardTemplate.SetActive(false);
		// The handler is static, so a menu of a reloaded park must not add it a second time.
		QuestManager.OnCompletedCallback -= OnQuestCompleted;
		QuestManager.OnCompletedCallback += OnQuestCompleted;
	}

	protected override void Start()
	{
		base.Start();
		// Quests completed while no park was loaded are shown now.
		TryOpenMenu();
	}

	public static void OnQuestCompleted(Quest quest)
	{
		completedQuestsQueue.Add(quest);
		if (Ref != null)
			Ref.TryOpenMenu();
	}

	void TryOpenMenu()
	{
		if (!running_TryOpenMenuCR && gameObject.activeInHierarchy)
			StartCoroutine(TryOpenMenuCR());
	}

	IEnumerator TryOpenMenuCR()
	{
		running_TryOpenMenuCR = true;
		while (completedQuestsQueue.Count > 0 && !isOpen)
		{
			bool canOpen = ParkSceneScript.m && ParkSceneScript.m.loadedPark && !doNotActivateMenuRootOnOpen
				&& !MainControlScript.parkSceneController.MenuRootsToCheck.Any(GO => GO && GO != menuRoot && GO.activeInHierarchy);
			if (canOpen)
			{
				ShowQuest(completedQuestsQueue[0]);
				break;
			}
			yield return 0;
		}
		running_TryOpenMenuCR = false;
	}

	void ShowQuest(Quest quest)
	{
		OpenMenu();
		transform.FindRecursive("QuestName").SetText(quest.name);
		transform.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(quest.data), true);

		rewardTemplate.SetActive(true);
		foreach (SerializableSortedStrings reward in Rewards.GetRewardsUiData(quest.data, true, false, false, null, true))
		{
			Transform ui = rewardTemplate.CopyNGUI();
			uiRewards.Add(ui);
			ui.FindRecursive("Icon").SetIconKeepSizePreserveRatio(reward.GetIconPathWithName(), true);
			ui.FindRecursive("Amount").SetText(reward["Amount"]);
		}
		rewardTemplate.SetActive(false);
		rewardTemplate.parent.GetComponent<UIGrid>().repositionNow = true;
	}

	/// <summary>
	/// Closes at once, without the shrink animation, so isOpen is false as soon as this returns.
	/// </summary>
	public override void CloseButton()
	{
		lastCloseTime = Time.realtimeSinceStartup;
		CloseNow();
	}

	protected override void CloseNow()
	{
		base.CloseNow();
		foreach (Transform ui in uiRewards)
		{
			ui.SetActive(false);
			Destroy(ui.gameObject);
		}
		uiRewards.Clear();

		if (completedQuestsQueue.Count > 0)
			completedQuestsQueue.RemoveAt(0);
		// The next completed quest, if any, is shown once this one is gone.
		TryOpenMenu();
	}
}
