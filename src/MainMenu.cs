/*
 * Runs the settings menu of the main screen. On start it loads the first scene if the main control
 * singleton is missing, asks for a launch interstitial, and sets the achievements button up for
 * Google Play. The uiMain, uiOptions, uiAbout and uiAchievements panels are switched so that
 * opening one closes the others, and closing options saves when OptionsMenu reports a change.
 * Online actions check InternetChecker first and otherwise show a message popup and close the
 * menu. Analytics events go through Plugins.m.sendRGA with the player's XP and level appended.
 */
using UnityEngine;
using RGPlugins;  
using RGPlugins.Utilities;
using RGAdWaterfall; 

public class MainMenu : MenuScript
{

    /// <summary>
    /// Assigned in Start only after base.Start has run, and it stays null when Start leaves early
    /// for the loading scene.
    /// </summary>
    public static MainMenu Ref;

    public Transform uiMain;
    public Transform uiOptions;
    public Transform uiAbout;
    public Transform uiAchievements;
    public GameObject restorePurchaseButton;
    public GameObject achievementsButton;
    public GameObject logoutButton;

    public GameObject googleLayout;
    public GameObject iosLayout;

    public UILabel achievementsTitle;

    protected override void Start()
    {
        // if we're jumping straight into this scene (as in if we are during testing, we need to initialize
        if (MainControlScript.Instance == null)
        {
            // Without MainControlScript.Instance the later analytics calls would dereference null,
            // so the first scene is loaded, this object is turned off, and Start returns before
            // Ref is set.
            Application.LoadLevel("0LoadFirst");
            this.gameObject.SetActive(false);
            return;
        }

        // base.Start() before assigning Ref so that instance variables are found first
        base.Start();

        Ref = this;

        // Asked for on every Start of this menu, and the result is only logged by
        // onExtAdFinishEvent.
        ShowGameLaunchAds();


        if (achievementsButton != null)
        {

            Plugins.show_game_service_outside = PluginsManager.GetVariableValue<int>("show_game_service_outside");
            // Negative remote values are clamped to zero, so the button shows when the value is
            // zero or negative. For example, -1 becomes 0 and the button shows, while 2 hides it.
            if(Plugins.show_game_service_outside <= 0) Plugins.show_game_service_outside = 0;

            achievementsButton.SetActive(Plugins.show_game_service_outside == 0);



            // The GameCenter child is destroyed and the GooglePlay child, the title text and the
            // logout icon are all set for Google Play.
            Transform googlePlayButton = achievementsButton.FindChild("GooglePlay");
            Transform gamecenter = achievementsButton.FindChild("GameCenter");


            if (gamecenter != null)
            {
                GameObject.Destroy(gamecenter.gameObject);
            }

            if (googlePlayButton != null)
            {
                googlePlayButton.SetActive(true);
            }

            if (achievementsTitle)
            {
                achievementsTitle.text = "GOOGLE PLAY";
            }

            if (logoutButton)
            {
                Transform child = logoutButton.transform.FindRecursive("PlatformIcon");
                UISprite platformicon = child.gameObject.GetComponent<UISprite>();
                platformicon.spriteName = "googlePlay";
            }
        }
    }

    private void ExitMainMenu()
    {
        CloseButton();
    }


    public override void OpenMenu()
    {
        base.OpenMenu();

        // Both layouts are turned off before the Google one is turned on. OpenUiOptions then logs
        // an Options event and closes the other panels.
        iosLayout.SetActive(false);
        googleLayout.SetActive(false);

        googleLayout.SetActive(true);
        OpenUiOptions();
    }

    public override void CloseButton()
    {
        base.CloseButton();
    }

    protected override void CloseNow()
    {
        // CloseUiOptions runs here too, so closing the whole menu saves any option the player
        // changed.
        base.CloseNow();
        CloseUiAbout();
        CloseUiMain();
        CloseUiOptions();
    }

    protected override void OnGetEscapeKeyUp()
    {

        // The exit interstitial is requested on every escape release, even when this menu is
        // closed or escape-close is turned off.
        ShowGameExitAds();

        if (isOpen && closeOnGetEscapeKeyUp)
        {
            // From the About panel, escape steps back to Options instead of closing the menu.
            if (uiAbout.gameObject.activeSelf)
            {
                OpenUiOptions();
            }
            else
            {
                CloseButton();
            }
        }
    }



    void ShowAchievements()
    {
        if (InternetChecker.m.hasInternet)
        {
            // The event string is the name, eight semicolons, XP, ';', level, ';'. With XP 120 and
            // level 3 this gives "Achievements;;;;;;;;120;3;".
            Plugins.m.sendRGA("Settings", "Achievements" + ";;;;;;;;" +
                MainControlScript.Instance.PlayerXP + ";" +
                MainControlScript.Instance.PlayerLevel + ";");
            Plugins.m.showAchievementsPopup();

        }
        else
        {
            // Offline, the popup is opened and then the menu is closed through CloseButton.
            DisplayInternetConnectionRequired();
            CloseButton();
        }
    }
    void ShowLeaderboardDuckShoot()
    {
        if (InternetChecker.m.hasInternet)
        {
            Plugins.m.showLeaderboardPopup(Plugins.m.leaderboardDuckID);
            Plugins.m.sendRGA("Settings", "DuckShoot_LB" + ";;;;;;;;" +
                MainControlScript.Instance.PlayerXP + ";" +
                MainControlScript.Instance.PlayerLevel + ";");
        }
        else
        {
            DisplayInternetConnectionRequired();
            CloseButton();
        }
    }

    void ShowLeaderboardBeaverShoot()
    {
        if (InternetChecker.m.hasInternet)
        {
            Plugins.m.showLeaderboardPopup(Plugins.m.leaderboardBeaverID);
            Plugins.m.sendRGA("Settings", "BeaverHunt_LB" + ";;;;;;;;" +
                MainControlScript.Instance.PlayerXP + ";" +
                MainControlScript.Instance.PlayerLevel + ";");
        }
        else
        {
            DisplayInternetConnectionRequired();
            CloseButton();
        }
    }

    void OpenUiMain()
    {
        // This closes the menu through CloseButton rather than showing uiMain.
        CloseButton();
    }

    void CloseUiMain()
    {
        uiMain.SetActive(false);
    }

    public void OpenAchievementsMenu()
    {
        if (!InternetChecker.m.hasInternet)
        {
            MessagePopupMenu.Ref.OpenMenu("No Internet Connection", "Check your connection and try again.", false);
            CloseButton();
        }
        else
        {
            iosLayout.SetActive(false);
            googleLayout.SetActive(false);

            googleLayout.SetActive(true);

            // When not signed in, the only step is to start authentication and the panel does not
            // open. A later call made after sign-in opens it.
            if (!PlayGameServices.isSignedIn())
            {
                Debug.Log("PlayGameServices.authenticate");
                PlayGameServices.authenticate();
            }
            else
            {

                // base.OpenMenu opens the menu itself, since this public path can be entered while
                // the menu is closed. The panel's own close button is then hidden.
                base.OpenMenu();
                uiAchievements.SetActive(true);

                // Close Button Should Be disable as its already coming from Main Menu.
                Transform closebutton = uiAchievements.Find("CloseButton");
                if (closebutton != null)
                {
                    closebutton.SetActive(false);
                }

                CloseUiAbout();
                CloseUiOptions();
                CloseUiMain();
            }
        }
    }

    void OpenUiAchievements()
    {
        if (!InternetChecker.m.hasInternet)
        {
            MessagePopupMenu.Ref.OpenMenu("No Internet Connection", "Check your connection and try again.", false);
            CloseButton();
        }
        else
        {
            iosLayout.SetActive(false);
            googleLayout.SetActive(false);

            googleLayout.SetActive(true);

            if (!PlayGameServices.isSignedIn())
            {
                Debug.Log("PlayGameServices.authenticate");
                PlayGameServices.authenticate();
            }
            else
            {
                // Unlike OpenAchievementsMenu, this does not call base.OpenMenu and leaves the
                // panel's close button shown.
                uiAchievements.SetActive(true);

                Transform closebutton = uiAchievements.Find("CloseButton");
                if (closebutton != null)
                {
                    closebutton.SetActive(true);
                }

                CloseUiAbout();
                CloseUiOptions();
                CloseUiMain();
            }
        }

    }

    void CloseUiAchievements()
    {
        uiAchievements.SetActive(false);
    }

    void OpenUiOptions()
    {
        Plugins.m.sendRGA("Settings", "Options" + ";;;;;;;;" +
            MainControlScript.Instance.PlayerXP + ";" +
            MainControlScript.Instance.PlayerLevel + ";");
        uiOptions.SetActive(true);
        CloseUiAbout();
        CloseUiMain();
        CloseUiAchievements();
    }

    void CloseUiOptions()
    {
        uiOptions.SetActive(false);

        // Clearing the flag after the save means a second close does not save again. This needs
        // OptionsMenu.Ref to exist.
        if (OptionsMenu.Ref.optionChanged)
        {
            MainControlScript.Save();
            OptionsMenu.Ref.optionChanged = false;
        }
    }

    void OpenUiAbout()
    {
        uiAbout.SetActive(true);
        CloseUiMain();
        CloseUiOptions();
        CloseUiAchievements();
    }

    void CloseUiAbout()
    {
        uiAbout.SetActive(false);
    }

    public void DisplayInternetConnectionRequired()
    {
        // The menu is hidden and escape-close is turned off while the popup is up. The popup's
        // callback shows the menu again and restores the default flag through InvokeGPC with a
        // zero delay instead of inside the callback.
        this.gameObject.SetActive(false);
        closeOnGetEscapeKeyUp = false;
        MessagePopupMenu.Ref.OpenMenu("No Internet Connection", "Check your connection and try again.", false, null, delegate (string option)
        {
            this.gameObject.SetActive(true);

            this.InvokeGPC(0.0f, delegate
            {
                closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
            }
            );

        });
    }
    void AppQuit()
    {
        Plugins.m.sendRGA("Settings", "Exit_App" + ";;;;;;;;" +
            MainControlScript.Instance.PlayerXP + ";" +
            MainControlScript.Instance.PlayerLevel + ";");
        // The Exit_App event is sent before Application.Quit.
        Application.Quit();
    }

    void GPSLogOut()
    {
        if (!InternetChecker.m.hasInternet)
        {
            DisplayInternetConnectionRequired();
            CloseButton();
            return;
        }

        // After sign-out the achievements panel is hidden and the menu is closed through
        // ExitMainMenu.
        PlayGameServices.signOut();

        CloseUiAchievements();
        ExitMainMenu();
    }

    private void ShowGameLaunchAds()
    {
        RGPluginsLogs.Log("Show Ads On GameLaunch-MainMenu !!");
        // The launch and exit placements share onExtAdFinishEvent as their callback.
        AdsManager.ShowInterstitialsAd(AdsManager.GAME_LAUNCH_PLACEMENT, onExtAdFinishEvent);
    }

    private void ShowGameExitAds()
    {
        RGPluginsLogs.Log("Show Ads On GameExit-MainMenu !!");
        AdsManager.ShowInterstitialsAd(AdsManager.GAME_EXIT_PLACEMENT, onExtAdFinishEvent);

    }

    private void onExtAdFinishEvent(RGAdMediationResult result)
    {
        // The success log includes the currency name and reward amount, and the failure log leaves
        // them out.
        if (result.IsSuccess)
        {
            string status = "RGAdMediationPlugin : Success : " + "Placement : " + result.Placement + " SDK : " + result.SDKEnum.ToString() + " AdType : " + result.SDKAdType.ToString() + " CurrencyName : " + result.CurrencyName + " Amount : " + result.RewardAmount;
            RGPluginsLogs.Log(status);
        }
        else
        {
            string status = "RGAdMediationPlugin : Failure : " + "Placement : " + result.Placement + " SDK : " + result.SDKEnum.ToString() + " AdType : " + result.SDKAdType.ToString();
            RGPluginsLogs.Log(status);
        }
    }
}
