/*
 * Popup menu telling the player a golden duck escaped. It starts hidden with its camera off. Open
 * writes the message into the text mesh under "Message1" and shows the menu, and its back button
 * hides it and returns to the previous menu.
 */
using UnityEngine;
using System.Collections.Generic;


public class MissedDuckMenu : MenuController
{
	
	public static MissedDuckMenu m;

	static Dictionary<string, int> icons = new Dictionary<string, int>()
	{
		{"Button_BackMissedDuck",-2},
	};
    
	protected override void AWAKE()
	{
		MissedDuckMenu.m = this;
		base.AWAKE();
		
		_camera.enabled = false;
		enabled = false;
	}
    
	public void Open(float lostCash)
	{
			
		GameObject go1 = GameObject.Find ("Message1");
		
		if (go1 != null)
		{
			tk2dTextMesh tf1 = go1.GetComponentInChildren<tk2dTextMesh>();
			if(tf1 != null)
			{
				
				string SomeText = "A golden duck carrying $$$ escaped.";
				tf1.text = SomeText;
				// Commit applies the new text to the tk2d text mesh.
				tf1.Commit();
		
			}
		}
		
		
		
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
		
		// Every button name, known or not, is reported as handled.
		bool ret = true;
		
		switch (button_name)
		{
		case "Button_BackMissedDuck":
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
