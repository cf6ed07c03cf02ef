/*
 * Sets the button label to a two-line achievements caption at start, then hides its own game
 * object.
 */
using UnityEngine;
using System;

public class GamecenterMenuScript : MonoBehaviour {
	public UILabel ButtonText;
	// Use this for initialization
	public void Start () {
		ButtonText.text = "View"+Environment.NewLine+"Achievements";
		gameObject.SetActive(false);
	}
}
