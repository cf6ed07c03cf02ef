using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Prime31;
using RGPlugins;
using RGPlugins.IAPVerification;
using RGPlugins.PricingTool;
using RGPlugins.PushNotification;
using RGPlugins.Utilities;


public class Plugins : MonoBehaviour
{
    #region Inspector Variables
    public bool use_fuse_plugin=false;
    
    [NonSerialized]
    public byte[] rgGameVariables;

    [HideInInspector] public int friends_city_reward_type = 0;

    public bool use_CHEATS = true;

    public string buildNumber = "000";

    public float lastCollectTime=0.0f;

    [HideInInspector] public int GooglePlayServiceShown = 10000;

    public bool useAsyncMenu = true;
    [HideInInspector] public int auto_user_data_sync_freq = 4;

    [HideInInspector] public int manual_user_data_sync_freq = 4;

    [HideInInspector] public int sync_duration_sec = 60;

    [HideInInspector] public int save_unlock_level=4;

    [HideInInspector] public string name_mavis_level = "Willie";

    [HideInInspector] public string name_drac_level = "Phil";

    [HideInInspector] public string image_mavis_url = string.Empty;

    [HideInInspector] public string image_drac_url = string.Empty;

    [HideInInspector] public string VOVolumePref = "Options_VOVol";

    [HideInInspector] public int screenshot_trigger_time = 10;

    [HideInInspector] public string screenshot_share_msg = "Test message";

    [HideInInspector] public string screenshot_share_title = "Test Title";

    [HideInInspector] public int screenshot_max_zoom = 100;

    [HideInInspector] public int friends_city_reward_amount = 100;

    [HideInInspector] public float friends_city_reward_interval = 24f;

    [HideInInspector] public int friends_city_reward_quantity = 3;

    [HideInInspector] public int enable_invite_friends = 1;

    [HideInInspector] public int enable_offerwall_dropdown = 1;

    [HideInInspector] public int enable_video_reward_dropdown = 1;

    public string[] URLachievementIcons;
    public string[] achievementNames;

    #region Local Push Notifications

    public string[] localPushComeBackMessages;

    public int localPushComeBackHours;

    public string iTunesAppId = "YOUR_ITUNES_APP_ID";

    public string HTvideoAdURL = "http://awsht.samplestudio.example/ht/youtube.php";

    internal string lastIapOrderId;

    public bool iapInProgress { get; private set; }

    public string iapIdInProgress { get; set; }

    public int localPushMinimumMinutes = 1;
    public string WillBrought;

    internal bool cheaterDetectedSaveFileReset;

    // Internal variables ---------
    private List<FacebookPostData> facebookData = new List<FacebookPostData>();

    internal float fpsAverageOver5Sec;

    private float fpsTimeStart;
    private float fpsTimeDelta;
    private int fpsTicks;


    #endregion

    #region Facebook

    public GameObject facebookPopupPrefab;
    public Action<bool> FacebookPostCallback;
    [HideInInspector]
    public string lastFBaction = "comms";

    public string defaultFBcaption = "Duck Dynasty for iOS and Android";

    public string defaultFBlink = "www.samplestudio.example";
    public string defaultFBlinkName = "Sample Studio";

    #endregion

    #region IAP

    public string[] IAP_IDs;
    public string[] IAP_IDs_iOS;

    #endregion

    #region Achievements and Leaderboards

    public string[] Achiev_Helper;

    public string[] Achiev_IDs;

    public string leaderboardDuckID;
    public string leaderboardBeaverID;

    #endregion

    public string DeviceToken = string.Empty;
    public static int show_game_service_outside = 0;

    #endregion Inspector Variables

    #region Public Variables

    public static Plugins m;

    public ItemCollection RGPluginItems;

    public static List<object> productList;

    [HideInInspector]
    public static FriendManager currentFriendManager;

    public bool noToast;
    public bool fromPost;

    public Action<string, bool, bool> IapSuccussCallback;
    public Action<string> IapCancelledCallback;
    public Action<string> IapFailedCallback;

    public bool useRequestReview = true;
    public bool useLocalPush = true;
    public bool useServerPush = true;

    #endregion Public Variables

    #region Private Data

    private int editorPushNotificationCount;

    // Launch link from Facebook, may be empty if there is no launch link
    [HideInInspector]
    public string appLaunchURL = string.Empty;

    #endregion Private Data

    #region MonoBehaviour Events

    void Awake()
    {
        Application.targetFrameRate = -1;
        m = this;
        DontDestroyOnLoad(gameObject);

        unique = SystemInfo.deviceUniqueIdentifier;
        RGUnique = DeviceInfoManager.GetDeviceUniqueIdentifier();

        if (!use_CHEATS)
        {
            //delete cheat UI in a build...
            CheatsUI[] ca = FindObjectsOfType<CheatsUI>();
            for (int ii = 0; ii < ca.Length; ii++)
            {
                Destroy(ca[ii]);
            }
            Debug.LogError("RG_AsyncMultiplayer.IsLoginCreated " + RG_AsyncMultiplayer.IsLoginCreated);
            if ((RG_AsyncMenu.Instance != null && RG_AsyncMenu.Instance.IsOwnScene) || RG_AsyncMenu.Instance == null)
            {
                if (RG_AsyncMultiplayer.IsLoginCreated)
                {
					if(!string.IsNullOrEmpty(Client.GetString("RG_UserName", ""))
					   &&  Client.GetString("RG_UserName",RG_AsyncMultiplayer.UserName) != RG_AsyncMultiplayer.UserName)
                    {
                        Debug.LogError("RG_AsyncMultiplayer User name Mismatched!!");
                        
						cheaterDetectedSaveFileReset = true;
                        RG_AsyncMenu.IsGameReloaded = false;
                        Client.DeleteAll();
                        Client.SetString("deviceUniqueIdentifier", unique);
                        Client.SetString("RG_UserName",RG_AsyncMultiplayer.UserName);
                        Client.SetString("RGDeviceUniqueIdentifier", DeviceInfoManager.GetDeviceUniqueIdentifier());
                        Client.SetString("RGVersion", DeviceInfoManager.GetBuildVersion());
                        Client.Ref.Save();
                        m.sendRGA("CHEAT", "Username_Mismatch");
                    }
                }
                else if (Client.GetString("RGDeviceUniqueIdentifier", RGUnique) != RGUnique)
                {
                    cheaterDetectedSaveFileReset = true;
                    Client.DeleteAll();
                    Client.SetString("deviceUniqueIdentifier", unique);
                    Client.SetString("RGDeviceUniqueIdentifier", DeviceInfoManager.GetDeviceUniqueIdentifier());
                    Client.SetString("RGVersion", DeviceInfoManager.GetBuildVersion());
                    Client.Ref.Save();
                    m.sendRGA("CHEAT", "DeviceID_Mismatch");
                }
            }
        }

        Client.SetString("deviceUniqueIdentifier", unique);
        Client.SetString("RGDeviceUniqueIdentifier", DeviceInfoManager.GetDeviceUniqueIdentifier());
        Client.SetString("RGVersion", DeviceInfoManager.GetBuildVersion());
    }

    IEnumerator Start()
    {
        Debug.Log("PLUGINS, Start()");
        iapInProgress = false;

        if (useFacebookplugin)
        {
            Debug.Log("FacebookCombo.init()");
            FacebookCombo.init();
            appLaunchURL = FacebookCombo.getAppLaunchUrl();
            if (!string.IsNullOrEmpty(appLaunchURL))
            {
                Debug.Log("from facebook, APP LAUNCH URL =" + appLaunchURL);
            }
            FacebookManager.sessionOpenedEvent += FBsessionOpenedEvent;
        }

        EtceteraAndroid.enableImmersiveMode(true);

        if (useRGAplugin)
        {
            Debug.Log("RGPluginsManager.InitializeRGAnalytics()");
            PluginsManager.InitializeRGAnalytics();
        }

        if (useRGpricing)
        {
            Debug.Log("RGPluginsManager.InitializeRGAPricingTool()");
            int timeOut = 10;
            PluginsManager.InitializeRGPricingTool(timeOut);

            RGPluginItems = PluginsManager.GetAllPricingToolItems();

            if (RGPricingToolImplementation.Ref)
            {
                RGPricingToolImplementation.Ref.OnLoadedItems(RGPluginItems);
            }
        }



        if (useRGGameVariables)
        {
            Debug.Log("RGPluginsManager.InitializeRGGameVariablesPlugin()");
            bool useLocalGameData = Client.GetBool("Cheat_UseLocalGameData", false);
            if (useLocalGameData)
            {
                Debug.Log("CHEAT, use local game data, do not use RG Game Variables Plugin");
                useRGGameVariables = false;
            }
            else
            {
                PluginsManager.InitializeRGGameVariablesPlugin();
                GPC_Class_Extenders.InvokeGPC(this, 0.1f, GetRgGameVariables);
            }
        }

        if (useRGPushNotification)
        {
            PluginsManager.RegisterRGPushNotification();
            RGPushNotificationManager.Initialize();
        }

        if (useRGAdMediation)
        {
            if (AdsManager.IsDeviceCapableToShowAds())
            {
                RGAdMediationPluginManager.Initialize(null, null);
                AdsManager.Initialize();
            }
            else
            {
                Debug.Log("RG_ Low End device, Not Able To Show Ads");
            }
        }

        if (useAppsFlyer)
        {
            Debug.Log("Appsflyer initialisation Start");
            RGAppsFlyerManager.Initialize();
        }

        if (useFlurry)
        {
            Debug.Log("Flurry initialisation Start");
            FlurryManager sFlurry = new FlurryManager();
            sFlurry.StartFlurrySession();
        }


        Debug.Log("calling GPGS PlayGameServices.enableDebugLog( true )");
        PlayGameServices.enableDebugLog(true);
        Debug.Log("calling GPGS PlayGameServices.authenticate()" + PlayerPrefs.GetInt("GPGS_authentic_value", 0));
        if (PlayerPrefs.GetInt("GPGS_authentic_value", 0) <= 0 && !RG_AsyncMenu.IsGameReloaded)
        {
            Debug.Log("### Calling PlayGameServices.Authenticate");

            PlayGameServices.authenticate();

            PlayerPrefs.SetInt("GPGS_authentic_value", 1);
        }
        GooglePlayServiceShown = 1;

        while (!InternetChecker.m || !InternetChecker.m.hasInternet)
        {
            yield return 0;
        }

        if (Client.GetBool("Level 6 Reached Ask For Reviews On Launch"))
        {
            doReview(false);
        }

        Debug.Log("PLUGINS, Start() connected to internet");
        if (IAP_IDs.Length > 0)
        {
            Debug.Log("IAP IAP IAP IAP  GoogleIAB.init()  [with public key]");
            GoogleIAB.init(m.droidPublicKey);
        }
        else
        {
            Debug.LogWarning("IAP_IDs.Length ==0 !!!!  you eed some IAP ID'S !!!!  ");
        }

        if (useAsyncMenu)
        {
            RG_AsyncMenu.Init();
        }
        if (!RG_AsyncMenu.IsGameReloaded)
        {
            sendRGA("AppLaunched", "when;" + InternetChecker.dateTimeNow);

        }
    }

    void OnEnable()
    {
        RGPushNotification.onPushNotificationRegistration += onPushNotificationRegistration;
    }

    void OnDisable()
    {
        RGPushNotification.onPushNotificationRegistration -= onPushNotificationRegistration;
    }

    public static bool IsDeviceCapableForSocial()
    {
        if (PluginsManager.isTestDeviceOn)
        {
            Debug.Log("IsDeviceCapableToShowAds--->>>IsTestDeviceOn->>Returning true");
            return true;
        }
        if (SystemInfo.systemMemorySize <= 850) // Where 850MB => 800 + Buffer
        {
            Debug.Log("Memory: " + SystemInfo.systemMemorySize + ", IsDeviceCapableToShowSocial--->>>Returning false");
            return false;
        }
        Debug.Log("Memory: " + SystemInfo.systemMemorySize + ", IsDeviceCapableToShowSocial--->>>Returning  true");
        return true;
    }

    public void doReview(bool askNow)
    {
        if (useRequestReview)
        {
            if (askNow && !PlayerPrefs.HasKey("reviewAskNow"))
            {
                EtceteraAndroid.askForReviewNow("Duck Dynasty", "If you love Duck Dynasty please rate us now!", false);
                PlayerPrefs.SetString("reviewAskNow", "true");
            }
            else if (PlayerPrefs.HasKey("reviewAskNow"))
            {
                EtceteraAndroid.askForReview(0, 0, 24, "Duck Dynasty", "If you love Duck Dynasty, please rate us now!", false);
            }
        }
    }

    void OnGameVariableInitialize()
    {
        Debug.LogError("OnGameVariableInitialize");
    }

    private void GetRgGameVariables()
    {
        var _gameDataCompress = string.Empty;
        _gameDataCompress = PluginsManager.GetFileData("Game_Data_compressed.txt", false);

        if (!string.IsNullOrEmpty(_gameDataCompress))
        {
            byte[] _compress = Convert.FromBase64String(_gameDataCompress);
            rgGameVariables = CLZF2.Decompress(_compress);
        }
    }

    public void LogMetricGPC2(string eventName, string Parameter, string Param_1, string Param_2, string Param_3, string Param_4, string Param_5, string Param_6, string Param_7, string Param_8, string Param_9, string Param_10 = null)
    {
        if (RG_AsyncMenu.IsGameReloaded)
        {
            return;
        }
        if (eventName == null) eventName = string.Empty;
        if (Parameter == null) Parameter = string.Empty;
        if (Param_1 == null) Param_1 = string.Empty;
        if (Param_2 == null) Param_2 = string.Empty;
        if (Param_3 == null) Param_3 = string.Empty;
        if (Param_4 == null) Param_4 = string.Empty;
        if (Param_5 == null) Param_5 = string.Empty;
        if (Param_6 == null) Param_6 = string.Empty;
        if (Param_7 == null) Param_7 = string.Empty;
        if (Param_8 == null) Param_8 = string.Empty;
        if (Param_9 == null) Param_9 = string.Empty;
        if (Param_10 == null) Param_10 = string.Empty;
        string rargs = Parameter + ";" + Param_1 + ";" + Param_2 + ";" + Param_3 + ";" + Param_4 + ";" +
                                     Param_5 + ";" + Param_6 + ";" + Param_7 + ";" + Param_8 + ";" + Param_9 + ";" + Param_10;

        CheatsUI.Log("EVENT  ", eventName, "   ", rargs);

        if (Tutorial.printDetails && eventName == "FTUE")
        {
            Tutorial.allTutorialsLogMetricData = Time.realtimeSinceStartup.ToString("#.###") + "\t" + rargs + "\n" + Tutorial.allTutorialsLogMetricData;
            Debug.LogError(Tutorial.allTutorialsLogMetricData);
        }

        Debug.Log("RGA : " + eventName + " -> " + rargs);
        PluginsManager.SendAnalyticsEvent(eventName, rargs);
    }

    public void LogMetricGPC2(string eventName, string Parameter, string Param_1, string Param_2, string Param_3, string Param_4,
                               string Param_5, string Param_6, string Param_7, string Param_8, string Param_9, string Param_10,
                               MainControlScript.CurrencyTypes currencyType, int currencyValue, string EventCurrencyID = null, int balance = -9999)
    {
        if (RG_AsyncMenu.IsGameReloaded)
        {
            return;
        }
        if (eventName == null)
            eventName = string.Empty;
        if (Parameter == null)
            Parameter = string.Empty;
        if (Param_1 == null)
            Param_1 = string.Empty;
        if (Param_2 == null)
            Param_2 = string.Empty;
        if (Param_3 == null)
            Param_3 = string.Empty;
        if (Param_4 == null)
            Param_4 = string.Empty;
        if (Param_5 == null)
            Param_5 = string.Empty;
        if (Param_6 == null)
            Param_6 = string.Empty;
        if (Param_7 == null)
            Param_7 = string.Empty;
        if (Param_8 == null)
            Param_8 = string.Empty;
        if (Param_9 == null)
            Param_9 = string.Empty;
        if (Param_10 == null)
            Param_10 = string.Empty;

        string rargs = Parameter + ";" + Param_1 + ";" + Param_2 + ";" + Param_3 + ";" + Param_4 + ";" +
                                     Param_5 + ";" + Param_6 + ";" + Param_7 + ";" + Param_8 + ";" + Param_9 + ";" + Param_10;

        if (Tutorial.printDetails && eventName == "FTUE")
        {
            Tutorial.allTutorialsLogMetricData = Time.realtimeSinceStartup.ToString("#.###") + "\t" + rargs + "\n" + Tutorial.allTutorialsLogMetricData;
            Debug.LogError(Tutorial.allTutorialsLogMetricData);
        }

        if (balance == -9999)
        {
            balance = -1;
            if (currencyType != MainControlScript.CurrencyTypes.EventCurrency)
            {
                balance = MainControlScript.Instance.GetCurrency(currencyType);
            }
            else
            {
                if (!string.IsNullOrEmpty(EventCurrencyID))
                {
                    balance = MainControlScript.Instance.GetCurrency(EventCurrencyID);
                }
            }
        }

        CheatsUI.Log("EVENT  ", eventName, "   ", rargs, ";", ((int)currencyType).ToString(), ";", currencyValue.ToString(), ";", balance.ToString());
        Debug.Log("RGA : " + eventName + " -> " + rargs + ";" + ((int)currencyType).ToString() + ";" + currencyValue.ToString() + ";" + balance.ToString());
        PluginsManager.SendAnalyticsEvent(eventName, rargs, ((int)currencyType).ToString(), currencyValue.ToString(), balance.ToString());
    }




    // send data to RGAnalytics
    public void LogMetricGPC(string eventName, params string[] data)
    {
        if (RG_AsyncMenu.IsGameReloaded)
        {
            return;
        }
        string rargs = string.Empty;
        if (data != null)
        {
            for (int _i = 0; _i < data.Length; _i++)
                rargs = rargs + data[_i] + (_i < data.Length - 1 ? ";" : string.Empty);
        }
        CheatsUI.Log("EVENT  ", eventName, "   ", rargs);

        if (Tutorial.printDetails && eventName == "FTUE")
        {
            Tutorial.allTutorialsLogMetricData = Time.realtimeSinceStartup.ToString("#.###") + "\t" + rargs + "\n" + Tutorial.allTutorialsLogMetricData;
            Debug.LogError(Tutorial.allTutorialsLogMetricData);

        }
        Debug.Log("RGA : " + eventName + " -> " + rargs);
        PluginsManager.SendAnalyticsEvent(eventName, rargs);
    }
    public void sendStoreRGA(string eventName, string subEventData, string currencyName, string currencyValue, string accountBalance)
    {
        if (RG_AsyncMenu.IsGameReloaded)
        {
            return;
        }
        string rargs = string.Format("EVENT  {0}   {1};{2};{3};{4}", eventName, subEventData, currencyName, currencyValue, accountBalance);
        CheatsUI.Log(rargs);

        if (Tutorial.printDetails && eventName == "FTUE")
        {
            Tutorial.allTutorialsLogMetricData = string.Format("{0}{1}{2};{3};{4};{5}{6}{7}",
                Time.realtimeSinceStartup.ToString("#.###"), "\t", subEventData,
                currencyName, currencyValue, accountBalance, "\n", Tutorial.allTutorialsLogMetricData);
            Debug.LogError(Tutorial.allTutorialsLogMetricData);

        }
        Debug.Log("RGA : " + eventName + " -> " + subEventData + " " + currencyName + " " + currencyValue + " " + accountBalance);
        PluginsManager.SendAnalyticsEvent(eventName, subEventData, currencyName, currencyValue, accountBalance);
    }

    // send data to RGAnalytics
    public void sendRGA(string eventName, string subEventData)
    {
        if (RG_AsyncMenu.IsGameReloaded)
        {
            return;
        }
        CheatsUI.Log("EVENT  ", eventName, "   ", subEventData);

        if (Tutorial.printDetails && eventName == "FTUE")
        {
            Tutorial.allTutorialsLogMetricData = Time.realtimeSinceStartup.ToString("#.###") + "\t" + subEventData + "\n" + Tutorial.allTutorialsLogMetricData;
            Debug.LogError(Tutorial.allTutorialsLogMetricData);
        }
        Debug.Log("RGA : " + eventName + " -> " + subEventData);
        PluginsManager.SendAnalyticsEvent(eventName, subEventData);
    }



    #endregion MonoBehaviour Events

    #region Purchases

    public void purchaseIAP(
          string itemID,
          Action<string, bool, bool> SuccussCallback = null,
          Action<string> CancelledCallback = null,
          Action<string> FailedCallback = null)
    {
        if (!InternetChecker.m.hasInternet)
        {
            StoreMenuScript.Ref.DisplayIapPopup("In App Purchase", "No Internet Connection.\nCheck your connection and try again.");
            return;
        }

        IapSuccussCallback = SuccussCallback;
        IapCancelledCallback = CancelledCallback;
        IapFailedCallback = FailedCallback;

        lastIapOrderId = string.Empty;
        Debug.Log("purchaseIAP() = " + itemID);

        Debug.Log("iapReady>>" + GoogleIABEventListener.m.iapReady + " AndriodBillingSupported>>" + GoogleIABEventListener.AndriodBillingSupported);

        if (!GoogleIABEventListener.m.iapReady)
        {
            if (!GoogleIABEventListener.AndriodBillingSupported)
            {
                if (IapFailedCallback != null)
                {
                    IapFailedCallback("Please add google account to make IAP");
                }
                return;
            }
#if UNITY_ANDROID
            GPC_Class_Extenders.InvokeGPC(this, 0.2f, () =>
            {
                if (FailedCallback != null)
                {
                    FailedCallback("IAP Not Ready");
                }
                return;
            });
#endif
            Debug.Log("ERROR, CANNOT PURCHASE!!!  QUITTING.   iapReady = " + GoogleIABEventListener.m.iapReady);
        }
        else
        {
            iapInProgress = true;
            Debug.Log("starting purchaseIAP id= " + itemID);



#if UNITY_ANDROID
            if (GoogleIABEventListener.m.iapReady)
            {
                Debug.Log("GoogleIAB.purchaseProduct().....waiting for callback");
                WillBrought = itemID;
                GoogleIAB.purchaseProduct(itemID);
            }
            else
            {
                Debug.LogWarning("google IAB is not ready to make a purchase!");
            }
#endif
        }
    }

    public void iapVerify(GooglePurchase purchase)
    {
        lastIapOrderId = purchase.orderId;
        bool realPurchase = true;
        Debug.Log("in iapVerify..." + m.useRGverification);
        if (m.useRGverification)
        {
            PurchaseDetails details = new PurchaseDetails();
            details.orderId = purchase.orderId;
            details.purchaseTime = purchase.purchaseTime.ToString();
            details.developerPayload = purchase.developerPayload;
            details.purchaseState = purchase.purchaseState.ToString();

            Debug.Log("purchase.productId>>" + purchase.productId);
            Debug.Log("purchase.purchaseToken>>" + purchase.purchaseToken);
            realPurchase = RGPluginsManager.IsReceiptAuthentic(purchase.productId, purchase.purchaseToken, details, 10);

        }

        Debug.Log("realPurchase>>" + realPurchase);
        callBackPurchaseOK(purchase.productId, true, realPurchase);
    }

    public void callBackPurchaseOK(string itemID, bool didVerify, bool realPurchase = false)
    {
        iapInProgress = false;
        if (CheatsUI.m != null)
        {
            CheatsUI.m.showDebugMessageText("  IAP purchase OK," + itemID, 5);
        }

        Debug.Log(String.Format(Time.realtimeSinceStartup + "\t!!!!!!!!!!!!!!!!!!!!! callBackPurchaseOK, IapSuccussCallback = {0}, id = {1}", IapSuccussCallback != null ? "NOT null" : "NULL!", itemID));

        if (IapSuccussCallback != null)
        {
            IapSuccussCallback(itemID, didVerify, realPurchase);
        }
        else
        {
            //player might have closed the popup thats why no callback received
            //now the app intialise with default so lets store it
            //at the game start we will check if any purchase is pending and complete it
            Debug.Log("Add Resume Purchase");
            PlayerPrefs.SetString("ResumePurchaseID", itemID);
            PlayerPrefs.SetInt("ResumePurchaseVerify", didVerify ? 1 : 0);
            PlayerPrefs.SetInt("ResumePurchaseReal", realPurchase ? 1 : 0);
        }
    }

    public void callBackPurchaseCancelled(string itemID)
    {
        iapInProgress = false;
        if (CheatsUI.m != null)
        {
            CheatsUI.m.showDebugMessageText("purchase Cancelled!", 5);
        }

        Debug.Log(String.Format(Time.realtimeSinceStartup + "\t!!!!!!!!!!!!!!!!!!!!! callBackPurchaseCancelled, IapCancelledCallback = {0}, id = {1}", IapCancelledCallback != null ? "NOT null" : "NULL!", itemID));

        if (IapCancelledCallback != null)
        {
            IapCancelledCallback(itemID);
        }
    }

    public void callbackGotProductsOK()
    {
        if (CheatsUI.m != null)
        {
            CheatsUI.m.showDebugMessageText("got IAP Products OK ", 5);
        }
    }

    /// <summary>
    /// When the user cancels an In App Purchase on IOs, it often results in this  fail callback being called.
    /// </summary>
    public void callBackPurchaseFailed(string errorMessage)
    {
        iapInProgress = false;
        string _reverseString = errorMessage;
        errorMessage = errorMessage.ToLower();
        if (errorMessage.Contains("canceled") || errorMessage.Contains("cancelled"))
        {
            errorMessage = "Purchase cancelled.";
        }
        else if (!InternetChecker.m.hasInternet)
        {
            errorMessage = "Check internet connection.";
        }
        else
        {
            errorMessage = "Please try again later.";
        }
        if (CheatsUI.m != null)
        {
            CheatsUI.m.showDebugMessageText("purchase failed Debug message: " + errorMessage + " system Error=" + _reverseString, 5);
        }

        Debug.Log(String.Format(Time.realtimeSinceStartup + "\t!!!!!!!!!!!!!!!!!!!!! callBackPurchaseFailed, IapFailedCallback = {0}, error = {1}", IapFailedCallback != null ? "NOT null" : "NULL!", errorMessage));

        if (IapFailedCallback != null)
        {
            IapFailedCallback(errorMessage);
        }
    }

    public string GetIapActualCost(string itemID, out string currencyCode)
    {
        currencyCode = "USD";
        if (GoogleIABEventListener.Myskus != null && GoogleIABEventListener.RefPtr && GoogleIABEventListener.RefPtr.iapReady)
        {
            foreach (GoogleSkuInfo skuConfig in GoogleIABEventListener.Myskus)
            {
                if (skuConfig.productId == itemID)
                {
                    currencyCode = skuConfig.priceCurrencyCode;
                    return skuConfig.price;
                }
            }
        }

        List<ViewableItem> storeBundles = GenericEditor.GetGroup("Group_Currency");

        if (storeBundles != null)
        {
            ViewableItem bundle = storeBundles.FirstOrDefault(entry =>
            {

                if (entry["IAP ID Google"] == itemID)
                {
                    return true;
                }
                return false;
            });

            if (bundle != null)
            {
                return "$" + bundle["Real Money Cost"];
            }
        }
        return "Error";
    }

    #region Google+ API
    public void callBackGPGSauthenticated(bool auth)
    {


        Debug.Log("Received message... callBackGPGSauthenticated=" + auth);
        if (auth)
        {
            Achievements.UpdateMissedAchievements();

            PlayerPrefs.SetInt("GPGS_authentic_value", 1);
        }
        else
        {
            PlayerPrefs.SetInt("GPGS_authentic_value", 1);
        }
        PlayerPrefs.Save();

        Debug.Log("####### Auth: " + auth);
    }

    public void callBackGPGSachievUnlock(bool unlocked)
    {
        if (CheatsUI.m != null)
        {
            CheatsUI.m.showDebugMessageText("GPGS Achiev Unlocked: " + unlocked, 5);
        }
    }

    public void callBackGPGSachievIncrement(bool incremented)
    {
        if (CheatsUI.m != null)
        {
            CheatsUI.m.showDebugMessageText("GPGS Achiev Inc: " + incremented, 5);
        }
    }

    public void checkPendingAchievements()
    {
        if (!InternetChecker.m.hasInternet || !PlayGameServices.isSignedIn())
        {
            return;
        }
        for (int ia = 0; ia < Achiev_IDs.Length; ia++)
        {
            if (PlayerPrefs.HasKey(Achiev_IDs[ia]))
            {
                PlayGameServices.unlockAchievement(Achiev_IDs[ia], true);
                PlayerPrefs.DeleteKey(Achiev_IDs[ia]);
            }
        }
    }

    //GPGS functions
    public void grantAchievement(string achievementID, string achName, string icon, int steps = 0)
    {
        if (!InternetChecker.m.hasInternet)
        {
            PlayerPrefs.SetString(achievementID, "pending");
            return;
        }
        if (!PlayGameServices.isSignedIn())
        {
            PlayerPrefs.SetString(achievementID, "pending");
        }


        Debug.Log("grantAchievement =" + achievementID);
        sendRGA("achievement", "id;" + achievementID);

        int urlIndex = 0;
        for (int i = 0; i < Achiev_Helper.Length; i++)
        {

            if (achievementID == Achiev_IDs[i])
            {

                Debug.Log(String.Format("Achievement {0} URL = {1}", achievementID, URLachievementIcons[i]));
                urlIndex = i;
                break;
            }
        }
        if (steps > 0)
        {
            if (PlayGameServices.isSignedIn())
            {
                Debug.Log("PlayGameServices.incrementAchievement(" + achievementID + "   steps=" + steps);
                PlayGameServices.incrementAchievement(achievementID, steps);
            }
        }
        else
        {
            if (PlayGameServices.isSignedIn())
            {
                Debug.Log("PlayGameServices.unlockAchievement(" + achievementID + "   steps=" + steps);
                PlayGameServices.unlockAchievement(achievementID, true);
            }
        }
    }

    //GPGS functions
    public void grantAchievementsMissed(string achievementID, string achName, string icon)
    {
        if (!InternetChecker.m.hasInternet)
        {
            PlayerPrefs.SetString(achievementID, "pending");
            return;
        }
        if (!PlayGameServices.isSignedIn())
        {
            PlayerPrefs.SetString(achievementID, "pending");
            return;
        }

        Debug.Log("grantAchievement =" + achievementID);
        Debug.Log("PlayGameServices.unlockAchievement: " + achievementID);
        PlayGameServices.unlockAchievement(achievementID, true);
    }
    //GPGS functions
    public void showAchievementsPopup()
    {
        Debug.Log("showAchievementsPopup()");

        if (PlayGameServices.isSignedIn())
        {
            Debug.Log("PlayGameServices.showAchievements()");
            PlayGameServices.showAchievements();
        }
        else
        {
            if (InternetChecker.m.hasInternet)
            {
#if UNITY_ANDROID
                PlayGameServices.authenticate();
#endif
            }
        }
    }

    public void postLeaderboardScore(string lb_ID, int score)
    {
        Debug.Log("postLeaderboardScore =" + lb_ID + "  score=" + score);
        PlayGameServices.submitScore(lb_ID, score, string.Empty);
    }

    public void showLeaderboardPopup(string lb_ID)
    {
        Debug.Log("showLeaderboardPopup =" + lb_ID);
        if (PlayGameServices.isSignedIn())
        {
            Debug.Log("PlayGameServices.showLeaderboard(" + lb_ID);
            PlayGameServices.showLeaderboard(lb_ID);
        }
        else
        {
            if (InternetChecker.m.hasInternet)
            {
#if UNITY_ANDROID
                PlayGameServices.authenticate();
#endif
            }
        }
    }
    #endregion

    #endregion Purchases

    #region Facebook

    void completionHandler(string error, object result)
    {
        Debug.Log("facebook completeHandler");

        if (error != null)
        {
            Debug.LogError(error);
        }
        else
        {
            Utils.logObject(result);
        }
    }

    void FBcompletionHandler(string error, object result)
    {
        m.sendRGA("Social_Post", lastFBaction + ";" + (result != null ? "Success" : "Fail") + ";;;;;;;" + MainControlScript.Instance.PlayerXP + ";" + MainControlScript.Instance.PlayerLevel + ";");
        Debug.Log("FaceBook action completed callback");

        if (error != null || result == null)
        {
            Debug.LogError(error);
        }
        else
        {
            PostFacebookData();
            ShowFacebookSuccessNotification(string.Empty);
            Utils.logObject(result);
        }
        if (FacebookPostCallback != null)
        {
            FacebookPostCallback(error == null);
        }
    }

    public void callbackFacebookSession(bool loggedIn)
    {
        if (loggedIn)
        {
            Debug.Log("Plugins detected facebook login session OK");
            Achievements.OnFacebookLogin();
        }
        else
        {
            Debug.Log("Plugins detected facebook login session FAILED");
        }
    }

    public void facebookShare(Dictionary<string, object> dict = null)
    {
        Debug.Log("facebookShare");
        if (useFacebookplugin && dict != null)
        {
            FacebookCombo.showFacebookShareDialog(dict);
        }
    }

    void FBmyInfoHandler(string error, object me)
    {
        Debug.Log("FBmyInfoHandler() getMe completed callback");

        if (error != null)
        {
            Debug.Log("FBmyInfoHandler() ERROR !!!");
            Debug.LogError(error);
            return;
        }
        if (me != null)
        {
            Dictionary<string, object> dict = me.ToString().dictionaryFromJson();

            string id = string.Empty;
            string firstName = string.Empty;
            string lastName = string.Empty;
            string email = string.Empty;
            object obj;

            if (dict.TryGetValue("id", out obj))
                id = obj.ToString();
            if (dict.TryGetValue("first_name", out obj))
                firstName = obj.ToString();
            if (dict.TryGetValue("last_name", out obj))
                lastName = obj.ToString();
            if (dict.TryGetValue("email", out obj))
                email = obj.ToString();


            if (PlayerPrefs.HasKey("SentFacebookInfo") && email == PlayerPrefs.GetString("SentFacebookInfo"))
            {
                Debug.Log("FB_Id: This email already sent before");
            }
            else
            {
                PlayerPrefs.SetString("SentFacebookInfo", email);
            }
        }
        else
        {
            Debug.Log("FBmyInfoHandler() me = NULL, NOT SENDING RGA event!!!");
        }
    }

    public void FBsessionOpenedEvent()
    {
        if (useFacebookplugin)
        {
            Debug.Log("FACEBOOK !!!! FBsessionOpenedEvent() OK, getting user info");

            hasFacebookPermission = false;
            if (!gettingFacebookPermission)
            {
                gettingFacebookPermission = true;
                hasFacebookPermission = false;
                Facebook.instance.getSessionPermissionsOnServer(PermissionsCallback);
            }

            if (((List<object>)FacebookCombo.getSessionPermissions()).Contains("email") == false)
            {
                if (getEmailPermission)
                {
                    getEmailPermission = false;
                    string[] readPermissions = { "email" };
                    FacebookCombo.loginWithReadPermissions(readPermissions);
                }
            }
            else
            {
                Debug.Log("Has email: Getting info");
                Facebook.instance.graphRequest("/me?fields=id,first_name,last_name,email", FBmyInfoHandler);
            }
        }
    }

    public void facebookPostMessage(string message)
    {
        Debug.Log("facebookPostMessage");
        if (useFacebookplugin)
        {
            Debug.Log("facebookPostMessage() = " + message);
            Facebook.instance.postMessage(message, FBcompletionHandler);
        }
    }

    void PostFacebookData()
    {
        if (facebookData.Count == 0)
        {
            return;
        }
        if (string.IsNullOrEmpty(facebookData[0].lnk))
        {
            facebookData[0].lnk = "www.samplestudio.example";
        }
        if (string.IsNullOrEmpty(facebookData[0].lnkName))
        {
            facebookData[0].lnkName = "www.samplestudio.example";
        }
        if (string.IsNullOrEmpty(facebookData[0].caption))
        {
            facebookData[0].caption = "Duck Dynasty";
        }
        Debug.Log("facebookPostImageLink() = " + facebookData[0].message + " image link = " + facebookData[0].imageLnk);
        Facebook.instance.postMessageWithLinkAndLinkToImage(facebookData[0].message, facebookData[0].lnk, facebookData[0].lnkName, facebookData[0].imageLnk, facebookData[0].caption, FBcompletionHandler);
        DoFacebookLoggingPrep(facebookData[0].imageLnk);
        facebookData.RemoveAt(0);
    }
    public void callbackFacebook(string success)
    {
        m.sendRGA("Social_Post", lastFBaction + ";" + (success.ToLower() == "success" ? "Success" : "Fail") + ";;;;;;;" + MainControlScript.Instance.PlayerXP + ";" + MainControlScript.Instance.PlayerLevel + ";");
        lastFBaction = "comms";
        ShowFacebookSuccessNotification(success);
        if (FacebookPostCallback != null)
        { FacebookPostCallback(success == "success"); }
    }

    void DoFacebookLoggingPrep(string imageLink)
    {
        lastFBaction = "comms";
        for (int i = 0; i < URLachievementIcons.Length; i++)
        {
            if (imageLink == URLachievementIcons[i])
            {

                lastFBaction = achievementNames[i];
            }
        }

    }

    void PermissionsCallback(string error, List<string> grantedPermissions)
    {
        Debug.Log("PermissionsCallback");
        if (!string.IsNullOrEmpty(error))
        {
            Debug.Log("PermissionsCallback Error: " + error);
            gettingFacebookPermission = false;
            return;
        }
        gettingFacebookPermission = false;
        if (grantedPermissions.Contains("publish_actions"))
        {
            hasFacebookPermission = true;
            Debug.Log("Has Facebook Permissions");
        }
        if (hasFacebookPermission)
        {
            PostFacebookData();
        }
        else
        {
            Debug.Log("Does not have Facebook Permissions");

            if (loginToFacebook)
            {
                if (grantedPermissions.Contains("email") == false)
                {
                    getEmailPermission = true;
                }
                FacebookAndroid.loginWithPublishPermissions(new string[] { "publish_actions" });
            }
        }
        loginToFacebook = false;
    }

    private void checkSessionValidCallback(bool valid)
    {
        Debug.Log("CheckSessionValidCallback: " + valid);
        if (valid)
        {
            gettingFacebookPermission = true;
            hasFacebookPermission = false;
            Facebook.instance.getSessionPermissionsOnServer(PermissionsCallback);
        }
        else
        {
            FacebookCombo.logout();
            loginToFacebook = false;
            getEmailPermission = true;
            FacebookAndroid.loginWithPublishPermissions(new string[] { "publish_actions" });
        }
    }

    public void facebookPostImageLink(string message, string imageLnk, string lnk, string lnkName, string caption)
    {
        FacebookPostData fdata = new FacebookPostData();
        fdata.message = message;
        fdata.imageLnk = imageLnk;
        fdata.lnk = lnk;
        fdata.lnkName = lnkName;
        fdata.caption = caption;
        facebookData.Add(fdata);
        Debug.Log("facebookPostImageLInk");

        if (string.IsNullOrEmpty(imageLnk))
        {
            imageLnk = URLappIcon;
        }
        if (string.IsNullOrEmpty(lnk))
        {
            lnk = defaultFBlink;
        }
        if (string.IsNullOrEmpty(defaultFBlinkName))
        {
            lnkName = defaultFBlinkName;
        }
        caption = message;
        message = string.Empty;
        if (useFacebookplugin)
        {
            loginToFacebook = true;
            hasFacebookPermission = false;
            if (!gettingFacebookPermission)
            {
                Facebook.instance.checkSessionValidityOnServer(checkSessionValidCallback);
            }
        }
        else
        {
            Debug.Log("facebookPostImageLink() facebook disabled in dev settings, exiting! ");
        }
    }

    void OnLevelWasLoaded()
    {
        if (Application.loadedLevelName.Contains("ParkScene"))
        {
            Invoke("checkFaceBookDelayPost", 3);
        }
    }

    public bool clearToPopup(bool requireParkScene = true)
    {
        bool ok = true;
        if (Popup.IsOpen)
        {
            return false;
        }

        if (MainControlScript.parkSceneController != null && MainControlScript.parkSceneController.MenuRootsToCheck != null)
        {
            foreach (GameObject root in MainControlScript.parkSceneController.MenuRootsToCheck)
            {
                if (root.activeInHierarchy)
                {
                    return false;
                }
            }
        }

        if (Tutorial.activeTutorial)
        {
            return false;
        }

        if (requireParkScene)
        {
            if (ParkSceneScript.m == null)
            {
                return false;
            }

            if (ParkSceneScript.m != null && !ParkSceneScript.m.loadedPark)
            {
                return false;
            }
        }

        return ok;
    }

    public void checkFaceBookDelayPost()
    {
        if (delayPost.Count > 0)
        {
            if (clearToPopup(true))
            {
                Debug.Log("checkFaceBookDelayPost() OK");
                doFacebookSavedPopups();
            }
            else
            {
                Debug.Log("checkFaceBookDelayPost() NOT CLEAR YET..trying again soon");
                if (Application.loadedLevelName.Contains("ParkScene"))
                {
                    Invoke("checkFaceBookDelayPost", 5);
                }
            }
        }
    }

    public void doFacebookSavedPopups()
    {
        delayFBpopups = false;
        if (delayPost.Count > 0)
        {
            for (int i = 0; i < delayPost.Count && i < delayIcon.Count && i < delayImageURL.Count; i++)
            {
                doFacebookPopupPost(delayPost[i], delayIcon[i], delayImageURL[i], true);
            }
        }
        delayPost.Clear();
        delayIcon.Clear();
        delayImageURL.Clear();
    }

    public void setDelayPopups(bool tru)
    {
        delayFBpopups = tru;
    }

    public void doFacebookPopupPost(string message, string iconName, string imageURL, bool requireParkScene = true)
    {
        Debug.Log("doFacebookPopupPost() delayFBpopups=" + delayFBpopups);
        if (!useFacebookplugin)
        {
            Debug.Log("doFacebookPopupPost() facebook disabled in dev settings, exiting!");
            return;
        }

        if (delayFBpopups || !clearToPopup(requireParkScene))
        {
            if (delayFBpopups)
            {
                Debug.Log("doFacebookPopupPost() saving post, as delayFBpopups=true, or other menus are up");
            }
            else
            {
                Debug.Log("doFacebookPopupPost() saving post, as other menus are visible");
            }
            delayPost.Add(message);
            delayIcon.Add(iconName);
            delayImageURL.Add(imageURL);

            if (Application.loadedLevelName.Contains("ParkScene"))
            {
                Invoke("checkFaceBookDelayPost", 5);
            }
        }
        else
        {
            GameObject fp = (GameObject)Instantiate(facebookPopupPrefab, Vector3.zero, Quaternion.identity);
            facebookPopup f = fp.GetComponentInChildren<facebookPopup>();
            if (f != null)
            {
                if (string.IsNullOrEmpty(imageURL))
                {
                    imageURL = URLappIcon;
                }
                delayFBpopups = false;
                f.setupFacebookPopup(message, iconName, imageURL);
            }
        }
    }

    #endregion Facebook

    #region Local Push Notifications

    public void OnApplicationPause(bool didPause)
    {
        OnAppPauseOrFocus(!didPause);


        if (!didPause)
        {
            //this gets called when we switch to a phonecall or whatnot....and the pause toogles on/off when screen toggles off/on...
            CancelNotifications();

            EtceteraAndroid.enableImmersiveMode(true);

        }
        else if (useLocalPush)
        {
            CancelNotifications();

            string msg2use = "We miss you! come back and play";

            if (localPushComeBackMessages.Length > 0)
            {
                int translationI = UnityEngine.Random.Range(0, localPushComeBackMessages.Length);
                msg2use = localPushComeBackMessages[translationI];
            }

            Debug.Log("PUSH IT!  setting up local push message =" + msg2use);
            ScheduleLocalPush(msg2use, localPushComeBackHours * 3600 + 60);
            if (MainControlScript.RefPtr != null)
            {
                MainControlScript.RefPtr.checkForPushMessageTimers();
            }
        }
    }

    void OnApplicationFocus(bool focus)
    {
        OnAppPauseOrFocus(focus);
    }
    void OnAppPauseOrFocus(bool gameIsRunning)
    {
        if (StoreMenuScript.Ref)
        {
            StoreMenuScript.Ref.ResetPopUpOpenedValue();
        }
        if (gameIsRunning)
        {
            EtceteraAndroid.enableImmersiveMode(true);
        }

        if (gameIsRunning && iapInProgress)
        {
            GPC_Class_Extenders.InvokeGPC(this, 3, () =>
            {
                if (iapInProgress)
                {
                    Debug.LogError("IAP Callback timed out");
                    iapInProgress = false;
                }
                return;
            });
        }
    }

    public void CancelNotifications()
    {
        if (!useLocalPush)
        {
            return;
        }

        List<SerializableSortedStrings.SerializableStringEntry> noteList = Client.Ref.GetAllWithPrefix("droidNotification_");
        foreach (SerializableSortedStrings.SerializableStringEntry note in noteList)
        {
            EtceteraAndroid.cancelNotification(note.Value.Int());
            Client.Ref.Items.Remove(note);
        }
        EtceteraAndroid.cancelAllNotifications();
    }

    public void ScheduleLocalPush(string message, int secondsFromNow)
    {
        if (!useLocalPush)
        {
            Debug.LogWarning("ScheduleLocalPush() Note:- programmers have disabled Local Push Notifications!");
            return;
        }
        if (!Client.GetBool("Options_PushNotifications", true))
        {
            Debug.LogWarning("ScheduleLocalPush() Note:- Client/user has disabled Local Push Notifications!");
            return;
        }
        if (RGPushNotificationManager.IsLocalNotiEnabled)
        {
            int id = EtceteraAndroid.scheduleNotification((long)secondsFromNow, "Duck Dynasty", message, message, string.Empty, "rg_push_small_icon", "rg_push_large_icon", -1);


            if (id >= 0)
            {
                Client.SetInt("droidNotification_" + id, id);
            }
        }
    }

    static void ShowFacebookSuccessNotification(string success = "")
    {
        Debug.LogError("Facebook callback message: noToast status: " + m.noToast);
        if (m != null)
        {
            if (m.noToast)
            {
                m.noToast = false;
                if (success == "success")
                {
                    if (RG_PopUp.IsNetworkAvailable)
                    {
                        string message_android = "Invites sent successfully !!";
                        EtceteraAndroid.showToast(message_android, false);
                    }
                }
                if (!RG_PopUp.IsNetworkAvailable)
                {
                    if (RG_AsyncMenu.Instance != null)
                    {
                        RG_AsyncMenu.Instance.ConfigurePopup("Check your connection and try again.", "ATTENTION!");
                    }
                }
            }
            else
            {
                string message = "Posted Successfully !!";

                EtceteraAndroid.showToast(message, false);

            }
        }
        else
        {
            string message = "Posted Successfully !!";

            EtceteraAndroid.showToast(message, false);
        }
    }

    public void ResetAchievements()
    {
    }
    #endregion Local Push Notifications

    #region Private Helpers

    private void onPushNotificationRegistration(string deviceToken)
    {
        DeviceToken = string.Empty + deviceToken;
    }
    #endregion

    void Update()
    {
        fpsTimeDelta = Time.realtimeSinceStartup - fpsTimeStart;
        fpsTicks++;
        if (fpsTimeDelta >= 5f)
        {
            fpsAverageOver5Sec = fpsTicks / fpsTimeDelta;
            fpsTimeStart = Time.realtimeSinceStartup;
            fpsTicks = 0;
        }
    }


    #region Variables

    private bool hasFacebookPermission = false;

    private bool gettingFacebookPermission = false;

    private bool loginToFacebook = false;

    private bool getEmailPermission = false;

    private bool delayFBpopups = false;

    private List<string> delayPost = new List<string>();
    private List<string> delayIcon = new List<string>();
    private List<string> delayImageURL = new List<string>();

    public bool useRGAplugin = true;
    public bool useRGpricing = true;

    public bool useRGverification = true;

    public bool useRGGameVariables = true;

    public bool useRGPushNotification = true;

    public bool useRGAdMediation = true;

    public bool useAppsFlyer = true;

    public bool useFlurry = true;

    public bool useFacebookplugin = true;

    [HideInInspector]
    public string unique, RGUnique;
    [HideInInspector]
    public bool lowEndDevice = false;

    #region Facebook Variables

    public string URLappIcon = "???";

    public string URLduckShootIcon = "???";
    public string URLbeaverShootIcon = "???";

    #endregion Facebook Variables

    #region IAP Variables

    public string droidAppID = "???";

    public string droidPublicKey = "???";

    #endregion IAP Variables

    #region Achievements and Leaderboard Variables

    public string JohnLukeId = "6afc2cc7-5dee-4fe3-a252-42cc0c357f75";
    public string CarnieId = "312db95c-e3ed-4ad9-b776-304119513e1c";
    public string JaseId = "c37757da-616f-4055-96db-1e157395ba64";
    public string BowlingAlleyId = "f571c633-9e84-47b7-94d8-d07b40a41baf";
    public string SadiesBoutiqueId = "cce1342b-6434-4d42-b80e-dd2fe327e0c3";

    #endregion Achievements and Leaderboards Variables

    #endregion Variables

    private class FacebookPostData
    {
        public string message;
        public string imageLnk;
        public string lnk;
        public string lnkName;
        public string caption;
    }
}
