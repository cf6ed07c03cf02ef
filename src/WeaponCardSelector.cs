using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Lays out one card per gun in MiniGameManager.m.validMiniGameWeapons, tracks the selected index
/// and pushes that gun's stats into HuntController.
/// </summary>
public class WeaponCardSelector : MonoBehaviour {

	//spawn cards to appear seamlessly from both sides
	public float xSeparation;
	public float yPos;
	public float zDist;
	public Camera GuiCam;
	public GameObject weaponCardPrefab;
	public List<GameObject> weaponCards = new List<GameObject>();
	/// <summary>
	/// Set in Awake only when a MiniGameManager exists; otherwise it stays as it was and this
	/// object is disabled.
	/// </summary>
	public static WeaponCardSelector m;
	int selectedWep;
	struct GunStat
	{
		public string clipSiz; 
		public string scoreIncrease; 
		public string itemIncrease;  
		public string freeLives;  
		public string stability; 
		public string zoom; 
		public string spread; 
		public ViewableItem data;
	}
	GunStat[] GunStats;
	bool spawned = false;
	
	float stepCardX;
	float dragX;
	
	
	void Awake()
	{
		// Without a manager there is no weapon pool or mini game data, so the whole selector
		// switches itself off.
		if ( MiniGameManager.m == null)
		{
			//no mini game manager to operate with...
			gameObject.SetActive(false);
			return;
		}
	
		m = this;
		
		
		//determine which weapon we should have selected....
		//do we have an active one?
		string toolid = string.Empty;

		// Mini game types other than these two leave toolid empty, so the saved key has no default
		// gun.
		switch(MiniGameManager.m.currentMiniGameData["Mini Game Type"])
		{
			case "Duck Hunting":
				toolid = "411fddbd-baa7-4417-9b9a-a5cbc802976f";
				break;
				
			case "Varmint Hunting":
				toolid = "85a78984-924a-4c37-a873-96f9eed2884e";
				break;
		}


		
		// The saved gun is keyed per mini game type, so each type remembers its own choice.
		string activeToolId = Client.GetString("MiniGame_" + MiniGameManager.m.currentMiniGameData["Mini Game Type"]  + "_activeGunId",toolid);
		MiniGameManager.m.currentWeaponData = GenericEditor.GetItem(activeToolId);
		
		
		//see which index this tool is in our valid weapons pool....
		selectedWep = MiniGameManager.m.validMiniGameWeapons.IndexOf(MiniGameManager.m.currentWeaponData);
		
	}
	
	void Start()
	{
		if (weaponCardPrefab == null)
		{
			Debug.LogError("weaponCardPrefab is NULL!!!!");
		}
		
		if (GuiCam == null)
		{
			Debug.LogError("weaponCardSelector.cs GuiCam is NULL!!!!");
		}
		
		
		
		
	
	}
	
	public void SpawnWeaponCards()
	{
		// Cards are built only once; DestroyWeaponCards does not reset this flag.
		if (spawned == true)
		{
			return;
		}
		
		Vector3 spawnPos = GuiCam.transform.position;
		
		//forward with GuiCam
		spawnPos += GuiCam.transform.forward * zDist;
		
		//top of screen
		spawnPos += GuiCam.transform.up * yPos;
		
		Vector3 offsetPos = GuiCam.transform.right * xSeparation;
		// Only the world x of one card step is kept; Update uses it as the drag unit.
		stepCardX = offsetPos.x;
		
		//start card one step to the left so it grows into center
		spawnPos -= offsetPos;

		
		
		
		GameObject newObj;
		// determine if the player owns every gun
		if( MiniGameManager.m.validMiniGameWeapons.All (a => Inventory.GetItemQuantity (a.ID) > 0) ) {
			// player has them all! Hide the gunsmith text.
			Transform disabled = transform.FindRecursive ("GunSmithText");
			if (disabled) {
				disabled.SetActive (false);
			}
		}
		//iterate through our valid weapons....
		GunStats = new GunStat[MiniGameManager.m.validMiniGameWeapons.Count];
		for (int i = 0; i < MiniGameManager.m.validMiniGameWeapons.Count; i++)
		{
			ViewableItem data = MiniGameManager.m.validMiniGameWeapons[i];
			
			//spawn card
			newObj = (GameObject) Instantiate(weaponCardPrefab, spawnPos, Quaternion.identity); 
			

			//NOTE we're spawning all the cards close to eachother to appear seamlessly from both sides
			spawnPos += offsetPos; 
			
			//Check if the player has this gun or not
			bool isLocked = Inventory.GetItemQuantity (data.ID) <= 0;
			newObj.FindRecursive ("lockedSprite").SetActive (isLocked);

			if (newObj != null)
			{
				weaponCards.Add(newObj);
			
				
				//now setup card properties..
				
				
				WeaponCard weaponCard = newObj.GetComponentInChildren<WeaponCard>();
				if (!weaponCard)
				{
					Debug.LogError("cant find weaponCard component !!!");
					return;
				}
				
				//we use this directly to switch levels
				weaponCard.weaponId = i;
				
				//set icon
				float aspect = 1f;
				if (data["Weapon Type"] == "Rifle")
					aspect = 0.68f;
				string icon = data["Icon"];
				weaponCard.weaponSprite.SetSprite(icon);
				
				aspect *= weaponCard.weaponSprite.scale.x;
				weaponCard.weaponSprite.scale = new Vector3(aspect,aspect,1);
				
				
				//set prefab
				string prefab = data["Prefab"];
				
				string label = string.Empty;
				
				//display label
				label = data["Display Name"];
				if (!string.IsNullOrEmpty(label))
					weaponCard.weaponName.text = label;
				
				//set stats
				string clipSize = data["Clip Size"];
				if (!string.IsNullOrEmpty(clipSize))
				{									
					
					string spread = data["Spray Cone"];
					// Keeps only the first character, e.g. "3.5" becomes "3".
					if (!string.IsNullOrEmpty(spread))
						spread = spread.Substring(0,1); //only get first number
					
					string scoreIncrease = data["Score Percent Increase"];
					string itemIncrease = data["Item Drop Percent Increase"];
					
					string freeLives = data["Free Shot Bonus"];
					string zoom = data["Scope"];
					string stability = data["Stability Rate"];
					
					// Empty stats default to "0" so the later int and float parsing in
					// UpdateWeapon succeeds.
					if (string.IsNullOrEmpty(scoreIncrease))
						scoreIncrease = "0";
					if (string.IsNullOrEmpty(itemIncrease))
						itemIncrease = "0";
					if (string.IsNullOrEmpty(freeLives))
						freeLives = "0";
					if (string.IsNullOrEmpty(zoom))
						zoom = "0";
					if (string.IsNullOrEmpty(stability))
						stability = "0";
					
					//store these for current guns 
					GunStats[i].clipSiz = clipSize; 
					GunStats[i].scoreIncrease = scoreIncrease; 
					GunStats[i].itemIncrease = itemIncrease;  
					GunStats[i].freeLives = freeLives;  
					GunStats[i].stability = stability; 
					GunStats[i].zoom = zoom;
					GunStats[i].spread = spread;
					GunStats[i].data = data; //store data maybe for later
					
					
					if (string.IsNullOrEmpty(zoom))
						zoom = "3.0x";
					else
						zoom = zoom + "x";
					
					if (MiniGameManager.m.duckShoot == true)
					{
						label =  "Clip Size : " + clipSize + "\n" +
								 "Spread : " + spread + "\n" +
								 "Score bonus : " + scoreIncrease + "%\n" +
						         "Rarity Bonus : " + itemIncrease + "%\n" +
								 "Extra Life : " + freeLives;
				
					}
					else
					{
						label =  "Clip Size : " + clipSize + "\n" +
								 "Zoom : " + zoom + "\n" +
								 "Score bonus : " + scoreIncrease + "%\n" +
						         "Rarity Bonus : " + itemIncrease + "%\n" +
								 "Extra Life : " + freeLives;
							
					}


					
					if (!string.IsNullOrEmpty(label))
						weaponCard.weaponStats.text = label;


					//Clear our stats if the player doesn't have this item
					if (isLocked)
					{
						// Locked guns keep their name and icon but show no stats.
						weaponCard.weaponStats.text = string.Empty;
					}
			
				}
				
				
				ReportButton reportButton = newObj.GetComponentInChildren<ReportButton>();
				reportButton.Report_To = this.gameObject;
				// Button_Pressed splits this on ':' to recover the item ID.
				reportButton.Button_Name = "buttonWeapon:" + data.ID;


    
			
						
				// GunStats[i] is already filled above, so selecting here reads this gun's stats.
				if (i == selectedWep)
				{
					weaponCard.SetSelection(true);
					
					//make sure gun is selected..!
					UpdateWeapon(i);
				}
				else
				{
					weaponCard.SetSelection(false);
				}
					
			
			}
		}
		
		spawned = true;
		
		
	}

		
	public void DestroyWeaponCards()
	{
		// Removes from the front until the list is empty, so weaponCards ends up empty.
		while(weaponCards.Count > 0)
		{
			GameObject card = weaponCards[0];
			weaponCards.RemoveAt(0);
			Destroy(card);
		}
	}
	
	
	public void SelectCard(int wepID)
	{
		for(int i = 0; i < weaponCards.Count;i++)
		{
			WeaponCard card = weaponCards[i].GetComponentInChildren<WeaponCard>();
			if (card)
			{
				if (card.weaponId == wepID)
					card.SetSelection(true);
				else
					card.SetSelection(false);
			}
		}
		
	}
	
	void UpdateWeapon(int wepID)
	{
		// wepID must be a valid pool index; the -1 from IndexOf would throw here.
		GunStat gunstat = GunStats[wepID];
		
		ViewableItem toolData = gunstat.data; 
		if (toolData == null)
		{
			Debug.LogError("gun stat missing tool data");
			return;
		}
		
		
		//set active gun data
		MiniGameManager.m.currentWeaponData = toolData;
		//this positions the weapon, in a minigame always position weapon
		PlayerData.m.SpawnWeapons(true);
		
		
		// Zoom is stored without the "x" suffix, so it is added for display.
		HuntController.m.gunZoomText.text = gunstat.zoom + "x";
		
		
		float zoom = 0f;
		// If parsing fails, zoom stays 0 and becomes the weapon's maxZoom.
		float.TryParse(gunstat.zoom, out zoom);
		
		HuntController.m.currentWeapon.maxZoom = zoom; //hard set current weapon 
		
		
		HuntController.m.currentWeapon.statClipSize = toolData["Clip Size"].Int();
		HuntController.m.currentWeapon.statSpreadAdjust = toolData["Spray Cone"].Float(); 
		HuntController.m.currentWeapon.statStability = toolData["Stability Rate"].Int();
		
	
		int addlives = 0;	
		// zoom is reused here to hold the parsed spread digit.
		if (float.TryParse(GunStats[wepID].spread, out zoom))
		{
			// Spread 3 gives (3-1)*0.15 = 0.3, so spread adjust 1.9 and reticle scale 1.3; spread
			// 1 gives no change, and the clamp caps the bonus at 1.
			float spread = Mathf.Clamp01((zoom - 1f) * 0.15F)	; 
			HuntController.m.currentWeapon.statSpreadAdjust = 1f + spread * 3;
			HuntController.m.setReticleScaleUp(1f + spread);
		}
		
		// Misses shown are the base 2 plus the gun's free lives, e.g. "1" gives 3.
		if (int.TryParse(GunStats[wepID].freeLives, out addlives))
		{
			//duck shoot has 2
			ShotgunBulletMissManager.m.setupMissDisplay(2 + addlives);
		}
		
		int bonus = 0;
		if (int.TryParse(GunStats[wepID].scoreIncrease, out bonus))
		{
			HuntController.m.setScoreBonusPercent(bonus);	
		}
	}
	
	
	
	
	public bool Button_Pressed(string button_name)
	{
		bool valid = true;
		string param = null;
		
		//split the button and get any additional paramters
		if (button_name.Contains(":"))
		{
			string[] list = button_name.Split(':');
			
			// Only the first two ':' parts are used; anything after a second ':' is dropped.
			button_name = list[0];
			param = list[1];
		}

		switch(button_name)
		{
			case "buttonWeapon":
				
				//get which weapon it was....
				ViewableItem newGun = GenericEditor.GetItem(param);
				
				// Unowned or unknown guns are refused with a sound, and nothing is changed.
				if( Inventory.GetItemQuantity (param) <= 0 || newGun == null) {
					// the player does not have this gun
					Sound.Play (Sounds.Disabled);
					return false;
				}


				int wepID = MiniGameManager.m.validMiniGameWeapons.IndexOf(newGun);
				SelectCard(wepID); //visual feedback selecting new selection
				
		
				// Same key Awake reads, so this gun is restored next time.
				Client.SetString("MiniGame_" + MiniGameManager.m.currentMiniGameData["Mini Game Type"] + "_activeGunId", newGun.ID); //save new gun

				MiniGameManager.gunIndex = wepID;
				UpdateWeapon(wepID);
				HuntController.m.FormatGUI();
				
				break;
							
		}
		
		return valid;
	}
	
	
	void Update()
	{
		float lastDragX = dragX;
		
		//float multiplier to not go so far when more zoomed in
		float dragXdelta = (INPUT.m.dragXY.x * 2 * GuiCam.orthographicSize) / Screen.width; //convert dragXY to pixels and then get the appropriate amount
		
		dragX += dragXdelta;
		// Drag range runs from 0 to seven card steps left; this assumes stepCardX is positive.
		dragX = Mathf.Clamp(dragX,-stepCardX * 7,0);
		
		// Cards move by the change only, so their spacing is preserved.
		float diff = dragX - lastDragX;
		
		foreach(GameObject card in weaponCards)
		{
			card.transform.Translate(diff,0,0);
		}
		
	}
}
