/*
 * Runs a hunting mini game from start to payout. StartMiniGame takes a data item, or null to use
 * the inspector settings. It picks the duck or varmint scene, filters the weapon group to shotguns
 * or rifles and reads the reward tuning. It then chains scene loads: "0LoadMiniGame", then the
 * chosen mini game scene additively, then "Hunting" additively, with LoadingFinished starting each
 * step when the previous load completes. After "Hunting" it turns off the scene's "Main Camera"
 * and hides the loading screen. GameOver turns the score into XP, cash and prizes, logs a metric,
 * restores that camera and loads postGameLevelName.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MiniGameManager : MonoBehaviour
{
	public static MiniGameManager  m = null;
	void Awake()
	{
		m = this;
		// Set at wake-up; the loading screen is hidden explicitly in LoadingFinished only after
		// "Hunting" finishes loading.
		LoadingScreenScript.delayHide = true;
	}

	void Start()
	{
		
		toolWeapons = GenericEditor.GetGroup("Group_Weapons");
		
		// With null data the scene comes from duckShoot alone, and the thresholds, percentages and
		// weapon filter are not touched, so inspector values apply and validMiniGameWeapons stays
		// unset.
		if(autoLoadMiniGame)
		{
			if(duckShoot)
				miniGameLevelName = duckLevelName;
			else
				miniGameLevelName = varmintLevelName;
			
			
			StartMiniGame(null);
		}
	}
	
	
	private void getToolWeaponsData()
	{
		toolWeapons = GenericEditor.GetGroup("Group_Weapons");
	}
	
	public bool autoLoadMiniGame;
	/// <summary>
	/// Name of the scene loaded after "0LoadMiniGame"; LoadingFinished compares each loaded name
	/// against it to decide the next step.
	/// </summary>
	string miniGameLevelName = "";
	public string duckLevelName = "DuckHunt";
	public string varmintLevelName = "VarmintHunt";
	
	public string postGameLevelName = "";
	
	public bool duckShoot = true;
	
	public static int gunIndex;
	/// <summary>
	/// Score that earns one prize; it also sets the reward cap, since setRewards counts at most
	/// three times this value toward XP and cash.
	/// </summary>
	public int scorePrizeThreshold = 5000;
	public int scoreXpPercent = 5;
	public int scoreCashPercent = 10;
	
	public int lastMiniGameScore;
	public int lastMiniGameXp;
	public int lastMiniGameCash;
	public int lastMiniGamePrizes;
	
	public int testFreeBoosts;

	internal ViewableItem currentMiniGameData;
	internal List<ViewableItem> toolWeapons;
	internal List<ViewableItem> validMiniGameWeapons;
	internal ViewableItem currentWeaponData;
	internal List<ViewableItem> validBoosts;
	
	public void StartMiniGame(ViewableItem MiniGameData)
	{
		// Fetches the weapon group lazily in case this runs before Start has filled it.
		if(toolWeapons == null)
		{
			getToolWeaponsData();
		}
		
	        		
		currentMiniGameData = MiniGameData;
	
		validBoosts = GenericEditor.GetGroup("Group_DuckCalls");
		
		if(MiniGameData != null)
		{
			// Only the exact text "Duck Hunting" selects ducks and shotguns; any other value
			// selects varmints and rifles.
			duckShoot = (MiniGameData["Mini Game Type"] == "Duck Hunting");
			if(duckShoot)
			{
	            miniGameLevelName = duckLevelName;
			validMiniGameWeapons = toolWeapons.Where(entry => entry["Weapon Type"] == "Shotgun").ToList();
			}
			else
			{
            miniGameLevelName = varmintLevelName;
			validMiniGameWeapons = toolWeapons.Where(entry => entry["Weapon Type"] == "Rifle").ToList();
			}

			// Each tuning value is overridden only when the item supplies it; otherwise the value
			// from the inspector or from an earlier mini game stays in force.
			if(!string.IsNullOrEmpty(MiniGameData["Score Prize Threshold"]))
				scorePrizeThreshold = MiniGameData["Score Prize Threshold"].Int();
			
			if(!string.IsNullOrEmpty(MiniGameData["Score Xp Percent"]))
				scoreXpPercent = MiniGameData["Score Xp Percent"].Int();
			
			if(!string.IsNullOrEmpty(MiniGameData["Score Cash Percent"]))
				scoreCashPercent = MiniGameData["Score Cash Percent"].Int();
		}	
			
		
		// The callback starts the additive chain in LoadingFinished once the first scene is in.
		LoadingScreenScript.LoadLevel("0LoadMiniGame",delayHiding : true,OnLoadedLevelCallback: () => { LoadingFinished("0LoadMiniGame"); });
	}
	
	/// <summary>
	/// Finds the weapon whose "Prefab" property equals prefabName and returns its propertyName
	/// value, or "0" when that value is empty. Returns null when the list is null or no entry
	/// matches; entries without a prefab are skipped.
	/// </summary>
	public string getWeaponStat(string prefabName, string propertyName)
	{
		
		if(toolWeapons != null)
		{
			foreach(ViewableItem entry in toolWeapons)
			{
				string entryPrefabName = entry.GetProp("Prefab");
				if(entryPrefabName == null)
				{
					Debug.LogWarning("getWeaponStat propertyName = \'Prefab\'   MISSING");
				}
				if(!string.IsNullOrEmpty(entryPrefabName))
				{
					if(entryPrefabName == prefabName)
					{
						string retVal = entry.GetProp(propertyName);
						if(string.IsNullOrEmpty(retVal))
						{
							retVal = "0"; 
						}
						
						return retVal;
					}
				}
			}
			
		}
		else
		{
			Debug.LogError("toolWeapons list is NULL!");
		}
		
		Debug.LogWarning("getWeaponStat , failed, prefabname="+prefabName+"   prop="+propertyName);
		return null;
	}
	
	public bool checkWeaponInventory( string toolItemID )
	{
		// Counts as owned when the inventory quantity is above zero.
		int inv = Inventory.GetItemQuantity(toolItemID);
		if(inv > 0)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Worked example with threshold 5000, XP 5% and cash 10%: a score of 20000 is clamped to
	/// 15000, giving 750 XP and 1500 cash, and 20000 / 5000 = 4 prizes, cut to 3. Negative scores
	/// count as 0.
	/// </summary>
	public void setRewards(int score)
	{
		if(score < 0)
		{
			score = 0;
		}
		lastMiniGameScore = score;
		int cappedScore = Mathf.Clamp( score, 0 , scorePrizeThreshold * 3);
		lastMiniGameXp = Mathf.Max(0,cappedScore * scoreXpPercent / 100);
		lastMiniGameCash = Mathf.Max(0,cappedScore * scoreCashPercent / 100);
		lastMiniGamePrizes = score / scorePrizeThreshold;
		
		if(lastMiniGamePrizes > 3)
		{
			lastMiniGamePrizes = 3;
		}
	}
	
	public void GameOver(int score)
	{
		setRewards(score);		
		MainControlScript MCS = MainControlScript.Instance;		
		HuntController HC = HuntController.m;
		
		// The metric is sent only when both the mini game item and the weapon item are set; spaces
		// in the mini game name become underscores.
		if(MiniGameManager.m.currentMiniGameData != null && MiniGameManager.m.currentWeaponData != null)
		Plugins.m.LogMetricGPC2("Hunt_Complete",
		                        MiniGameManager.m.currentMiniGameData["Display Name"].Replace(' ','_'),
		                        MiniGameManager.m.currentWeaponData["Display Name"],
		                        lastMiniGameScore.ToString(),
		                        HC.ducksKilled.ToString(),
		                        null,
		                        null,
		                        null,
		                        this.lastMiniGameXp.ToString(),
		                        MCS.PlayerXP.ToString(),
		                        MCS.PlayerLevel.ToString(),
		                        "Source",
		                        MainControlScript.CurrencyTypes.SoftCurrency,
		                        this.lastMiniGameCash);
		
		
		// Reactivates the camera that checkTwoCameras switched off when "Hunting" loaded.
		if(mainCam != null)
			mainCam.SetActive(true);

		LoadingScreenScript.LoadLevel(postGameLevelName,delayHiding : true);
	}
	
	private void checkTwoCameras()
	{
		// Keeps the found camera in mainCam so GameOver can turn it back on.
		mainCam = GameObject.Find("Main Camera");
		
		if(mainCam != null)
			mainCam.SetActive(false);
	}
	
	
	GameObject mainCam;
	
	private void LoadingFinished(string justLoaded)
	{
		// Order of the chain: "0LoadMiniGame" leads to the mini game scene, that scene leads to
		// "Hunting", and "Hunting" ends it.
		if(justLoaded == "Hunting"){
			LoadExtraResources();
			checkTwoCameras();
			
			if(LoadingScreenScript.m != null)
				LoadingScreenScript.HideLoadingScreen(1);	
		}else
		if(justLoaded == miniGameLevelName){
			StartCoroutine(LoadThisLevelAdd("Hunting"));
		}else
		if(justLoaded == "0LoadMiniGame"){
			StartCoroutine(LoadThisLevelAdd(miniGameLevelName));
		}
	}
	
	[HideInInspector]
	public bool isLoading = false;
	/// <summary>
	/// Sets isLoading for the duration of the additive load, then reports the loaded name to
	/// LoadingFinished to advance the chain.
	/// </summary>
	private IEnumerator LoadThisLevelAdd(string levName){
		
		isLoading = true;
		yield return Application.LoadLevelAdditiveAsync(levName);
		isLoading = false;
		// we notify that this level loaded
		LoadingFinished(levName);
	}
	
	private IEnumerator LoadThisLevel(string levName){
		
		isLoading = true;
		yield return Application.LoadLevelAsync(levName);
		isLoading = false;
		// we notify that this level loaded
		LoadingFinished(levName);
	}
	
	void LoadExtraResources()
	{
		
	}
}
