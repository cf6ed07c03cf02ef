/*
 * Menu that starts hidden and is shown by Open with its camera enabled. It is closed by
 * "Button_BackPrizeList", which runs the base back handler, hides the menu again and returns to
 * the previous menu.
 */
using UnityEngine;
using System.Collections.Generic;


public class PrizeListMenu : MenuController
{
	
	public static PrizeListMenu m;

	static Dictionary<string, int> icons = new Dictionary<string, int>()
	{
		{"Button_BackPrizeList",-2},
	};
    
	protected override void AWAKE()
	{
		PrizeListMenu.m = this;
		base.AWAKE();
		
		_camera.enabled = false;
		enabled = false;
	}
    
	public void Open()
	{
		
	
		_camera.enabled = true;
		enabled = true;
		SetMenu(this, false, true);
	}
    
    
	override public void AllBundlesLoaded()
	{
		
	}
    
	override public bool Button_Pressed(string button_name)
	{
		Debug.Log("hit this button name is "+button_name); 
		
		// Any button name returns true, whether or not it matched a case.
		bool ret = true;
		
		switch (button_name)
		{
		case "Button_BackPrizeList":
			BackButtonPressed();
			break;
			
		default:
			
			break;
		}
		
		return ret;
	}

	public override void BackButtonPressed()
	{
		base.BackButtonPressed();
		
		enabled = false;
		_camera.enabled = false;
			
		GoBackOneMenu();
	}
}
