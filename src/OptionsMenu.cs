/*
 * Binds the options screen to values stored through Client: the two volume sliders, the
 * push-notification and hard-currency-confirm radio buttons, and a credits label with the build
 * number. Awake reads the stored values into the controls. The slider and button handlers write
 * changes back and raise optionChanged. Changing the effects volume also plays a test sound once
 * the player lets go of the screen or mouse.
 */
using UnityEngine;
using GameplayCore;
using Cytera.Core;
using Server_Communication;
using System.Collections;
using System.Collections.Generic;

public class OptionsMenu : MonoBehaviour {

	public static OptionsMenu Ref;
	public AudioClip testSfxVolume;

    internal RadioButtons PushNotifications;
    internal RadioButtons HardCurrencySpendConfirm;
    
    public UISlider sliderMusicVol;
    public UISlider sliderFxVol;
    
    internal bool optionChanged = false;
    bool running_WaitForNoMouseClick = false;

	void Awake ()
	{
		// Leaves Ref unset and the controls unloaded when MainControlScript has no instance.
		if (MainControlScript.Instance == null) {return;}

		// Get stored player options

		Ref = this;

		sliderFxVol.sliderValue = Client.GetFloat("Options_FxVol");
		sliderMusicVol.sliderValue = Client.GetFloat("Options_MusicVol");
        
        PushNotifications = transform.parent.FindRecursive("PushNotifications").GetComponent<RadioButtons>();
		// If nothing is stored, push notifications default to On and the hard-currency spend
		// confirmation defaults to Off.
		PushNotifications.selected = Client.GetBool("Options_PushNotifications", true) ? PushNotifications.FindRecursive("On").GetComponent<GpcBtn>() : PushNotifications.FindRecursive("Off").GetComponent<GpcBtn>();
	
		HardCurrencySpendConfirm = transform.parent.FindRecursive("HardCurrencySpendConfirm").GetComponent<RadioButtons>();
        HardCurrencySpendConfirm.selected =  Client.GetBool("Options_HardCurrencySpendConfirm", false) ? HardCurrencySpendConfirm.FindRecursive("On").GetComponent<GpcBtn>() : HardCurrencySpendConfirm.FindRecursive("Off").GetComponent<GpcBtn>();
        HardCurrencySpendConfirm.FindRecursive("RadioLabel").SetText(ToolHelper.GetCurrencyName((int)ToolHelper.AssetTextType.UIText,MainControlScript.CurrencyTypes.HardCurrency) + " Spend Confirm");		
		
		UILabel creditsLabel = transform.parent.FindRecursive("CreditsLabel").label();
		// Puts the game title and build number above whatever credits text the label already
		// holds.
		creditsLabel.text = string.Format("Duck Dynasty\nversion: {0}\n\n{1}", Plugins.m.buildNumber, creditsLabel.text);
	}
	
	void OnMusicSliderChange(float stepValue)
	{
		// Returns early when the value equals the stored one, so optionChanged is raised only by a
		// real change.
		if (stepValue == Client.GetFloat("Options_MusicVol")) { return; }
		
		Client.SetFloat("Options_MusicVol", stepValue);
		if (MainControlScript.parkSceneController)
		{MainControlScript.parkSceneController.SetMusicVol(stepValue);}
		optionChanged = true;
	}

	void OnFxSliderChange(float stepValue)
	{
		if (stepValue == Client.GetFloat("Options_FxVol")) { return; }
		
		Client.SetFloat("Options_FxVol", stepValue);
		Sound.Ref.ApplyVolume();
		optionChanged = true;
		
		// Only one wait is started at a time. The flag is set here and cleared by
		// WaitForNoMouseClick, and testSfxVolume is passed to GameUtil.OnWaitForRoutine together
		// with that routine.
		if (!running_WaitForNoMouseClick)
		{
			running_WaitForNoMouseClick = true;
			StartCoroutine(GameUtil.OnWaitForRoutine(StartCoroutine(WaitForNoMouseClick()), delegate() {
					Sound.Play(testSfxVolume, null);
			}));
		}
	}
	
	private IEnumerator WaitForNoMouseClick()
	{
		// Waits one frame at a time while any touch or the left mouse button is still held.
		while (Input.touchCount > 0 || Input.GetMouseButton(0)) {
			yield return 0;
		}
		running_WaitForNoMouseClick = false;
	}
    
    /// <summary>
    /// Each radio handler stores its bool under the same key that Awake reads and marks the options
    /// as changed.
    /// </summary>
    void PushNotificationsOff()
	{
		Client.SetBool("Options_PushNotifications", false);
		optionChanged = true;
	}
    
    void PushNotificationsOn()
	{
		Client.SetBool("Options_PushNotifications", true);
		optionChanged = true;
	}
    
    void HardCurrencySpendConfirmOff()
	{
		Client.SetBool("Options_HardCurrencySpendConfirm", false);
		optionChanged = true;
	}
    
    void HardCurrencySpendConfirmOn()
	{
		Client.SetBool("Options_HardCurrencySpendConfirm", true);
		optionChanged = true;
	}
}
