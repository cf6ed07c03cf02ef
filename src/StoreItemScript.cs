/*
 * Fills in one store entry's widgets from a row of item properties. Setup sizes and loads the item
 * icon, picks the cost icon, switches between locked and unlocked views, and shows extra panels by
 * item kind. Three named packs get a larger icon and a plugin-supplied currency amount. Buildings
 * show their linked character, and currency items show the amount and kind given. The currency
 * type passed in by the caller then decides between a real-money price label and the cost icon
 * with its text.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class StoreItemScript : RGMonoBase {
	
	public int index;
	internal SerializableSortedStrings data;
	public UILabel NameText, CharacterName;
	public Transform Icon, CostIcon;
	public UILabel CostText;
	
	public List<UIAtlas> potentialAtlases = new List<UIAtlas>();
	
	internal GpcBtn btn;
	
	
	/// <summary>
	/// Expects children to hold the keys uiLocked, uiUnLocked, LockText, IapPriceText, Button
	/// Parent and BuyLabel, plus CharacterNameBg for packs; a missing key throws
	/// KeyNotFoundException. A null or empty lockedText counts as unlocked.
	/// </summary>
	public void Setup(SerializableSortedStrings Data, string cost, MainControlScript.CurrencyTypes ct, string lockedText, Dictionary<string,Transform> children)
	{
		bool unlocked = string.IsNullOrEmpty (lockedText);
		

		data = Data;
		NameText.text = data["Display Name"];
				
		bool isStarterPack = data["Display Name"] == "Starter Pack";
		bool isPremiumPack = data["Display Name"] == "Premium Pack";
		bool isSadiePack = data["Display Name"] == "Sadie Pack";
	
		var iconSize = Icon.localScale;
		var iconOffset = Icon.localPosition;
		// Packs get a 430 by 420 icon at y -25, and every other item gets 256 by 256 at y 20; both
		// branches write all four values, so earlier settings never carry over.
		if (isStarterPack || isPremiumPack || isSadiePack)
		{
			iconSize.x = 430;
			iconSize.y = 420;
			iconOffset.x = 0;
			iconOffset.y = -25;
		}
		else
		{
			iconSize.x = 256;
			iconSize.y = 256;
			iconOffset.x = 0; 
        	iconOffset.y = 20;
		}
		
		Icon.localScale = iconSize;            
		Icon.localPosition = iconOffset;
		
		
		
		if (data["Tag"] == "Character" && !string.IsNullOrEmpty(data["Full Body Icon"]))
		{
			// If loading the full body icon, or the named icon below, reports failure, the icon
			// object is hidden.
			if (!Icon.SetIconKeepSizePreserveRatio(ToolHelper.GetIconPath(data) + data["Full Body Icon"]))
			{
				Icon.SetActive(false);
			}
		}
		else
		{
			if (!Icon.SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(data)))
			{
				Icon.SetActive(false);
			}
			
		}
		
		
		var ctype = ToolHelper.GetCurrencyType(data);
		
		// Event currency items pick their icon by the Event Currency property string rather than
		// by the enum value.
		if (ctype == MainControlScript.CurrencyTypes.EventCurrency)
		{
			CostIcon.SetIconKeepSizePreserveRatio(ToolHelper.GetCurrencyIconNameFromCurrencyType(data["Event Currency"], true));
		}
		else
		{
			CostIcon.SetIconKeepSizePreserveRatio(ToolHelper.GetCurrencyIconNameFromCurrencyType(ctype, true));
		}

		CostText.text = cost.ToString();
		
		Transform uiLocked = children["uiLocked"];
		Transform uiUnLocked = children["uiUnLocked"];
		
		if (unlocked)
		{
			uiLocked.SetActive(false);
			uiUnLocked.SetActive(true);
		}
		else
		{
			uiLocked.SetActive(true);
			uiUnLocked.SetActive(false);
		}

		children["LockText"].SetText(lockedText);
		
		
		// Both info panels start hidden; only the Building and Currency branches below turn one
		// back on.
		Transform ConcessionInfoParent = transform.FindChild("ConcessionInfoParent");
		ConcessionInfoParent.SetActive(false);
		
		var ConcessionInfoParentChildren = ConcessionInfoParent.DictionaryOfChildren();
		
		
		Transform CurrencyInfoParent = transform.FindChild("CurrencyInfoParent");
		CurrencyInfoParent.SetActive(false);
		var CurrencyInfoParentChildren = CurrencyInfoParent.DictionaryOfChildren();
					
		Transform StarterPackInfo = transform.FindChild("StarterPackInfo");
		
		// Each pack reuses the StarterPackInfo object to show its own plugin variable, for example
		// premium_pack_currency for the Premium Pack, and hides the concession info button and the
		// character name background.
		if (isStarterPack)
		{
			int starterPackCurrency = RGPlugins.PluginsManager.GetVariableValue<int>("starter_pack_currency");
			
			CurrencyInfoParent.SetActive(false);
			StarterPackInfo.SetActive(true);
			StarterPackInfo.SetText(string.Empty + starterPackCurrency);
			
			ConcessionInfoParent.SetActive(false);
			
			ConcessionInfoParentChildren["InfoButton"].SetActive(false);
			
			children["CharacterNameBg"].SetActive(false);
		}
		else if (isPremiumPack)
		{
			int premiumPackCurrency = RGPlugins.PluginsManager.GetVariableValue<int>("premium_pack_currency");
			
			CurrencyInfoParent.SetActive(false);
			StarterPackInfo.SetActive(true);
			StarterPackInfo.SetText(string.Empty + premiumPackCurrency);
			
			ConcessionInfoParent.SetActive(false);
			
			ConcessionInfoParentChildren["InfoButton"].SetActive(false);
			
			children["CharacterNameBg"].SetActive(false);
		}
		else if (isSadiePack)
		{
			int sadiePackCurrency = RGPlugins.PluginsManager.GetVariableValue<int>("sadie_pack_currency");
			
			CurrencyInfoParent.SetActive(false);
			StarterPackInfo.SetActive(true);
			StarterPackInfo.SetText(string.Empty + sadiePackCurrency);
			
			ConcessionInfoParent.SetActive(false);
			
			ConcessionInfoParentChildren["InfoButton"].SetActive(false);
			
			children["CharacterNameBg"].SetActive(false);
		}
		else
		{
			StarterPackInfo.SetActive(false);
			
			if (data["Tag"] == "Building")
			{
				ConcessionInfoParent.SetActive(true);
				
				
				// Looks up the character named by the building's Character property; when none is
				// found, the character icon and its backing are hidden and the name is cleared.
				ViewableItem characterBought = GenericEditor.GetItem(data["Character"]);
				
				if (characterBought != null)
				{
					ConcessionInfoParentChildren["CharacterIcon"].SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(characterBought));
					
					if (CharacterName)
					{
						CharacterName.text = characterBought.Properties["Display Name"];
					}
					
					ConcessionInfoParentChildren["CharacterIconBack"].SetActive(true);
					ConcessionInfoParentChildren["CharacterIcon"].SetActive(true);
				}
				else
				{
					ConcessionInfoParentChildren["CharacterIcon"].SetActive(false);
					ConcessionInfoParentChildren["CharacterIconBack"].SetActive(false);
					
					if (CharacterName)
					{
						CharacterName.text = string.Empty;
					}
				}
				
				if (characterBought)
				{
					iconOffset.x = 0;
		        	iconOffset.y = 20;
					Icon.localPosition = iconOffset;
					
					ConcessionInfoParentChildren["CharacterName"].SetActive(true);
				}
				else
				{
					ConcessionInfoParentChildren["CharacterName"].SetActive(false);
				}
			}
			else if (data["Tag"] == "Currency")
			{
				CurrencyInfoParent.SetActive(true);
				
				CurrencyInfoParentChildren["Amount Given"].SetText(data["Amount Given"]);
				
				UISprite currencyIconSprite = CurrencyInfoParentChildren["CurrencyGivenIcon"].sprite();
				
				// Only the exact value Hard Currency selects icon-coins; any other value falls
				// back to icon-bucks.
				if (data["Type of Currency Given"] == "Hard Currency")
				{
					currencyIconSprite.spriteName = "icon-coins";
				}
				else
				{
					currencyIconSprite.spriteName = "icon-bucks";
				}
				
				currencyIconSprite.MakePixelPerfect();
			}
		}
		

		
		Transform IapPriceText = children["IapPriceText"];
		
		UILabel IapPriceLabel = null;
		
		// Unity's bool conversion is false for a null or destroyed object, so a missing price text
		// leaves IapPriceLabel null and both later uses are skipped.
		if((bool)IapPriceText)
		{
			IapPriceLabel = IapPriceText.GetComponent<UILabel>();
		}
		
		children["Button Parent"].SetActive(true);
		
		// Uses the ct argument, not the currency read from data, to choose between the IAP label
		// showing cost and the cost icon with text; BuyLabel is only hidden here, never shown.
		if (ct == MainControlScript.CurrencyTypes.RealMoney)
		{
			// Hide cost icon and description
			CostIcon.SetActive(false);
			CostText.SetActive(false);
			
			if ((bool)IapPriceLabel)
			{
				IapPriceLabel.SetActive(true);
				IapPriceLabel.text = cost;
			}
			
			children["BuyLabel"].SetActive(false);
			
		}
		else
		{

			CostIcon.SetActive(true);
			CostText.SetActive(true);
	
			if ((bool)IapPriceLabel)
			{
				IapPriceLabel.SetActive(false);
			}
			
		}
		
	}
}
