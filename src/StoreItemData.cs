/*
 * Holds one store item's identifiers, display name, price and currency type, its scene object and
 * item data, and lists of animal, placeable and resource bundle ids.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreItemData
{
    public string						ToolId;
    public string						DisplayName;
    public MainControlScript.CurrencyTypes		costCurrencyType;
    public int							cost;
    public string						IAPID;
    public int							unlocked = 100;
    public GameObject					sceneObject;
    public ViewableItem					data;
    
	public List<string> animalIds		= new List<string>();
    public List<string> placeableIds	= new List<string>();
    public List<string> resourceBundleIds = new List<string>();
}
