/*
 * Popup that starts hidden and is shown through Open; "Button_Back" and "Close" both hide it and
 * go back one menu.
 */
using UnityEngine;
using System.Collections.Generic;


public class NoInternetMenu : MenuController
{
	
	public static NoInternetMenu m;

	static Dictionary<string, int> icons = new Dictionary<string, int>()
	{
		{"Button_Back",-2},
		{"Close",-2}
	};
    
	protected override void AWAKE()
	{
		NoInternetMenu.m = this;
		
		_camera.enabled = false;
		enabled = false;
	}
    
	public void Open()
	{
		_camera.enabled = true;
		enabled = true;
		SetMenu(this, false, false);
	}
    
    
	override public void AllBundlesLoaded()
	{
		
	}
    
	override public bool Button_Pressed(string button_name)
	{
		
		bool ret = true;
		
		switch (button_name)
		{
		case "Button_Back":
		case "Close":
			BackButtonPressed();
			break;
			
		default:
			// Any other name returns false, so the press counts as unhandled.
			ret = false;
			break;
		}
		
		return ret;
	}

	public override void BackButtonPressed()
	{
		// Turns off the menu camera and component, then steps back one menu.
		enabled = false;
		_camera.enabled = false;
			
		GoBackOneMenu();
	}
}
