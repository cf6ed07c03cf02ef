/*
 * Loads an exported XML game-data file into static lookup tables and answers queries against them.
 * LoadGameData picks bytes from Plugins.m.rgGameVariables, a disk file or a Resources asset, and
 * passes them to a temporary GenericEditor whose GameDataLoaded deserializes categories, items,
 * subcategories and name/data pairs. Each category except Group_Text becomes a ViewableGroup in
 * StaticData, and items are registered by ID in allItemsDict, while Group_Text fills
 * Localizations. GetGroup and its wrappers query these tables through colon-separated filters, so
 * a load must run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System.Linq;

[System.Serializable]
public class ViewableDictionary : Dictionary<string, object> {
    [HideInInspector]
	public string Name;
	public List<string> ViewableStrings;
	public List<ViewableGroup> ViewableGroups;
	public List<ViewableDictionary> ViewableDicts;

	/// <summary>
	/// The key under which GameDataLoaded files this dictionary in its group; a Guid property
	/// overrides the exported ID.
	/// </summary>
	public string UniqueID;

	/// <summary>
	/// Hides Dictionary.Add, so it runs only through a ViewableDictionary reference, and value must
	/// be non-null because GetType is called on it. Strings are mirrored as "key|value", and groups
	/// are renamed to the key. A duplicate key is logged rather than thrown, though the mirror list
	/// still gets the entry.
	/// </summary>
	public void Add( string key, object value ) {
		if( value.GetType() == typeof( string ) ) {
			if( this.ViewableStrings == null )
				this.ViewableStrings = new List<string>();
			this.ViewableStrings.Add( key + "|" + value );
		}
		if( value.GetType() == typeof( ViewableGroup ) ) {
			if( this.ViewableGroups == null )
				this.ViewableGroups = new List<ViewableGroup>();
			(value as ViewableGroup).Name = key;
			this.ViewableGroups.Add( value as ViewableGroup );
		}
		if( value.GetType() == typeof( ViewableDictionary ) ) {
			if( this.ViewableDicts == null )
				this.ViewableDicts = new List<ViewableDictionary>();
			this.ViewableDicts.Add( value as ViewableDictionary );
		}
		
		if( !this.ContainsKey( key ) )
			base.Add( key, value );
		else
			Debug.Log( "error in add key " + key + "\nUniqueID = " + this.UniqueID );
	}
	/// <summary>
	/// Plain Dictionary.Add: there is no mirroring, and a duplicate key throws ArgumentException.
	/// </summary>
	public void BaseAdd( string key, object value ) {
		base.Add( key, value );
	}
	/// <summary>
	/// Returns null both when the key is missing, after a warning, and when the stored value is not
	/// a string.
	/// </summary>
	public string GetProp( string name ) {
		object ret;
		bool success = this.TryGetValue( name, out ret );
		if( success != true )
			Debug.LogWarning( "Couldn't find Tool Item Property: " + name + " My Name: " + this.Name );
		return ret as string;
	}
	
	public override string ToString() {
		System.Text.StringBuilder sbuilder = new System.Text.StringBuilder();
		foreach( KeyValuePair<string, object> entry in this ) {
			sbuilder.Append( "\t" + entry.Key + " | " + entry.Value + "\n" );
		}
		return sbuilder.ToString();
	}
}
[System.Serializable]
public class ViewableGroup {
	[HideInInspector]
	public string Name;

	public ViewableDictionary ItemDictByID;
	public ViewableDictionary FirstItem;
}

[System.Serializable]
public class ViewableItem {
	public SerializableSortedStrings Properties;

	public string Name;
	public string UniqueID;
	
	/// <summary>
	/// Copies only entries whose value is a non-empty string, then calls Sort once. Example:
	/// {Damage:"5", Note:""} keeps only Damage.
	/// </summary>
	public ViewableItem( string name, string uniqueID, ViewableDictionary properties ) {
		this.Name = name;
		this.UniqueID = uniqueID;
		this.Properties = new SerializableSortedStrings();
		
		foreach( KeyValuePair<string, object> entry in properties ) {
			string s = entry.Value as string;
			if( !string.IsNullOrEmpty( s ) ) {
				this.Properties.AddFastSequential( entry.Key, s );
			}
		}
		this.Properties.Sort();
	}

	public string ID { get { return this.UniqueID; } }
	/// <summary>
	/// Returns null and ignores writes while the property table or its Items is null; otherwise it
	/// forwards to the table's indexer.
	/// </summary>
	public string this[string key] {
		get {
			if( this.Properties != null && this.Properties.Items != null )
				return this.Properties[key];
			return null;
		}
		set {
			if( this.Properties != null && this.Properties.Items != null )
				this.Properties[key] = value;
		}
	}

	/// <summary>
	/// Unlike the indexer, these read Properties without a null check before converting the
	/// returned string.
	/// </summary>
	public string GetProp( string name ) {
		return this.Properties[name];
	}
	public float GetPropFloat( string name ) {
		return this.Properties[name].Float();
	}
	public bool GetPropBool( string name ) {
		return this.Properties[name].Bool();
	}
	public int GetPropInt( string name ) {
		return this.Properties[name].Int();
	}
	public override string ToString() {
		System.Text.StringBuilder sbuilder = new System.Text.StringBuilder();
		sbuilder.Append( string.Format("\nName | {0}\nID | {1}\nItems:\n{2}", this.Name, this.UniqueID, this.Properties.ToString() ) );
		return sbuilder.ToString();
	}

	/// <summary>
	/// Two items are equal when their UniqueID strings match, whatever their names or properties;
	/// null and non-ViewableItem arguments are unequal.
	/// </summary>
	public override bool Equals( object obj ) {
      // If parameter is null return false.
		if( obj == null )
			return false;
		
      // If parameter cannot be cast to ViewableItem return false.
		ViewableItem p = obj as ViewableItem;
		if( p == null )
			return false;
		
      // Return true if the fields match:
		return(UniqueID == p.UniqueID);
	}
	
	public bool Equals( ViewableItem p ) {
      // If parameter is null return false:
		if( p == null )
			return false;
		
      // Return true if the fields match:
		return (this.UniqueID == p.UniqueID);
	}
	
	public override int GetHashCode() {
		return base.GetHashCode();
	}
	
	public static implicit operator bool( ViewableItem a )  
	{  
		return !System.Object.ReferenceEquals ( null, a );  
	}  

}

public class GenericEditor : MonoBehaviour {
	public static System.Action OnGameDataLoadedCallback;
	public string loadFile = "Game Data";
	[NonSerialized]
	static bool debug = false;
	public static bool loaded = false;
	public bool DebugMode;
	public static Dictionary<string, string> Localizations = new Dictionary<string, string>();
	
	static ViewableDictionary _Data;
	/// <summary>
	/// Every loaded item keyed by UniqueID, plus one entry per category keyed by its name.
	/// </summary>
	static Dictionary<string, ViewableItem> allItemsDict = new Dictionary<string, ViewableItem>();
	
	/// <summary>
	/// Cache of GetGroup results for filters with at most one colon, keyed by the full filter
	/// string.
	/// </summary>
	static Dictionary<string, List<ViewableItem>> allGroups = new Dictionary<string, List<ViewableItem>>();
	
	public static ViewableDictionary StaticData {
		get {
			if( _Data != null )
				return _Data;
			_Data = new ViewableDictionary();
			return _Data;
		}
	}
	
	/// <summary>
	/// AddComponent runs this at once, keeping the loader alive across a scene load until
	/// GameDataLoaded destroys it.
	/// </summary>
	private void Awake() {
		DontDestroyOnLoad( this.gameObject );
	}

	/// <summary>
	/// Resets every static table and the loaded flag; OnGameDataLoadedCallback is kept.
	/// </summary>
	public static void ClearAll() {
		Localizations.Clear();
		StaticData.Clear();
		_Data.Clear();
		Debug.Log( "[GenericEditor.LoadGameData] clear old items, count = " + allItemsDict.Count );

		allItemsDict.Clear();
		if( allGroups != null ) {
			allGroups.Clear();
		}
		
		loaded = false;
	}
	
	/// <summary>
	/// Call ClearAll before a second load. This method leaves allItemsDict and allGroups untouched,
	/// and their Add calls reject repeated IDs.
	/// </summary>
	public static bool LoadGameData( string file, bool rawFile = false )
	{
		Localizations.Clear();
		StaticData.Clear();
		_Data.Clear();
		
		loaded = false;
		// Loading is synchronous: GameDataLoaded finishes and destroys this object before
		// LoadGameData returns true.
		GameObject obj = new GameObject( "tool obj" );
		if( obj != null ) {
			GenericEditor easyObj = obj.AddComponent< GenericEditor >();
			easyObj.loadFile = file;
			
			// Downloaded or cached variables take priority; disk and Resources are used only when
			// these are disabled or empty.
			if (Plugins.m.useRGGameVariables && (Plugins.m.rgGameVariables != null) && (Plugins.m.rgGameVariables.Length > 0)) {
				Debug.Log("[GenericEditor.LoadGameData] Game_Data Loaded from Plugins.m.rgGameVariables, maybe downloaded new or used old download or used Resources file.");
				easyObj.GameDataLoaded(Plugins.m.rgGameVariables);
			} else {
				if (Plugins.m.useRGGameVariables) {
					Debug.LogError("Could not use RG Game variables for tool data! Falling back on Resources/Game_Data.xml");
				}
				if( rawFile == true ) {
					// A missing file returns false and discards the loader.
					if( !System.IO.File.Exists( file ) ) {
						Destroy( obj );
						return false;
					}
					System.IO.FileStream fs2 = System.IO.File.OpenRead( file );
					byte[] data2 = new byte[ fs2.Length ];
					
					fs2.Read( data2, 0, data2.Length );
					easyObj.GameDataLoaded( data2 );
				} else {
					TextAsset filesInResources = Resources.Load( file ) as TextAsset;
					if( filesInResources == null ) {
						Destroy( obj );
						return false;
					}
					Debug.Log("[GenericEditor.LoadGameData] loaded file from resources " + filesInResources.name );
					easyObj.GameDataLoaded( filesInResources.bytes );
				}
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Parses the XML bytes into the static tables, then sets loaded, fires
	/// OnGameDataLoadedCallback and destroys the loader object, in that order.
	/// </summary>
	private void GameDataLoaded( byte[] data ) {
		if( debug ) {
			Debug.Log("[GenericEditor.GameDataLoaded] loaded file from resources data.Length = " + data.Length );
		}

		CrafterExportData ImportedData = null;

		using (System.IO.MemoryStream stream = new System.IO.MemoryStream(data)) {
			if( debug ) {
				Debug.Log("[GenericEditor.GameDataLoaded] new MemoryStream( data )" );
			}
			System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(CrafterExportData));
			if( debug ) {
				Debug.Log("[GenericEditor.GameDataLoaded] new XmlSerializer( typeof(CrafterExportData) )" );
			}
			System.Xml.XmlReaderSettings readerSettings = new System.Xml.XmlReaderSettings();
			// A null resolver stops the reader from fetching any external resource that the XML
			// refers to.
			readerSettings.XmlResolver = null;
			using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(stream, readerSettings)) {
				ImportedData = (CrafterExportData)xmlSerializer.Deserialize(reader);
			}
		}
		if( debug ) {
			Debug.Log("[GenericEditor.GameDataLoaded] (CrafterExportData)xmlSerializer.Deserialize(stream); ImportedData.WorldData.Count = " + ImportedData.WorldData.Count );
		}

        if ( _Data == null )
        {
            _Data = new ViewableDictionary();
            _Data.Name = "All Groups";
        }

		foreach( MainCategoryDataItems worldData in ImportedData.WorldData ) {
			ViewableGroup newGroup = new ViewableGroup();

			newGroup.ItemDictByID = new ViewableDictionary();

			newGroup.Name = worldData.Name;
			newGroup.ItemDictByID.Name = newGroup.Name + " ItemDictByID";
			
			if( debug ) {
				Debug.Log("[GenericEditor.GameDataLoaded.foreach group in ImportedData.WorldData ] newGroup.Name = " + newGroup.Name );
			}
			
			// Registers the category itself as an item whose name and ID are both the category
			// name. ItemDictByID is still empty here, so that item gets no properties.
			allItemsDict.Add( newGroup.Name, new ViewableItem( newGroup.Name, newGroup.Name, newGroup.ItemDictByID ) );
			
			// Group_Text is never added to StaticData, so GetGroup cannot find it.
			if (worldData.Name == "Group_Text") {
				foreach( MainCategoryData textWorldData in worldData.MainCategoryItems ) {
                    // Scans across subcategories until both Name and Text are seen, matched
                    // case-insensitively. Example: Name=TITLE and Text=Start give
                    // Localizations["TITLE"] = "Start". A missing field stays empty, and a
                    // repeated key throws.
                    int itemsFound = 0;
                    string keyName = String.Empty;
                    string textData = String.Empty;
                    foreach( SubCategoryData textSubData in textWorldData.SubCategoryItems )
                    {
                        foreach( LayoutItemData textLayout in textSubData.Items )
                        {
                            if( String.Compare(textLayout.LayoutItemName, "Name", true) == 0 )
                            {
                                keyName = textLayout.Data;
                                itemsFound++;
                            }
                            else if (String.Compare(textLayout.LayoutItemName, "Text", true) == 0)
                            {
                                textData = textLayout.Data;
                                itemsFound++;
                            }
                            if( itemsFound >= 2 )
                                break;
                        }
                        if (itemsFound >= 2)
                            break;
                    }
                    Localizations.Add(keyName, textData);
                }
			} else {
				foreach( MainCategoryData worldData2 in worldData.MainCategoryItems ) {
					ViewableDictionary newPropDict = new ViewableDictionary();
					
					newPropDict.Name = worldData2.Name;
					newPropDict.UniqueID = worldData2.UniqueID;
					foreach( SubCategoryData subWorldData in worldData2.SubCategoryItems ) {
						foreach( LayoutItemData layoutData in subWorldData.Items ) {
							// Null data becomes an empty string, so every declared property holds
							// a string; ViewableItem later skips the empty ones.
							if( layoutData.Data == null ) {
								layoutData.Data = string.Empty;
							}
							// Only the first occurrence of a property name across all
							// subcategories is kept; later occurrences are logged.
							if( !newPropDict.ContainsKey( layoutData.LayoutItemName ) ) {
								newPropDict.Add( layoutData.LayoutItemName, layoutData.Data );
							} else {
								Debug.LogError( "[GenericEditor.GameDataLoaded] " + newPropDict.Name + " - duplicate key: " + layoutData.LayoutItemName );
							}
							
							// A non-empty Guid property replaces the exported UniqueID, and both
							// the group and allItemsDict use that final value as the key.
							if( !String.IsNullOrEmpty( layoutData.LayoutItemName ) && !String.IsNullOrEmpty( layoutData.Data ) && layoutData.LayoutItemName == "Guid" ) {
								newPropDict.UniqueID = layoutData.Data;
							}
						}
					}
					
					if( debug ) {
						Debug.Log("[GenericEditor.GameDataLoaded.foreach group in ImportedData.WorldData ] " + newPropDict.Name + " - newPropDict.add " + newPropDict.Count + "\nUniqueID = " + newPropDict.UniqueID );
					}
					
					newGroup.ItemDictByID.Add( newPropDict.UniqueID, newPropDict );
					
					if( newGroup.FirstItem == null )
						newGroup.FirstItem = newPropDict;
					allItemsDict.Add( newPropDict.UniqueID, new ViewableItem( newPropDict.Name, newPropDict.UniqueID, newPropDict ) );
					
					if( debug ) {
						Debug.Log( "[GenericEditor.GameDataLoaded] allItems.Count = " + allItemsDict.Count );
					}
				}
				
				// ViewableDictionary.Add mirrors the group into ViewableGroups and sets its Name
				// to the category name.
				StaticData.Add( worldData.Name, newGroup );
			}
		}

        // Drops the root's inspector mirror lists but keeps the dictionary entries; a loader made
        // by LoadGameData has DebugMode false.
        if (!DebugMode)
        {
            StaticData.ViewableGroups = null;
            StaticData.ViewableDicts = null;
            StaticData.ViewableStrings = null;
        }
		
		loaded = true;

        Debug.Log("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!! Loaded All Game Data, all items count = " + allItemsDict.Count);

        if (OnGameDataLoadedCallback != null)
            OnGameDataLoadedCallback();

		UnityEngine.Object.Destroy( this.gameObject );
	}
	
	public static ViewableItem GetItem( string ID ) {
		if( ID == null ) {
			return null;
		}
		ViewableItem outItem = null;
		allItemsDict.TryGetValue( ID, out outItem );
		return outItem;
	}

	/// <summary>
	/// Matches every category whose name contains the substring, case-sensitively, in dictionary
	/// enumeration order.
	/// </summary>
	public static List<ViewableGroup> GetGroups( string categoryNameSubstring ) {
		List<ViewableGroup> groups = 
			StaticData.Where( entry => entry.Key.Contains( categoryNameSubstring ) ).Select(entry => entry.Value as ViewableGroup).ToList();
		return groups;
	}

	/// <summary>
	/// Filter forms: "Group" or "Group:x" returns every item; "Group:uniqueid:ID" returns one item
	/// by key. "Group:InternalName:Name" returns the first item with that name, and
	/// "Group:Prop:Value" returns items whose property equals Value. The result is null when the
	/// group or a match is missing.
	/// </summary>
	public static List<ViewableItem> GetGroup( string categoryName ) {
		
		if( debug ) {
			Debug.Log( "[GenericEditor.GetGroup] " + categoryName );
		}

		List<ViewableItem> group = null;
		if (allGroups.TryGetValue(categoryName, out group)) {
			// Callers get a copy, so changing the returned list leaves the cache intact.
			return new List<ViewableItem>( group );
		}
		
		string[] itemTypeSplit = categoryName.Split( ':' );
		
		ViewableGroup fullGroup = null;
		object entryObj;
		StaticData.TryGetValue( itemTypeSplit[ 0 ], out entryObj );
		if( entryObj == null )
			return null;
		fullGroup = entryObj as ViewableGroup;
		// The second segment is ignored here: "Weapons" and "Weapons:all" both list the whole
		// group, cached under separate keys.
		if( itemTypeSplit.Length <= 2 ) {
			if (!allGroups.TryGetValue(categoryName, out group)) {
				group = new List<ViewableItem>();
				foreach( ViewableDictionary smallGroup in fullGroup.ItemDictByID.Values ) {
					group.Add( ( GetItem( smallGroup.UniqueID ) ) );
				}
				// A group with no items caches an empty list.
				allGroups.Add(categoryName, group);
			}
			return new List<ViewableItem>( group );
		}
		
		// Only the uniqueid keyword is case-insensitive; the ID and the InternalName keyword must
		// match exactly.
		bool isUnique = ( string.Compare( itemTypeSplit[ 1 ], "uniqueid", true ) == 0 );
		if( isUnique ) {
			object output;
			bool success = fullGroup.ItemDictByID.TryGetValue( itemTypeSplit[ 2 ], out output );
			if( success ) {
				ViewableDictionary tempEntry = output as ViewableDictionary;
				if( group == null )
					group = new List<ViewableItem>();
				group.Add( GetItem( tempEntry.UniqueID ) );
				return group;
			} else {
				Debug.LogWarning( "GetGroup: Couldn't find Item by ID: " + itemTypeSplit[ 2 ] + "\nGroup: " + fullGroup.Name );
				return null;
			}
		}

		if (itemTypeSplit[1] == "InternalName") {
			// Searches allItemsDict across all categories, so the group prefix only has to exist.
			// The first match follows enumeration order.
			var firstInstance = allItemsDict.Where (item => item.Value.Name == itemTypeSplit [2]).Select(item => item.Value).FirstOrDefault();
			if (firstInstance != null) {
				if (group == null)
					group = new List<ViewableItem> ();
				group.Add (firstInstance);
				return group;
			} else {
				return null;
			}
		}

		// OTHERWISE:
		// with all other Items/Entities in the game
		foreach( ViewableDictionary smallGroup in fullGroup.ItemDictByID.Values ) {
			// Every item in the group needs this property, because the dictionary indexer throws
			// on a missing key. Example: "Weapons:Type:Sword" collects items whose Type is exactly
			// Sword, and no match leaves null.
			if( smallGroup[ itemTypeSplit[1] ] as string == itemTypeSplit[2] ) {
				if( group == null )
					group = new List<ViewableItem>();
				group.Add( ( GetItem( smallGroup.UniqueID ) ) );
			}
		}
		return group;
	}

	public static ViewableItem GetSingleItem( string itemFilter ) {
		List<ViewableItem> groups = GetGroup( itemFilter );
		if (groups == null || groups.Count <= 0)
		{
			return null;
		}
        return groups[0];
	}

	
	public static string GetItemProperty( string itemFilter, string propertyName ) {
		ViewableItem item = GetSingleItem( itemFilter );
		if( item == null )
			return null;
		return item.GetProp(propertyName);
	}
}

[Serializable]
public class MainCategoryDataItems
{
	/// <summary>
	/// The name of the main category, eg. TestWorld
	/// </summary>
	public string Name;
	
	/// <summary>
	/// A list of the items mainCategories
	/// </summary>
	public List<MainCategoryData> MainCategoryItems = new List<MainCategoryData>();
}

[Serializable]
public class MainCategoryData
{
	/// <summary>
	/// The item's name, eg. TestWorldItem
	/// </summary>
	public string Name;
	
	/// <summary>
	/// The item's unique ID
	/// </summary>
	public string UniqueID;
	
	/// <summary>
	/// A list of the item's subcategories
	/// </summary>
	public List<SubCategoryData> SubCategoryItems = new List<SubCategoryData>();

	public SubCategoryData GetSubCategory (string name)
	{
	   foreach (SubCategoryData item in SubCategoryItems) {
	      if (item.Name == name)
	         return item;
	   }
	   return null;
	}
	
	public override string ToString()
	{
		return Name;
	}

	public static implicit operator bool(MainCategoryData a)  
	{  
		return !System.Object.ReferenceEquals ( null, a );  
	}  

}

[Serializable]
public class SubCategoryData
{
	
	/// <summary>
	/// The name of the subcategory, eg. TestSubcategory
	/// </summary>
	public string Name;
	
	/// <summary>
	/// A list of the items details items
	/// </summary>
	public List<LayoutItemData> Items = new List<LayoutItemData>();
	
	public string GetItem (string name)
	{
	   return GetItemByName (name);
	}
	
	/// <summary>
	/// Returns the Data of the first layout item with exactly this name, or null when none matches
	/// or its Data is null.
	/// </summary>
	public string GetItemByName (string name)
	{
	   foreach (LayoutItemData item in Items) {
	      if (item.LayoutItemName == name)
	         return item.Data;
	   }
	   return null;
	}
	public LayoutItemData GetLayoutItemData (string name)
	{
	   foreach (LayoutItemData item in Items) {
	      if (item.LayoutItemName == name)
	         return item;
	   }
	   return null;
	}
	
	public override string ToString()
	{
		return Name;
	}
}

[Serializable]
public class LayoutItemData
{
	/// <summary>
	/// The name of the item's detail category
	/// </summary>
	public string LayoutItemName;
	
	/// <summary>
	/// The Data for the detail category, eg. Text1
	/// </summary>
	public string Data;
}
