using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SplashScreenScript : MonoBehaviour
{
    private const string deviceWarningMessage = "This game is not optimized for your device. You may experience performance issues. Continue?";
    private const string deviceBlockedMessage = "Sorry, Duck Dynasty is incompatible with your device. Download other exciting games from Pinecone Studio.";
    private const string updateRequiredMessage = "An update is required to play Duck Dynasty. Install the latest update and try again.";
    public int sizePercent = 150;
    public GameObject InitObjectsPrefab;
    private float Timer = 0;
    private float splashTimer = 0;
    private bool showSplashScreens = true;
    public float Splash1Time = 3;
    public Texture2D[] SplashScreens;
    private int showScreenID = 0;
    public GameObject unsupportedWindow;
    private Texture2D splash;
	public GameObject connectToInternetWindow;
    public GpcBtn unsupportedWindowButton;		
    public GameObject msgBoxLoadingData = null;
    public string editorOnly_testDeviceType = string.Empty;
    public GameObject backgroundImage;
    private bool drawOnGUI = true;
    public Texture2D WhiteTexture;
    public int ResizeFrameCount = 5;
    private bool testingInternet = false;
    private string loadingDotDotDot = string.Empty;
    public string gen;
	private UILabel LoadingLabel;
    private UILabel ConnectToInternetLabel;
    private float dotDotDotTimer = 0;
    public UILabel unsupportedMessageLabel;
    GameObject RetryIntenetButton;
    private int defaultSizePercent = 0;
    private bool resCall = false;
    private int frame;
    
    IEnumerator Start()
    {
        Debug.Log(Time.realtimeSinceStartup + "\tSplashScreenScript Start(), Screen.sleepTimeout = SleepTimeout.NeverSleep");
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        CheckTutorialCompatibility();
        LoadingLabel = transform.FindRecursive("Loading Label").label();
        ConnectToInternetLabel = connectToInternetWindow.FindRecursive("Desc").label();
        RetryIntenetButton = connectToInternetWindow.FindRecursive("RetryButton").gameObject;

        msgBoxLoadingData.SetActive(false);
        unsupportedWindow.SetActive(false);
        connectToInternetWindow.SetActive(false);
        unsupportedWindowButton.OnClickCallback = UnsupportedWindowBtnClicked;
        unsupportedWindowButton.data = "Close Window";

        splash = SplashScreens[0];
        splashTimer = Splash1Time;

        drawOnGUI = true;

        if (Plugins.m.useAsyncMenu && RG_AsyncMenu.IsGameReloaded)
        {
            showSplashScreens = false;
            showScreenID = SplashScreens.Length - 1;
            splash = SplashScreens[showScreenID];
            splashTimer = 0;
        }

        while (showSplashScreens)
			yield return 0;
		
		drawOnGUI = true;

        if (MainControlScript.requireInternetOnAppLaunch && !RG_AsyncMenu.IsGameReloaded)
        {
		    while(!InternetChecker.m.hasValidTime)
		    {
				if(!connectToInternetWindow.activeSelf)
				{
				    Debug.Log(Time.realtimeSinceStartup + "\t[SplashScreenScript.Continue] Show Connect to Internet window");
				    connectToInternetWindow.SetActive(true);
				    drawOnGUI = false;
				}

				if(testingInternet)
				{
					RetryIntenetButton.SetActive(false);
					
					if((dotDotDotTimer -= Time.deltaTime) <= 0)
					{
						dotDotDotTimer = 0.75f;
						if(loadingDotDotDot.Length >= 3)
							loadingDotDotDot = string.Empty;
						loadingDotDotDot += ".";
					}
					ConnectToInternetLabel.text = string.Format("Connecting{0}", loadingDotDotDot);
				}
				else
				{
					RetryIntenetButton.SetActive(true);
					ConnectToInternetLabel.text = string.Format("Could not connect to server.\nPlease check your internet connection.");
				}
				
				yield return 0;
		    }
        }
		
		if(connectToInternetWindow.activeSelf)
	        connectToInternetWindow.SetActive(false);
		
		drawOnGUI = true;

        if (Plugins.m.useRGGameVariables)
        {
			float maxWaitForGameVarTimer = 10;
			while(Plugins.m.rgGameVariables == null || Plugins.m.rgGameVariables.Length == 0)
			{
				if((maxWaitForGameVarTimer -= Time.deltaTime) <= 0)
				{
					Debug.LogError("Game Variable download timed out");
					break;
				}
				
				yield return 0;
			}
		}

        if (Plugins.m.cheaterDetectedSaveFileReset)
        {
            unsupportedWindow.SetActive(true);
            unsupportedMessageLabel.text = "Saved data is corrupt!";
			unsupportedWindowButton.data = "Close Window";
            drawOnGUI = false;
            while (unsupportedWindow.activeSelf)
                yield return 0;
            drawOnGUI = true;
        }

        showSplashScreens = true;

        splashTimer = 99999;

        if (Plugins.m.useAsyncMenu && RG_AsyncMenu.IsGameReloaded)
        {
            showSplashScreens = false;
            showScreenID = SplashScreens.Length - 1;
            splash = SplashScreens[showScreenID];
            splashTimer = 0;
        }

        Debug.Log(Time.realtimeSinceStartup + "\t[SplashScreenScript.Continue] Instantiate ( InitObjectsPrefab )");
        Instantiate(InitObjectsPrefab);

        while (MainControlScript.Instance == null || !MainControlScript.Instance.initialized)
            yield return 0;
        Debug.Log(Time.realtimeSinceStartup + "\t!!!!! [SplashScreenScript.Continue] MainControlScript.LoadLevel( \"ParkScene\" );");

        PlayVideo();

        string deviceType = null;

#if UNITY_IPHONE && !UNITY_EDITOR
		deviceType = UnityEngine.iOS.Device.generation.ToString();
#endif

        var supportType = ToolHelper.GetDeviceSupportType(deviceType);
        ShowUnsupporetdMsgBox(supportType);

        while (unsupportedWindow.activeSelf)
        {
            drawOnGUI = false;
            yield return 0;
        }

        drawOnGUI = true;

        LoadingScreenScript.LoadLevel("ParkScene");
        
    }

    void ShowUnsupporetdMsgBox(DeviceSupportType supportType)
    {
        if (supportType == DeviceSupportType.iOS_full)
        {
            unsupportedWindow.SetActive(false);
            unsupportedWindowButton.data = "Close Window";
            unsupportedMessageLabel.text = "Tap Continue";
        }
        else if (supportType == DeviceSupportType.deviceBlocked)
        {
            unsupportedWindow.SetActive(true);
            unsupportedWindowButton.data = "Open RG URL";
            unsupportedMessageLabel.text = deviceBlockedMessage;
        }
        else if (supportType == DeviceSupportType.updateRequired)
        {
            unsupportedWindow.SetActive(true);
            unsupportedWindowButton.data = "Open Game URL";
            unsupportedMessageLabel.text = updateRequiredMessage;
        }
        else if (supportType == DeviceSupportType.deviceWarned)
        {
            unsupportedWindow.SetActive(true);
            unsupportedWindowButton.data = "Close Window";
            unsupportedMessageLabel.text = deviceWarningMessage;
        }
    }

    void UnsupportedWindowBtnClicked(GpcBtn btn)
    {
        var urlType = btn.data as string;
        if (urlType == "Open RG URL")
        {
			var url = string.Empty;
			
#if UNITY_ANDROID && !UNITY_EDITOR
			url = "https://play.google.com/store/apps/details?id=com.seldetro.duckdynasty";
#elif UNITY_IPHONE && !UNITY_EDITOR
			url = "https://itunes.apple.com/us/developer/pinecone-studio/id000000000";
#endif
			
			Application.OpenURL(url);
        }
        else if (urlType == "Open Game URL")
        {
			var url = string.Empty;
			
#if UNITY_ANDROID && !UNITY_EDITOR
            url = "https://play.google.com/store/apps/details?id=com.seldetro.duckdynasty";
#elif UNITY_IPHONE && !UNITY_EDITOR
			url = "https://itunes.apple.com/us/developer/pinecone-studio/id000000000";
#endif
			
			Application.OpenURL(url);
        }
        else if (urlType == "Close Window" || string.IsNullOrEmpty(urlType))
        {
            unsupportedWindow.SetActive(false);
        }
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
            PopupToast.Ref.ShowGuiMessageBackBtnDisabled();

        if (showSplashScreens)
        {
            if (Input.GetMouseButtonUp(0) || (CheatsUI.m != null && CheatsUI.m.settings.fastSplashScreen))
                splashTimer = 0;

            splashTimer -= Time.deltaTime;

            if (frame < ResizeFrameCount)
            {
                defaultSizePercent = sizePercent;
                frame++;
                splash = WhiteTexture;
                splashTimer = Splash1Time;
                backgroundImage.SetActive(false);
                sizePercent = 10000;

                if (frame > 3 && !resCall && !RG_AsyncMenu.IsGameReloaded)
                {
                    ResolutionManager.SetLowResolution();
                    resCall = true;
                }
                    
                if (frame >= ResizeFrameCount)
                {
                    showScreenID = 0;
                    sizePercent = defaultSizePercent;
                    splash = SplashScreens[showScreenID];
                }
            }

            else if (splashTimer <= 0 )
            {
                if (showScreenID < SplashScreens.Length - 1)
                {
                    showScreenID++;
                    if (showScreenID == SplashScreens.Length - 1)
                    {
                        defaultSizePercent = 128;
                        sizePercent = 128;
                    }
                    sizePercent = defaultSizePercent;
                    splash = SplashScreens[showScreenID];
                    splashTimer = Splash1Time;
                }
                else
                {
                    showSplashScreens = false;
                    backgroundImage.SetActive(true);
                }
            }
        }
    }

    void PlayVideo()
    {
    }

    void RetryConnection()
    {
        InternetChecker.m.retry = true;
        testingInternet = true;
        this.InvokeGPC(10, delegate()
        {
            testingInternet = false;
        });
    }

    public void DeleteSAVE()
    {
        Debug.LogWarning("Deleting all Saves / Client");
        Client.DeleteAll();
        Client.Ref.Save();
    }
    void CheckTutorialCompatibility()
    {
        if (Client.GetInt("Version") == 6 && !Client.GetBool ("Tutorial_initialParkComplete"))
        {
            Debug.LogWarning("Tutorial written in 0.0.41 is not compatible with the new verions. deleting save to make player restart");
            DeleteSAVE();
        }
    }
	
	void OnGUI()
	{
		if(!drawOnGUI)
			return;

        if (Plugins.m.useAsyncMenu && RG_AsyncMenu.IsGameReloaded)
            return;
			
        if (showSplashScreens)
        {
            float sizeXPxl = (float)(splash.width * sizePercent / 100);
            float sizeYPxl = (float)(splash.height * sizePercent / 100);

            if (sizeYPxl > Screen.height * 3 / 4)
            {
                float multiplier = ((float)Screen.height * 3f / 4f) / sizeYPxl;
                sizeXPxl *= multiplier;
                sizeYPxl *= multiplier;
            }

            GUI.depth = 2;
            GUI.DrawTexture(new Rect(Screen.width / 2 - sizeXPxl / 2, Screen.height / 2 - sizeYPxl / 2, sizeXPxl, sizeYPxl), splash, ScaleMode.ScaleToFit, true, 0f);
        }
        else
        {
            float sizeXPxl = (float)(splash.width * sizePercent / 100);
            float sizeYPxl = (float)(splash.height * sizePercent / 100);

            if (sizeYPxl > Screen.height * 3 / 4)
            {
                float multiplier = ((float)Screen.height * 3f / 4f) / sizeYPxl;
                sizeXPxl *= multiplier;
                sizeYPxl *= multiplier;
            }

            GUI.depth = 2;
            GUI.DrawTexture(new Rect(Screen.width / 2 - sizeXPxl / 2, Screen.height / 2 - sizeYPxl / 2, sizeXPxl, sizeYPxl), WhiteTexture, ScaleMode.ScaleToFit, true, 0f);
        }
    }
}
