/*
 * Static helpers that read game data records, which are string tables keyed by column name such as
 * "Tag", "Icon" or "Hard Currency Cost", and turn them into currency types, costs, icon resource
 * paths, display sentences, rarity colors, prerequisite lists and device or version support
 * verdicts. Most methods have a ViewableItem overload that forwards its Properties to a
 * SerializableSortedStrings or plain string overload, so the logic sits in one place. Records come
 * from GenericEditor items and groups, and group entries that hold a "Pointer" are resolved to the
 * items they name. The generalSettings field must be assigned before currency names, version
 * checks or device checks are requested, and a private cache keeps each prerequisite list after it
 * is first built.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using System.Linq;

/// <summary>
/// Holds only constants and static members, so it is used without creating an instance.
/// </summary>
public class ToolHelper
{
    public enum AssetTextType { UIText = 1, ShopText } // used as the amount for GetCurrencyName: UIText reads the singular name, ShopText the plural
    // directory paths
    public const string dirAudioFiles = "Audio Files/";
    public const string dirBuildings = "Buildings/";
    public const string dirCharacters = "Character Prefabs/";
    public const string dirCharacterTasks = "Character Tasks/";
    public const string dirDecorations = "Decoration Prefabs/";
    public const string dirDialogActions = "Dialog Actions/";
    public const string dirEventBuildings = "Event Buildings/";
    public const string dirExpansions = "Expansion Prefabs/";
    public const string dirMicroEvents = "Micro Events/";
    public const string dirWeapons = "Weapons/";
    public const string dirIcons = "Icons/";
    public const string dirIconsAchievements = "Icons/Achievements/";
    public const string dirIconsBuildings = "Icons/Buildings/";
    public const string dirIconsCharacters = "Icons/Characters/";
    public const string dirIconsDecorations = "Icons/Decorations/";
    public const string dirIconsDuckCalls = "Icons/Duck Calls/";
    public const string dirIconsItems = "Icons/Items/";
    public const string dirIconsEvents = "Icons/Events/";
    public const string dirIconsQuests = "Icons/Quests/";
    public const string dirIconsRarity = "Icons/Item Rarity/";
    public const string dirIconsRecipes = "Icons/Recipes/";
    public const string dirIconsTasks = "Icons/Tasks/";
    public const string dirIconsVehicles = "Icons/Vehicles/";
    public const string dirIconsWeapons = "Icons/Weapons/";

    // special icon paths
    public const string iconXP = "icon-XP";
    /// <summary>
    /// Built from two constants at compile time, giving "Icons/Items/icon-XP"; the two currency
    /// paths below are built the same way.
    /// </summary>
    public const string iconXPDir = dirIconsItems + iconXP;
    public const string iconHardCur = "icon-coins";
    public const string iconHardCurDir = dirIconsItems + iconHardCur;
    public const string iconSoftCur = "icon-bucks";
    public const string iconSoftCurDir = dirIconsItems + iconSoftCur;

    // file or group names
    public const string Group_Buildings = "Group_Buildings";
    public const string Group_Characters = "Group_Characters";
    public const string Group_CompleteTimerNowCosts = "Group_CompleteTimerNowCosts";
    public const string Group_CompleteTimerNowCostRange_ = "Group_CompleteTimerNowCostRange_";
    public const string Group_CollectionBonuses = "Group_CollectionBonuses";
    public const string Group_CollectionBonuses_ = "Group_CollectionBonuses_";
    public const string Group_Currency = "Group_Currency";
    public const string Group_Decorations = "Group_Decorations";
    public const string Group_Dialogs = "Group_Dialogs";
    public const string Group_DialogEntries_ = "Group_DialogEntries_";
    public const string Group_DuckCalls = "Group_DuckCalls";
    public const string Group_Events = "Group_Events";
    public const string Group_EventCurrencies = "Group_EventCurrencies";
    public const string Group_EventRewards_ = "Group_EventRewards_";
    public const string Group_ExpansionData = "Group_ExpansionData";
    public const string Group_ExpTable = "Group_ExpTable";
    public const string Group_General = "Group_General";
    public const string Group_Items = "Group_Items";
    public const string Group_ItemSubsets = "Group_ItemSubsets";
    public const string Group_ItemSubsetEntries_ = "Group_ItemSubsetEntries_";
    public const string Group_MiniGames = "Group_MiniGames";
    public const string Group_MicroEvents = "Group_MicroEvents";
    public const string Group_MicroEventPrefabParameters_ = "Group_MicroEventPrefabParameters_";
    public const string Group_Objectives_ = "Group_Objectives_";
    public const string Group_Prereqs = "Group_Prereqs";
    public const string Group_Prereqs_ = "Group_Prereqs_";
    public const string Group_Quests = "Group_Quests";
    public const string Group_Quests_ = "Group_Quests_";
    public const string Group_Recipes = "Group_Recipes";
    public const string Group_Rewards_ = "Group_Rewards_";
    public const string Group_RewardsBoxes = "Group_RewardsBoxes";
    public const string Group_Tasks = "Group_Tasks";
    public const string Group_Tasks_ = "Group_Tasks_";
    public const string Group_TempTasks_ = "Group_TempTasks_";
    public const string Group_TimerSpeedUps = "Group_TimerSpeedUps";
    public const string Group_TimerSpeedUps_ = "Group_TimerSpeedUps_";
    public const string Group_UnlockItems_ = "Group_UnlockItems_";
    public const string Group_Vehicles = "Group_Vehicles";
    public const string Group_Weapons = "Group_Weapons";

    
    /*==== PUBLIC VARIABLES ============================================*/
    public static ViewableItem generalSettings;					// General Settings

	/*==== PRIVATE VARIABLES ===========================================*/
	static Dictionary <string, List <SerializableSortedStrings> > prerequisites = new Dictionary<string, List<SerializableSortedStrings>>();         // cache of prereqs because it's somewhat expensive to build this list
	
	/// <summary>
	/// GetItemRarityColor matches a rarity string against each key's enum name, so "uncommon" gives
	/// the blue entry, while a rarity missing from this table gives white.
	/// </summary>
	public static Dictionary <Rarity, Color> itemRarityColors = new Dictionary<Rarity, Color>
	{
		{Rarity.common, new Color(0.000f, 0.950f, 0.000f)},
		{Rarity.uncommon, new Color(0.000f, 0.000f, 0.950f)},
        {Rarity.rare, new Color(0.95f, 0.000f, 0.95f)}
	};

    /*==== PUBLIC FUNCTIONS ============================================*/
    public static MainControlScript.CurrencyTypes GetCurrencyType( string type )
    {
        // Maps the spellings of a currency name used in data to the enum; any other string, null
        // included, falls to the default and is treated as soft currency.
        switch( type )
        {
            case "HardCurrency":
            case "Hard Cur":
                return MainControlScript.CurrencyTypes.HardCurrency;

            case "SoftCurrency":
            case "Soft Cur":
                return MainControlScript.CurrencyTypes.SoftCurrency;

            case "Exp":
                return MainControlScript.CurrencyTypes.XP;

            default:
                return MainControlScript.CurrencyTypes.SoftCurrency;
        }
    }

    public static MainControlScript.CurrencyTypes GetCurrencyType(ViewableItem item)
	{
		return GetCurrencyType (item.Properties);
	}

	public static MainControlScript.CurrencyTypes GetCurrencyType(SerializableSortedStrings item)
	{
		// Checked in the same order as GetItemCost: a non-empty event currency wins even when a
		// hard cost is also set, and hard wins over soft only when its parsed cost is above zero.
		if( !string.IsNullOrEmpty( item["Event Currency"] ) ) 
		{
			return MainControlScript.CurrencyTypes.EventCurrency;
		} 
		else if( OBMELIA_Class_Extenders.Int(item["Hard Currency Cost"]) > 0)
		{
			return MainControlScript.CurrencyTypes.HardCurrency;
		} 
		else 
		{
			return MainControlScript.CurrencyTypes.SoftCurrency;
		}
	}

    public static int GetItemCost(ViewableItem item, int amount = 1)
    {
        return GetItemCost(item.Properties, amount);
    }

    /// <summary>
    /// Uses the same priority as GetCurrencyType, event currency first, then a positive hard cost,
    /// then a positive soft cost, and multiplies the chosen unit cost by amount. For example a Hard
    /// Currency Cost of "5" with amount 3 gives 15, and a record with no positive cost gives 0.
    /// </summary>
    public static int GetItemCost(SerializableSortedStrings item, int amount = 1)
    {
        if (!string.IsNullOrEmpty(item["Event Currency"]))
        {
            // The event cost is returned even when it parses to zero, unlike the hard and soft
            // branches that need a value above zero.
            return OBMELIA_Class_Extenders.Int(item["Event Currency Cost"]) * amount;
        }
        else
        {
            int hardCurrencyCost = OBMELIA_Class_Extenders.Int(item["Hard Currency Cost"]);
            if (hardCurrencyCost > 0)
            {
                return hardCurrencyCost * amount;
            }
            else
            {
                int softCurrencyCost = OBMELIA_Class_Extenders.Int(item["Soft Currency Cost"]);
                if (softCurrencyCost > 0)
                {
                    return softCurrencyCost * amount;
                }
            }
        }

        return 0;
    }

    public static string GetCurrencyIconNameFromCurrencyType( string currencytype, bool includePath = false )
    {
        // check to see if this is an event currency
        ViewableItem currency = GenericEditor.GetItem( currencytype );
        // The string is first tried as an item ID, so an event currency record supplies its own
        // icon; only when no item is found is the string read as a currency name, so "Hard Cur"
        // ends at icon-coins.
        if( currency )
        {
            if( includePath )
            {
                return GetIconPathWithName( currency );
            }

            return currency["Icon"];
        }

        return GetCurrencyIconNameFromCurrencyType( GetCurrencyType( currencytype ), includePath );
    }

    /// <summary>
    /// Returns either a bare icon name or the full resource path depending on includePath.
    /// EventCurrency, and any type with no case here such as RealMoney, leaves both strings empty,
    /// so the caller gets string.Empty.
    /// </summary>
    public static string GetCurrencyIconNameFromCurrencyType( MainControlScript.CurrencyTypes currencytype, bool includePath = false )
    {
        string iconName = string.Empty;
        string iconPath = string.Empty;
        
        switch ( currencytype )
        {
            case MainControlScript.CurrencyTypes.HardCurrency:
                iconName = iconHardCur;
                iconPath = iconHardCurDir;
                break;
            
            case MainControlScript.CurrencyTypes.SoftCurrency:
                iconName = iconSoftCur;
                iconPath = iconSoftCurDir;
                break;
            
            case MainControlScript.CurrencyTypes.XP:
                iconName = iconXP;
                iconPath = iconXPDir;
                break;
            
            case MainControlScript.CurrencyTypes.EventCurrency:
                Debug.LogError( "To GetCurrencyIconNameFromCurrencyType for EventCurrency call GetCurrencyIconNameFromCurrencyType ( string currencytype, bool includePath = false )" );
                break;
        }

        if( includePath )
        {
            return iconPath;
        }
        else
        {
            return iconName;
        }
    }

    /// <summary>
    /// The plural setting is read only when amount is above 1, so amounts of 1, 0 or below all use
    /// the singular key; for example amount 2 with SoftCurrency reads "Soft Currency Display Name
    /// Plural" from generalSettings.
    /// </summary>
    public static string GetCurrencyName(int amount, MainControlScript.CurrencyTypes currencytype)
    {
        switch (currencytype)
        {
            case MainControlScript.CurrencyTypes.SoftCurrency:
                return generalSettings["Soft Currency Display Name" + (amount > 1 ? " Plural" : string.Empty)];
                
            case MainControlScript.CurrencyTypes.HardCurrency:
                return generalSettings["Hard Currency Display Name" + (amount > 1 ? " Plural" : string.Empty)];
                
            case MainControlScript.CurrencyTypes.XP:
                return "XP";
                
            case MainControlScript.CurrencyTypes.RealMoney:
                return "$";
                
            // Event currency names live on their own records, so callers use the string overload
            // below; this path logs and returns an empty string.
            case MainControlScript.CurrencyTypes.EventCurrency:
                Debug.LogError("To GetCurrencyName for EventCurrency look it up yourself");
                break;
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns the event currency's display name whatever the amount, and the literal "Error" when
    /// the ID does not resolve to an item.
    /// </summary>
    public static string GetCurrencyName( int amount, string eventCurrencyID )
    {
        ViewableItem item = GenericEditor.GetItem( eventCurrencyID );
        if( item )
        {
            return item["Display Name"];
        }

        return "Error";
    }

    public static string GetIconPathWithName(ViewableItem item)
	{
		return GetIconPathWithName (item.Properties);
	}

	/// <summary>
	/// For tasks and quests the icon name is replaced in the same order GetIconPath uses to choose
	/// the folder, building first, then character, then item, so name and folder always match. For
	/// example a Quest whose "Icon Building" is "farm" gives "Icons/Buildings/farm", and a Quest
	/// with none of the three gives its own "Icon" under the quests folder.
	/// </summary>
	public static string GetIconPathWithName(SerializableSortedStrings data)
	{
		string iconName = data["Icon"];

		switch (data["Tag"]) 
		{
		case "Task":
		case "Quest":
			if (!String.IsNullOrEmpty (data ["Icon Building"]))
			{
				iconName = data["Icon Building"];
			}
			else if (!String.IsNullOrEmpty (data ["Icon Character"]))
			{
				iconName = data["Icon Character"];
			}
			else if (!String.IsNullOrEmpty (data ["Icon Item"]))
			{
				iconName = data["Icon Item"];
			}
			break;
		}

		return GetIconPath (data) + iconName;
	}

	public static string GetIconPath(ViewableItem item)
	{
		return GetIconPath (item.Properties);
	}

	/// <summary>
	/// Chooses the icon folder from the record's Tag; any tag not listed, including the item-like
	/// tags grouped at the end, falls to the items folder.
	/// </summary>
	public static string GetIconPath(SerializableSortedStrings data)
	{
		switch (data["Tag"]) 
		{
		case "Building":
			return dirIconsBuildings;
			
		case "Character":
			return dirIconsCharacters;

		case "Decoration":
			return dirIconsDecorations;

		case "Duck Call":
			return dirIconsDuckCalls;

		case "Task":
		case "Quest":
			if (!String.IsNullOrEmpty (data ["Icon Building"]))
			{
				return dirIconsBuildings;
			}
			else if (!String.IsNullOrEmpty (data ["Icon Character"]))
			{
				return dirIconsCharacters;
			}
			else if (!String.IsNullOrEmpty (data ["Icon Item"]))
			{
				return dirIconsItems;
			}
			else
			{
				return dirIconsQuests;
			}
			
		case "Recipe":
			return dirIconsRecipes;
			
		case "Vehicle":
			return dirIconsVehicles;
			
		case "Weapon":
			return dirIconsWeapons;

		case "Event":
			return dirIconsEvents;

        case "Event Currency":
        case "MiniGame":
        case "Rewards Box":
        case "Currency":
        case "Timer Speed Up":
        case "Collection Bonus":
        case "Item":
        default:
			return dirIconsItems;
		}
	}

	/// <summary>
	/// Builds one sentence per group of matching collection bonuses, for example "+10% XP and item
	/// drop rate for &lt;duration&gt; when collecting from all buildings." With showTimeLeft it
	/// uses the bonuses currently running for the source item and shows their remaining time;
	/// otherwise it uses the bonuses configured for the item and shows their configured duration.
	/// </summary>
	public static string GenerateSharedCollectionBonusName(ViewableItem sourceItem, bool showTimeLeft) 
	{
		StringBuilder cbBuilder = new StringBuilder ();
		List<ViewableItem> cbItems = new List<ViewableItem>();

        // get a list of the collection bonus viewable items
        if ( showTimeLeft ) 
		{
            // get a list of the collection bonuses that are active for this sourceItem
			foreach (CollectionBonus cb in MainControlScript.Instance.collectionBonuses) 
			{
				// Running bonuses are picked by the ID of the item that produced them, not by the
				// bonus record's own ID.
				if (cb.sourceItemId == sourceItem.ID) 
				{
					cbItems.Add (cb.data);
				}
			}
		} 
		else 
		{
			// get a list of the collection bonuses associated with this source item
			List<ViewableItem> group = GenericEditor.GetGroup (Group_CollectionBonuses_ + sourceItem.ID);
			if (group != null) 
			{
				// Each group entry holds a "Pointer" to the real bonus record; entries whose
				// pointer does not resolve are dropped before the records are kept.
				cbItems = (from p in (from p in @group
                                        select new {
                                            Parent = p,
                                            Item = GenericEditor.GetItem (p ["Pointer"])

                }).Where (a => a.Item)
							select p.Item).ToList ();
			}
		}

        // group the items by increase, duration, target and building
        if (cbItems != null) 
		{
            // Bonuses with the same increase, duration, target and building are joined into one
            // sentence, so several bonus types can share one line.
            Dictionary<string, List<ViewableItem>> groupedCbItems = GroupCommonCollectionBonuses(cbItems);

            string[] keys = groupedCbItems.Keys.ToArray();

            for (int keyIndex = 0; keyIndex < keys.Length; keyIndex++)
            {
                List<ViewableItem> group = groupedCbItems[keys[keyIndex]];
                ViewableItem firstItem = group[0];
                
                List<string> typeList = new List<string>();
                // Only three Type values produce text; any other type adds nothing, and a type
                // already listed is not repeated, so two XP bonuses in one group still read "XP"
                // once.
                foreach( ViewableItem item in group )
                {
                    string typeName = string.Empty;
                    if( item["Type"] == "XP" )
                    {
                        typeName = "XP";
                    }
                    else if( item["Type"] == "Soft Currency" )
                    {
                        typeName = GetCurrencyName( 2, MainControlScript.CurrencyTypes.SoftCurrency );
                    }
                    else if( item["Type"] == "Drop Chances" )
                    {
                        typeName = "item drop rate";
                    }

                    if( !string.IsNullOrEmpty( typeName ) && !typeList.Contains( typeName ) )
                    {
                        typeList.Add( typeName );
                    }
                }

                string typeSentence = GameUtil.CreateSentence( typeList );
                string duration = string.Empty;
                if (showTimeLeft)
                {
                    // The remaining time comes from the running bonus whose tool ID equals the
                    // first record's ID, measured against InternetChecker.dateTimeNow; when no
                    // such bonus exists the duration stays empty.
                    CollectionBonus existingBonus = MainControlScript.Instance.collectionBonuses.FirstOrDefault(a => a.toolId == firstItem.ID);
                    if (existingBonus != null)
                    {
                        duration = GameUtil.FormatTimeSpan(existingBonus.finishTime - InternetChecker.dateTimeNow);
                    }
                }
                else
                {
                    duration = GameUtil.FormatTimeSpan(OBMELIA_Class_Extenders.Float(firstItem["Duration Minutes"]));
                }
                
                cbBuilder.Append(string.Format("+{0}% {1} for {2} ", firstItem["% Increase"], typeSentence, duration));

                cbBuilder.Append("when collecting from ");
                // "All" is a reserved value meaning every building; any other value is read as a
                // building ID.
                if (firstItem["Building"] == "All")
                {
                    cbBuilder.Append("all buildings");
                }
                else
                {
                    ViewableItem building = GenericEditor.GetItem (firstItem["Building"]);
                    if (building)
                    {
                        // The plural display name is preferred, and when it is blank the singular
                        // name with an "s" appended is used instead.
                        if (!String.IsNullOrEmpty (building["Display Name Plural"]))
                        {
                            cbBuilder.Append (building["Display Name Plural"]);
                        }
                        else
                        {
                            cbBuilder.Append (building["Display Name"] + "s");
                        }
                    }
                }
                cbBuilder.Append(".");
            }
        }

		return cbBuilder.ToString ();
	}

    // break a collection of collection bonuses into a dictionary grouped by their shared bonus values
    public static Dictionary<string, List<ViewableItem>> GroupCommonCollectionBonuses( List<ViewableItem> collectionBonuses )
    {
        Dictionary<string, List<ViewableItem>> returnVal = new Dictionary<string, List<ViewableItem>>();

        foreach (ViewableItem item in collectionBonuses)
        {
            StringBuilder taskIdStrBuilder = null;

            string key = string.Format("{0};{1};{2};{3}", item["% Increase"], item["Duration Minutes"], item["Target"], taskIdStrBuilder == null ? item["Building"] : taskIdStrBuilder.ToString());

            List<ViewableItem> o = null;
            if (!returnVal.TryGetValue(key, out o))
            {
                o = new List<ViewableItem>();
                returnVal.Add(key, o);
            }

            o.Add(item);
            returnVal[key] = o;
        }

        return returnVal;
    }

    /// <summary>
    /// Describes a single bonus with its configured duration; the TimeSpan passed on is ignored
    /// because useTimeLeft is false.
    /// </summary>
    public static string GenerateCollectionBonusName(ViewableItem item)
    {
        return GenerateCollectionBonusName(item, new TimeSpan(), false);
    }

    /// <summary>
    /// Describes a single bonus showing the supplied remaining time in place of the configured
    /// duration.
    /// </summary>
    public static string GenerateCollectionBonusName(ViewableItem item, TimeSpan timeLeft)
    {
        return GenerateCollectionBonusName(item, timeLeft, true);
    }

    public static string GenerateCollectionBonusName(ViewableItem item, TimeSpan timeLeft, bool useTimeLeft)
    {
        // Soft Currency is shown as its plural display name, and every other Type is printed as
        // stored in the record; the building name follows the word "on".
        string buffName = string.Format("+{0}% {1} for {2} on ", item["% Increase"], item["Type"] == "Soft Currency" ? GetCurrencyName(2, MainControlScript.CurrencyTypes.SoftCurrency) : item["Type"], useTimeLeft ? GameUtil.FormatTimeSpan(timeLeft) : GameUtil.FormatTimeSpan(OBMELIA_Class_Extenders.Float(item["Duration Minutes"])));
        if (item["Building"] == "All")
        {
            buffName += "all buildings";
        }
        else
        {
            ViewableItem building = GenericEditor.GetItem (item["Building"]);
            // As in the shared version, a building id that does not resolve adds no building name.
            if (building)
            {
                if (!System.String.IsNullOrEmpty(building["Display Name Plural"]))
                {
                    buffName += building["Display Name Plural"];
                } else
                {
                    buffName = buffName + building["Display Name"] + "s";
                }
            }
        }
        return buffName;
    }

    public static Color GetItemRarityColor(ViewableItem item)
    {
        string rarityStr = item["Rarity"];
        return GetItemRarityColor(rarityStr);
    }

    public static Color GetItemRarityColor(SerializableSortedStrings data)
    {
        string rarityStr = data["Rarity"];
        return GetItemRarityColor(rarityStr);
    }

    /// <summary>
    /// The match is case-sensitive against the enum member names, so "common" matches while
    /// "Common", an empty string or null gives Color.white.
    /// </summary>
    public static Color GetItemRarityColor(string rarityStr)
    {
        foreach (KeyValuePair<Rarity, Color> kvp in itemRarityColors)
        {
            if (kvp.Key.ToString() == rarityStr)
            {
                return kvp.Value;
            }
        }
        return Color.white;
    }

    public static bool SetRarityIcon(Transform ui, ViewableItem item)
    {
        return SetRarityIcon(ui, item["Rarity"]);
    }

    public static bool SetRarityIcon(Transform ui, SerializableSortedStrings item)
    {
        return SetRarityIcon(ui, item["Rarity"]);
    }
    
    /// <summary>
    /// Loads the icon from the rarity icon folder named after the rarity string and returns whether
    /// the UI object is active afterwards, so callers can lay out around a hidden icon. The object
    /// is switched off when the rarity is empty or the icon cannot be set.
    /// </summary>
    public static bool SetRarityIcon(Transform ui, string rarityStr)
    {
        if (String.IsNullOrEmpty(rarityStr))
        {
            OBMELIA_Class_Extenders.SetActive(ui, false);
        }

        if (!OBMELIA_NGUI_Extender.SetIconKeepSizePreserveRatio(ui, dirIconsRarity + rarityStr, true))
        {
            OBMELIA_Class_Extenders.SetActive(ui, false);
        }
        
        // The result is activeSelf, the object's own flag, so it does not reflect whether a parent
        // is hidden.
        return ui.gameObject.activeSelf;
    }

    // builds the internal lookups to prerequisites
    public static List<SerializableSortedStrings> GetPrerequisites (string id)
    {
        List<SerializableSortedStrings> retVal = null;
        // Nothing in this class removes entries from the cache, so a list built once stays in use
        // for that ID.
        if (false == prerequisites.TryGetValue(id, out retVal))
        {
            Func<string, List<SerializableSortedStrings>> getPrereqsFromTable = delegate(string tableSubstring)
            {
                // Group names are built as "Group_Prereqs" plus a table name, an underscore and
                // the ID; for example table "Building" and ID "42" read
                // "Group_PrereqsBuilding_42". A missing group gives an empty list, so every ID
                // gets a list even with no prerequisites.
                List<ViewableItem> group = GenericEditor.GetGroup(string.Format("{0}{1}_{2}", Group_Prereqs, tableSubstring, id));
                if (group != null)
                {
                    return (from entry in 
                                @group 
                                select new { 
                                        Parent = entry, 
                                        Item = GenericEditor.GetItem(entry["Pointer"])
                                }).Where(a => a.Item).Select(a => a.Item.Properties).ToList<SerializableSortedStrings>();
                }
                return new List<SerializableSortedStrings>();
            };
            // The tables are read in this fixed order, so building prerequisites come first in the
            // returned list and vehicle prerequisites last.
            retVal = getPrereqsFromTable("Building");
            retVal.AddRange(getPrereqsFromTable("Decor"));
            retVal.AddRange(getPrereqsFromTable("Character"));
            retVal.AddRange(getPrereqsFromTable("Quest"));
            retVal.AddRange(getPrereqsFromTable("Vehicle"));

            prerequisites.Add(id, retVal);
        }

        return retVal;
    }

    /// <summary>
    /// Returns the prerequisites that the player has not met yet, in the same order as the
    /// prerequisite list. Passing cachedPrereqs skips the lookup; an empty list means everything is
    /// met.
    /// </summary>
    public static List<SerializableSortedStrings> GetPrerequisitesNeeded(string id, bool vehicleMustBeFueled, List <SerializableSortedStrings> cachedPrereqs = null, QuestState questPrereqMetState = QuestState.accepted | QuestState.completed)
    {
        List<SerializableSortedStrings> prereqs;
        if (cachedPrereqs == null)
        {
            prereqs = GetPrerequisites(id);
        }
        else
        {
            prereqs = cachedPrereqs;
        }

        //extract the prereqs that are not met
        List<SerializableSortedStrings> unmetPrereqs = new List<SerializableSortedStrings>(prereqs.Count);
        foreach (SerializableSortedStrings item in prereqs)
        {
            string guid = item["Guid"];
            switch (item["Tag"])
            {
                case "Quest":
                    {
                        // A quest prerequisite counts as met when any quest with that ID is in one
                        // of the states in questPrereqMetState, which by default allows both
                        // accepted and completed quests.
                        List<Quest> quests = QuestManager.GetQuests(questPrereqMetState, (Quest a) =>
                        {
                            return a.questID == guid ;
                        });
                        if (quests == null || quests.Count == 0)
                        {
                            unmetPrereqs.Add(item);
                        }
                        break;
                    }
                case "Building":
                case "Decoration":
                    {
                        // Buildings and decorations count as met when at least one placed
                        // decoration's data has that ID; entries with no data are skipped before
                        // their ID is read.
                        if (MainControlScript.Instance.decorations.Count((Decoration a) =>
                        {
                            return a.data && a.data.ID == guid;
                        }) <= 0)
                        {
                            unmetPrereqs.Add(item);
                        }
                        break;
                    }
                // Every other tag, such as Character or Vehicle, counts as met when the inventory
                // holds at least one of the item.
                default:
                    {
                        int itemQuantity = Inventory.GetItemQuantity(guid);
                        if (itemQuantity <= 0)
                        {
                            unmetPrereqs.Add(item);
                        }
                        break;
                    }
            }
        }
        return unmetPrereqs;
    }

    /// <summary>
    /// The version check runs first, so an unsupported build reports updateRequired whatever the
    /// device. Device names are matched without regard to case against each entry's "Display Name",
    /// the blocked list is checked before the warned list so a device in both is blocked, and a
    /// null device type skips both lists.
    /// </summary>
    public static DeviceSupportType GetDeviceSupportType(string deviceType)
    {
        bool gameVersionSupported = IsGameVersionSupported(Plugins.m.buildNumber);
        
        if (!gameVersionSupported)
        {
            return DeviceSupportType.updateRequired;
        }

        if (deviceType != null)
        {
            deviceType = deviceType.ToLower();

            List<ViewableItem> blockedDevices = GenericEditor.GetGroup("Group_BlockedDevices");
            if (blockedDevices != null)
            {
                for (int i = 0; i < blockedDevices.Count; ++i)
                {
                    ViewableItem vi = blockedDevices[i];
                    if (vi["Display Name"].ToLower() == deviceType)
                    {
                        return DeviceSupportType.deviceBlocked;
                    }
                }
            }

            List<ViewableItem> warnedDevices = GenericEditor.GetGroup("Group_WarnedDevices");
            if (warnedDevices != null)
            {
                for (int i = 0; i < warnedDevices.Count; ++i)
                {
                    ViewableItem vi = warnedDevices[i];
                    if (vi["Display Name"].ToLower() == deviceType)
                    {
                        return DeviceSupportType.deviceWarned;
                    }
                }
            }
        }
        return DeviceSupportType.supported;
    }

    public static bool IsGameVersionSupported(string gameVersion, string minStr = null, string maxStr = null)
    {
        int[] min = null;
        int[] max = null;
        int[] game = null;

        // An unparseable game version is logged and treated as supported, so a bad build number
        // never blocks play.
        if (!ParseGameVersion(gameVersion, out game))
        {
            Debug.LogError("Cannot parse game version from: " + (gameVersion != null ? gameVersion : "null"));
            return true;
        }

        // Only null bounds fall back to generalSettings; the tests pass empty strings to keep the
        // settings out of the check.
        if (minStr == null)
            minStr = generalSettings["Minimum Supported Version"];
        if (maxStr == null)
            maxStr = generalSettings["Maximum Supported Version"];

        ParseGameVersion(minStr, out min);
        // Both bounds are compared only after the maximum parses, and both are inclusive. For
        // example "1.5.5" with bounds "1.5.4" and "1.5.5" is not below the minimum and compares
        // equal to the maximum, so it is supported; an empty maximum such as the "" in the tests
        // skips the comparisons and the result is true.
        if (ParseGameVersion(maxStr, out max))
        {
            if (ToolHelper.CompareGameVersion(game, min) < 0)
            {
                return false;
            }
            else if (ToolHelper.CompareGameVersion(game, max) > 0)
            {
                return false;
            }
        }

        // all bounds checks passed
        return true;
    }

    /// <summary>
    /// Compares version parts in order and returns at the first difference: {0,0,9} against {0,1,0}
    /// differs at index 1 where 0 is less than 1, giving -1. Only the parts both arrays have are
    /// compared, so when one array is a prefix of the other the result is 0.
    /// </summary>
    public static int CompareGameVersion(int[] a, int[] b)
    {
        for (int i = 0; i < a.Length && i < b.Length; ++i)
        {
            if (a[i] < b[i])
                return -1;
            else if (a[i] > b[i])
                return 1;
        }
        return 0;
    }

    /// <summary>
    /// Accepts exactly three dot-separated integers. res is always assigned, so callers may use it
    /// even when false is returned, and it holds zeros except for parts parsed before a failure;
    /// for example "1.x.3" returns false with {1,0,0}, and "1.2" returns false with {0,0,0}.
    /// </summary>
    public static bool ParseGameVersion(string gameVersion, out int[] res)
    {
        res = new int[] { 0, 0, 0 };
        if (!String.IsNullOrEmpty(gameVersion))
        {
            string[] parts = gameVersion.Split('.');
            if (parts.Length == res.Length)
            {
                bool allSubpartsParsedOK = true;
                for (int i = 0; i < res.Length && allSubpartsParsedOK; ++i)
                {
                    // int.TryParse accepts leading zeros, so "0.10.09" parses to {0,10,9},
                    // matching the test below.
                    if (!int.TryParse(parts[i], out res[i]))
                    {
                        res[i] = 0;
                        allSubpartsParsedOK = false;
                    }
                }

                if (allSubpartsParsedOK)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Checks only as many positions as expectedResult has and logs the first mismatch with both
    /// arrays printed; a string that fails to parse is logged and returns false.
    /// </summary>
    public static bool TestParseGameVersion(string gameVersion, int[] expectedResult)
    {
        int[] a = null;

        if (ParseGameVersion(gameVersion, out a))
        {
            for (int i = 0; i < expectedResult.Length; ++i)
            {
                if (a[i] != expectedResult[i])
                {
                    Debug.LogError("Index " + i + ", " +
                                    "with value " + a[i] + ", " +
                                    "failed to match expected value " + expectedResult[i] + ". " +
                                    "Parsed value " + IntArrayToString(a) + ", " +
                                    "expected value " + IntArrayToString(expectedResult));
                    return false;
                }
            }
            return true;
        }
        else
        {
            Debug.LogError("Parse failed on " + gameVersion);
        }

        return false;
    }

    /// <summary>
    /// A self-check that reports failures only through Debug.LogError and never throws, so it must
    /// be run with the log in view. The boolean results of the parse tests are ignored because
    /// those calls log their own failures.
    /// </summary>
    public static void TestGameVersionFunctions()
    {
        TestParseGameVersion("1.2.3", new int[] { 1, 2, 3 });
        TestParseGameVersion("0.10.09", new int[] { 0, 10, 9 });
        TestParseGameVersion("07.06.50", new int[] { 7, 6, 50 });

        if (CompareGameVersion(new int[] { 0, 0, 9 }, new int[] { 0, 1, 0 }) >= 0)
        {
            Debug.LogError("Test CompareGameVersion failed");
        }
        if (CompareGameVersion(new int[] { 1, 2, 3 }, new int[] { 1, 2, 3 }) != 0)
        {
            Debug.LogError("Test CompareGameVersion failed");
        }
        if (CompareGameVersion(new int[] { 1, 5, 3 }, new int[] { 1, 2, 3 }) <= 0)
        {
            Debug.LogError("Test CompareGameVersion failed");
        }

        if (!IsGameVersionSupported("1.0.1", "", ""))
        {
            Debug.LogError("Test IsGameVersionSupported failed");
        }

        if (!IsGameVersionSupported("1.2.3", "1.2.3", "1.5.0"))
        {
            Debug.LogError("Test IsGameVersionSupported failed");
        }
        if (!IsGameVersionSupported("1.5.5", "1.0.0", "2.0.0"))
        {
            Debug.LogError("Test IsGameVersionSupported failed");
        }
        if (!IsGameVersionSupported("1.5.5", "1.5.4", "1.5.5"))
        {
            Debug.LogError("Test IsGameVersionSupported failed");
        }
        if (!IsGameVersionSupported("9.9.9", "9.9.9", "9.9.9"))
        {
            Debug.LogError("Test IsGameVersionSupported failed");
        }
        // "0.0.01" parses to {0,0,1}, which is below the minimum {0,0,41}, so the version must be
        // reported unsupported.
        if (IsGameVersionSupported("0.0.01", "0.0.41", "0.0.90"))
        {
            Debug.LogError("Test IsGameVersionSupported failed");
        }
        if (IsGameVersionSupported("0.0.96", "0.0.99", "0.1.0"))
        {
            Debug.LogError("Test IsGameVersionSupported failed");
        }
        // {0,1,1} is above the maximum {0,0,90} because the middle part 1 beats 0 before the last
        // part is looked at.
        if (IsGameVersionSupported("0.1.01", "0.0.41", "0.0.90"))
        {
            Debug.LogError("Test IsGameVersionSupported failed");
        }
    }

    /// <summary>
    /// Formats {1,2,3} as "( 1, 2, 3 )"; the last element gets no trailing comma, and an empty
    /// array gives "(  )".
    /// </summary>
    public static string IntArrayToString(int[] intArray)
    {
        StringBuilder sb = new StringBuilder("( ");
        for (int i = 0; i < intArray.Length; ++i)
        {
            if (i != intArray.Length - 1)
                sb.Append(intArray[i] + ", ");
            else
                sb.Append(intArray[i]);
        }
        sb.Append(" )");
        return sb.ToString();
    }
}
