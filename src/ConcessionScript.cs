using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// On a placed building: runs its construction timer and finishes it (the building joins the
/// inventory, pays its construction rewards and brings out its character), times its collections,
/// shows the matching indicator and opens the building's menu when tapped.
/// </summary>
public class ConcessionScript : MonoBehaviour
{
	public static bool clickable = true;
	public static Action<ConcessionData> OnConstructionFinishedCallback;
	public static Action<ConcessionScript> OnGotClicked;
	/// <summary>The last placed building of each "Building Type".</summary>
	public static Dictionary<string, ConcessionScript> buildingsOfEachType = new Dictionary<string, ConcessionScript>();

	/// <summary>Holds one child per indicator: "construction", "collect" and "ready" (mini game ready to play).</summary>
	public GameObject indicatorRoot;

	internal ConcessionData concessionData;
	internal float width;
	internal float height;
	internal bool readyToCollect;
	/// <summary>When the next collection is due; null for buildings without "Generation Frequency in Minutes".</summary>
	internal DateTimeWrapper nextCollectTime;
	/// <summary>The timer has run out while the building is still being placed; it finishes once placed.</summary>
	internal bool waitingForConstructionFinishConfirm;
	/// <summary>Taps on this building count; ConcessionScript.clickable switches all of them.</summary>
	internal bool thisClickable = true;

	ViewableItem miniGame;

	public ViewableItem data
	{
		get { return concessionData.data; }
	}

	void Awake()
	{
		if (indicatorRoot == null)
		{
			indicatorRoot = new GameObject("indicatorRoot");
			indicatorRoot.transform.parent = transform;
			indicatorRoot.transform.localPosition = Vector3.zero;
		}
	}

	void Start()
	{
		// Only buildings placed by LayoutScript have data; others are props.
		if (concessionData == null)
		{
			enabled = false;
			return;
		}

		miniGame = MiniGameData();
		Decoration dec = LayoutScript.Ref.getDecoration(gameObject);
		width = dec.toolData.width;
		height = dec.toolData.height;

		if (!string.IsNullOrEmpty(data["Building Type"]))
		{
			buildingsOfEachType[data["Building Type"]] = this;
		}

		if (!concessionData.underConstruction)
		{
			SpawnCharacter();
		}
	}

	void Update()
	{
		if (concessionData.underConstruction)
		{
			if (InternetChecker.dateTimeNow >= concessionData.constructionFinishTime.time)
			{
				waitingForConstructionFinishConfirm = ParkSceneScript.m.CurrentEditObject == gameObject;
				if (!waitingForConstructionFinishConfirm)
				{
					FinishConstruction();
				}
			}
		}
		else if (data["Generation Frequency in Minutes"].Float() > 0f)
		{
			DateTime due = concessionData.lastCollectTime.AddMinutes(data["Generation Frequency in Minutes"].Float());
			if (nextCollectTime == null || nextCollectTime.time != due)
			{
				nextCollectTime = new DateTimeWrapper(due);
			}
			readyToCollect = InternetChecker.dateTimeNow >= due;
		}

		RefreshIndicators(null);
	}

	/// <summary>
	/// Shows the named indicator, or with null the one that fits the building's state.
	/// </summary>
	public void RefreshIndicators(string indicator)
	{
		if (indicator == null)
		{
			if (concessionData.underConstruction)
			{
				indicator = "construction";
			}
			else if (readyToCollect)
			{
				indicator = "collect";
			}
			else
			{
				if (miniGame && InternetChecker.dateTimeNow.Ticks >= long.Parse(Client.GetString("MiniGame_NextPlayTime_" + miniGame.ID, "0")))
				{
					indicator = "ready";
				}
			}
		}

		foreach (Transform child in indicatorRoot.transform)
		{
			child.SetActive(child.name == indicator);
		}
	}

	void OnClick()
	{
		if (!clickable || !thisClickable || ParkSceneScript.m.parkState != ParkSceneScript.ParkSceneStates.Normal)
			return;

		if (OnGotClicked != null)
			OnGotClicked(this);

		if (concessionData.underConstruction)
		{
			ParkSceneScript.m.BUgMenu.OpenMenu(concessionData);
		}
		else if (readyToCollect)
		{
			Collect();
		}
		else if (miniGame)
		{
			LoadMiniGameMenu.Ref.OpenMenu(miniGame);
		}
		else if (data["Building Type"] == "Kitchen")
		{
			CraftingMenu.Ref.OpenMenu(data.Properties, null);
		}
		else
		{
			ParkSceneScript.m.ConcessionMenu.OpenMenu(concessionData);
		}
	}

	/// <summary>
	/// Pays the building's "Soft Currency Reward" and "XP Reward", shows them flying from the building
	/// and starts the next collection.
	/// </summary>
	void Collect()
	{
		concessionData.lastCollectTime = InternetChecker.dateTimeNow;
		readyToCollect = false;
		List<SerializableSortedStrings> rows = new List<SerializableSortedStrings>();
		ParkSceneScript.AddRewardRow(rows, "Soft Currency", data["Soft Currency Reward"]);
		ParkSceneScript.AddRewardRow(rows, "XP", data["XP Reward"]);
		SplashDooberScript.QueueSplashDoobers(rows.Select(row => Rewards.ApplyReward(row)).ToList(), gameObject);
		MainControlScript.Save();
	}

	void FinishConstruction()
	{
		concessionData.underConstruction = false;
		concessionData.lastCollectTime = InternetChecker.dateTimeNow;
		waitingForConstructionFinishConfirm = false;
		Inventory.IncrementItemQuantity(data.ID, 1);

		Pay("XP Reward On Construction Complete", MainControlScript.CurrencyTypes.XP);
		Pay("Soft Currency Reward On Construction Complete", MainControlScript.CurrencyTypes.SoftCurrency);
		Pay("Hard Currency Reward On Construction Complete", MainControlScript.CurrencyTypes.HardCurrency);

		SpawnCharacter();

		if (OnConstructionFinishedCallback != null)
			OnConstructionFinishedCallback(concessionData);

		MainControlScript.Save();
	}

	void Pay(string property, MainControlScript.CurrencyTypes type)
	{
		int amount = data[property].Int();
		if (amount > 0)
			MainControlScript.Instance.AdjustCurrency(amount, type);
	}

	/// <summary>
	/// A built character building brings out its "Character", unless that one is in the park already.
	/// </summary>
	void SpawnCharacter()
	{
		ViewableItem character = GenericEditor.GetItem(data["Character"]);
		if (!character || ParkSceneScript.m.ddCharacters.Exists(c => c.data != null && c.data.ID == character.ID))
			return;

		ddBuilding building = GetComponent<ddBuilding>();
		if (building == null)
			building = gameObject.AddComponent<ddBuilding>();
		building.SpawnCharacter(character);
	}

	/// <summary>
	/// The mini game played at this kind of building, if any.
	/// </summary>
	ViewableItem MiniGameData()
	{
		List<ViewableItem> games = GenericEditor.GetGroup("Group_MiniGames");
		if (games == null || string.IsNullOrEmpty(data["Building Type"]))
			return null;
		return games.Find(g => g["Mini Game Type"] == data["Building Type"]);
	}

	void SoldItem()
	{
		LayoutScript.Ref.destroyObject(gameObject);
	}

	void PlaceInStorage()
	{
		LayoutScript.Ref.destroyObject(gameObject);
	}
}
