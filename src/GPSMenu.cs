using UnityEngine;
using MiniJSON;
using Logiqa.TDD;
using GooglePlayGames.BasicApi;

/// <summary>
/// Menu for the game-service icons, achievements and sign-in, with a no-internet message.
/// </summary>
public class GPSMenu : MenuScript {
    public GameObject AchievementsButton;
    public GameObject GooglePlayIcon;
    public GameObject GameCenterIcon;
	// Use this for initialization
	override protected void  Start() {
		base.Start();
		// Negative values are set to 0; only 1 shows the Google Play icon and keeps the
		// achievements button.
		Plugins.show_game_service_outside = RGPlugins.PluginsManager.GetVariableValue<int>("show_game_service_outside");

		if (Plugins.show_game_service_outside <= 0)
		{
			Plugins.show_game_service_outside = 0;
		}

		Debug.Log(Plugins.show_game_service_outside);
		if (Plugins.show_game_service_outside == 1)
		{
            if (GameCenterIcon != null)
            Destroy(GameCenterIcon);
            GooglePlayIcon.SetActive(true);
		}
		else
		{
            if (AchievementsButton != null)
            Destroy(AchievementsButton);
		}
	}

	public override void CloseButton ()
    {
		base.CloseButton ();
	}

	public override void OpenMenu () {
		
		base.OpenMenu();

		//send rga metric
		Plugins.m.sendRGA("Settings", "Achievements;;;;;;;;;" + MainControlScript.Instance.PlayerLevel + ";");
		// Without internet, the menu closes and a message is shown in its place.
		if(InternetChecker.m.hasInternet)
		{
			OpenUiGPS();
		}
		else
		{
            CloseButton();

            DisplayInternetConnectionRequired();
		}
	}

	protected override void OnGetEscapeKeyUp()
	{
		if(isOpen && closeOnGetEscapeKeyUp)
		{
			CloseButton();
		}
	}

    public void DisplayInternetConnectionRequired()
    {
			// fix for no buttons
			gameObject.SetActive(false);

			//for some reason, adding a scurious GetKeyUp or GetKeydown when clicking on this button....
			//opening popup + clicking on Ok, over and over and it will pop suddenly com."Retry" and "Ok" button
			//not sure why :/ gameobject.setactive somehow breaks it :D
			closeOnGetEscapeKeyUp = false;
			MessagePopupMenu.Ref.OpenMenu("No Internet Connection",
				  "Check your connection and try again.",false ,null, (string option) => {
				gameObject.SetActive(true);

				//delay so the event above doesn't read the same GetKeyDown or GetKeyUp
				this.InvokeGPC(0,()=>{  closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault; });
	
			});
    }
    private void OpenUiGPS()
    {
		Debug.Log("Application.platform>>" + Application.platform);

		// Not signed in: the menu closes and sign-in starts; signed-in players keep the menu open.
		if (!PlayGameServices.isSignedIn())
        {
            CloseButton();
			Debug.Log("PlayGameServices.authenticate");
			PlayGameServices.authenticate();
        }
    }
    private void OpenGPSAchievements()
    {
        if (!InternetChecker.m.hasInternet)
        {
            CloseButton();
            DisplayInternetConnectionRequired();
            return;
        }


        // Missed achievements are sent before the list opens so it is up to date.
        Achievements.UpdateMissedAchievements();

		Debug.Log("PlayGameServices.showAchievements()");
		PlayGameServices.showAchievements();
        CloseButton();
    }

    private void GPSLogOut()
    {
        if (!InternetChecker.m.hasInternet)
        {
            CloseButton();
            DisplayInternetConnectionRequired();
            return;
        }

		Debug.Log("PlayGameServices.signOut()");
		PlayGameServices.signOut();
        CloseButton();
    }

}
