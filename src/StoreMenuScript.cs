/*
 * Runs the in-game store menu: it builds a filtered, ordered list of items for the current
 * category and turns it into rows, then handles taps by spending in-game currency, unlocking a
 * character, placing an object for editing, or starting a Google in-app purchase.
 * GetCategoreyItemsToDisplay picks and sorts the ViewableItems, SetupItems turns them into rows
 * with AddUiItem/RemoveUiItem drawing from a pool of template clones, ItemButton routes a tap, and
 * the IAP callbacks grant the bought pack or currency. State shared across these methods is
 * currentCategory, mCurrentEventCurrencyID (null or empty means the normal store, a value means
 * that event's store), and useCached with the static cachedCategory and scrollValue, which restore
 * the last tab and scroll position. Start must run before the store is opened, because it caches
 * the grid, the per-category badges and the row pool and subscribes the event handlers that
 * OnDestroy later removes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RGPlugins.AdGUI.People;
using RGAdWaterfall;
using RGPlugins.Utilities;
using RGAdWaterfall.Scipt;

public class StoreMenuScript : MenuScript
{
    /// <summary>
    /// Shown on the currency tab while offline; SetupItems and OnInternetConnectionFailed set
    /// waitingForInternetConnection at the same moment, which lets OnInternetConnectionEstablished
    /// rebuild the tab later.
    /// </summary>
    private const string offlineErrorMessage = "You are offline, please connect to a network to access the store.";

    /// <summary>
    /// One entry per tab button, set in the inspector; SetupItems and CurrencyButton() turn each
    /// entry's selection indicator on when its category matches the one being shown, and off
    /// otherwise.
    /// </summary>
    public StoreTabData[] storeTabData;

    /// <summary>
    /// Declaration order matters: OpenMenu() opens the first value in this order that has items.
    /// Start also looks up a child named "NewItemIndicator_" plus each value's name (for example
    /// "NewItemIndicator_currency"), so every value needs a matching object under the store.
    /// </summary>
    public enum StoreCategories
    {
        charBuildings,
        buildings,
        decorations,
        currency,
    }

    /// <summary>
    /// Assigned in Awake, so if more than one store exists this points to the last one that woke.
    /// </summary>
    public static StoreMenuScript Ref = null;

    /// <summary>
    /// Inspector-editable pairing of a category with its tab button object.
    /// </summary>
    [Serializable]
    public class StoreTabData
    {
        public StoreCategories category;

        public GameObject tabObject;


        // Sets the enabled state of the element that displays the current tab is selected.
        //
        public void EnableSelection(bool inEnable)
        {
            /// The tab has a child container for the element we want to set that is enabled if the tab is selected.
            /// The container holds the on and off states, which are enabled and disabled respectivley.
            ///
            Transform selectionContainer = tabObject.FindChild("SelectionIndicator");
            // A tab without a "SelectionIndicator" child is left unchanged instead of failing.
            if (selectionContainer != null)
            {
                selectionContainer.gameObject.SetActive(inEnable);
            }
        }
    }

    /// <summary>
    /// Wraps lastDecorationItemBought; ItemButton sets it when a decoration is placed successfully.
    /// </summary>
    public StoreItemData LastBoughtDecor
    {
        get { return lastDecorationItemBought;}
        set { lastDecorationItemBought = value;}
    }

    /// <summary>
    /// Numeric format for the prefix of each row name. The row index is uiItems.Count before the
    /// add, so the first row becomes "000 &lt;Display Name&gt;", the twelfth "011 ...", and a 124th
    /// "123 ...".
    /// </summary>
    public string objectNamePrefixNumberFormat = "00#";

    /// <summary>
    /// The tab being shown. Besides SetupItems, DoIapTransaction and OnIapSuccessCallback read it
    /// to decide which group a pack's data comes from.
    /// </summary>
    public StoreCategories currentCategory = StoreCategories.buildings;

    /// <summary>
    /// Offset from the info button to the info popup, in UI units. OnClickedInfoButton scales it by
    /// the UIRoot's local scale and mirrors its x when the button is on the right.
    /// </summary>
    public Vector2 infoPopupOffset;
    public UIDraggablePanel ScrollParent;
    private Vector3 ScrollParentOrgPos;
    public GameObject ItemTemplate;
    public Transform IndicatorNewItem;
    public UILabel CategoryText;
    public UILabel NotificationText;
    public UILabel EventCurrencyOwned;
    public Transform EventCurrencyOwnedIcon;
    private float PanelOrgXCenter;

    /// <summary>
    /// Exactly one of these two button sets is active; SetupItems shows the event set whenever
    /// mCurrentEventCurrencyID is non-empty.
    /// </summary>
    [SerializeField]
    private GameObject categoryButtonsNormal;
    [SerializeField]
    private GameObject categoryButtonsEvent;

    /// <summary>
    /// Set only by OpenMenu(string id); GetCategoreyItemsToDisplay moves this item to the front of
    /// its list, and CloseNow clears it.
    /// </summary>
    private ViewableItem firstItemInList;
    /// <summary>
    /// Null or empty means the normal store. GetCategoreyItemsToDisplay turns null into empty, so
    /// after any list query this is never null.
    /// </summary>
    internal string mCurrentEventCurrencyID;

    /// <summary>
    /// Info popup shown by each row's info button; the close button, the dimmer and the escape key
    /// all hide it.
    /// </summary>
    private Transform BuildingInfo;

    /// <summary>
    /// Rows of the current build, in display order.
    /// </summary>
    List<GameObject> uiItems = new List<GameObject>();
    /// <summary>
    /// Maps an item ID to its active row; an ID can be here only once, so AddUiItem throws if the
    /// same ID is added twice before being removed.
    /// </summary>
    Dictionary<string,GameObject> uiItemsDict = new Dictionary<string, GameObject>();
    /// <summary>
    /// Pool of inactive rows. A row is either in uiItemsDict or in this pool; AddUiItem takes from
    /// the front, and RemoveUiItem appends to the end.
    /// </summary>
    List<GameObject> cachedUiItems = new List<GameObject>();

    /// <summary>
    /// Last item whose redeemable quantity went up; the sort in GetCategoreyItemsToDisplay puts it
    /// first while it still has free copies. CloseNow clears it.
    /// </summary>
    private string latestRedeemableItemID;

    /// <summary>
    /// The UIGrid that owns the rows; SetupItems repositions it after each rebuild.
    /// </summary>
    internal UIGrid itemGrid;
    private bool waitingForInternetConnection;

	StoreItemData lastDecorationItemBought = null;
    /// <summary>
    /// Static, so the last tab and scroll position outlive this component instance; they are used
    /// only while useCached is true.
    /// </summary>
    private static StoreCategories cachedCategory;
    private static float scrollValue;

    /// <summary>
    /// One StoreItemData per row built by the last SetupItems call, in row order; SetupItems clears
    /// it before rebuilding.
    /// </summary>
    public List<StoreItemData> storeItems = new List<StoreItemData>();

    /// <summary>
    /// Drop-chance rows cloned into the info popup; OnClickedInfoButton destroys them at the start
    /// of its next call.
    /// </summary>
    List<Transform> infoDropChanceItems = new List<Transform>();

    /// <summary>
    /// Per-category "new" badges filled in Start. IndicatorNewItem is lit whenever any of these is
    /// lit, and CloseNow hides it only when none of them is lit.
    /// </summary>
    Dictionary<StoreCategories,Transform> newItemIndicators = new Dictionary<StoreCategories, Transform>();

    /// <summary>
    /// When true, opening uses cachedCategory and SetupItems restores scrollValue. CloseNow saves
    /// the scroll position and then resets this to false, so it has to be set again before each
    /// opening that should restore state.
    /// </summary>
    public bool useCached;

    public GameObject OfferWall;
    public GameObject VideoAd;

    /// <summary>
    /// Set when a delayed DisplayIapPopup callback opens a popup; until ResetPopUpOpenedValue
    /// clears it, any other delayed callback opens nothing.
    /// </summary>
    private bool opened;
    internal bool tryingToOpenMenu;
    /// <summary>
    /// Number of FixedUpdate steps that may still repair a collapsed scrollbar; each open or
    /// rebuild sets it back to 30.
    /// </summary>
    private int ScrollUpdateFrames;

    /// <summary>
    /// Ref is set here rather than in Start, so it is available to other scripts' Start methods.
    /// </summary>
    private void Awake()
    {
        Ref = this;
    }

    protected override void Start()
    {
        // Records where the scroll panel started out.
        ScrollParentOrgPos = ScrollParent.gameObject.transform.localPosition;

        // The template has to sit directly under a UIGrid, because rows are clones of the template
        // and this grid lays them out.
        itemGrid = ItemTemplate.transform.parent.GetComponent<UIGrid>();

        foreach(var entry in (StoreCategories[])System.Enum.GetValues(typeof(StoreCategories)))
        {
            // The lookup uses the enum value's name, so the "NewItemIndicator_" children must
            // match the enum names exactly; each badge starts hidden.
            var indicator = transform.FindRecursive("NewItemIndicator_"+entry);
            newItemIndicators.Add(entry,indicator);
            indicator.SetActive(false);
        }


        base.Start();

        // Activates the menu root for 0.1 s and then hides it, so its children go through an
        // active period before the store is first opened.
        menuRoot.SetActive(true);
        this.InvokeGPC(0.1f, () =>{
            menuRoot.SetActive(false);
        });

        BuildingInfo = transform.FindRecursive("BuildingInfo");

        GpcBtn btn;

        // The close button and the dimmer behind the info popup both just hide the popup.
        btn = BuildingInfo.FindRecursive("CloseInfoButton").GetComponent<GpcBtn>();
        btn.OnClickCallback = (btn2) =>{
            BuildingInfo.SetActive(false);
        };

        btn = BuildingInfo.FindRecursive("Dimmer").GetComponent<GpcBtn>();
        btn.OnClickCallback = (btn2) =>{
            BuildingInfo.SetActive(false);
        };

        BuildingInfo.SetActive(false);

        IndicatorNewItem.SetActive(false);

        // The four event subscriptions here are removed in OnDestroy. The three Plugins.m IAP
        // callbacks below are assigned, replacing any previous handler, and are not reset there.
        MainControlScript.OnPlayerLevelUp += OnPlayerLevelUp;
        Inventory.OnItemRedeemQuantityChanged += OnItemRedeemQuantityChanged;

        InternetChecker.OnConnectionEstablishedCallback += OnInternetConnectionEstablished;
        InternetChecker.OnConnectionFailedCallback += OnInternetConnectionFailed;

        Plugins.m.IapSuccussCallback = OnIapSuccessCallback;
        Plugins.m.IapCancelledCallback = OnIapCanceledCallback;
        Plugins.m.IapFailedCallback = OnIapFailedCallback;

        // Consumes leftover IAP products once the park has finished loading.
        StartCoroutine(WaitForParkLoadedCR());

        // HACK: make the prefab have 30 pieces of UI because that's what it should be for now, since all categories are the same size
        // but because there's stuff with "objects map to graphics and prefabs and graphics map back to objects synchronously and non-hackishly"
        // it makes the EditModePurchaseNode spawn clones into the world that map to the store menu uiElements.
        // This made it so the building was in both the store view and the spawned props version.
        // This debug code resolves that bug until we can make the "objects map to graphics and prefabs and graphics map back to objects synchronously and non-hackishly" what was
        // the original context needed at least for this part of the line's mapping to work. Reseting the prefab map means this is the only time the prefab's map is ever mapped.
        int preloadedCount = 30; // max = 30 until really needed fewer.
        // These two loops clone 30 rows from the template (the pool is empty at this point) and
        // then return all of them to cachedUiItems, so the first SetupItems calls reuse these
        // clones before cloning any more. The keys "0" to "29" live only between the two loops.
        for (var i = 0; i < preloadedCount; i++)
        {
            AddUiItem(i.ToString());
        }
        for (var i = 0; i < preloadedCount; i++)
        {
            RemoveUiItem(i.ToString());
        }
    }

    IEnumerator WaitForParkLoadedCR()
    {
        // Polls once per frame until the park scene controller exists and reports loadedPark, then
        // until the loading screen object is gone, and only then consumes leftover purchases.
        while((MainControlScript.parkSceneController == null || !MainControlScript.parkSceneController.loadedPark))
        {
            yield return 0;
        }
        while(LoadingScreenScript.m)
        {
            yield return 0;
        }
        ConsumeLeftoverIapProducts();
    }

    /// <summary>
    /// Consumes every product ID that GoogleIABEventListener has queued; an empty or null queue
    /// does nothing. OpenMenu also calls this on every opening.
    /// </summary>
    public void ConsumeLeftoverIapProducts()
    {
        if (GoogleIABEventListener.IdsWeNeedToComsumeOnMainMenu != null && GoogleIABEventListener.IdsWeNeedToComsumeOnMainMenu.Count > 0)
        {
            Debug.LogError(string.Format(Time.realtimeSinceStartup+"\tThere are a total of {0} IAP products that need to be consumed:\n{1}",GoogleIABEventListener.IdsWeNeedToComsumeOnMainMenu.Count,GameUtil.CombineStrings("\n",GoogleIABEventListener.IdsWeNeedToComsumeOnMainMenu.ToArray())));

            // Iterates over a copy, so anything that removes IDs from the shared queue while
            // consumeProduct runs cannot break the enumeration.
            List<string> clone = new List<string>(GoogleIABEventListener.IdsWeNeedToComsumeOnMainMenu);

            foreach(var idToRemove in clone)
            {
                GoogleIAB.consumeProduct(idToRemove);
            }
        }
    }

    /// <summary>
    /// Removes the static event subscriptions made in Start, so a destroyed store no longer
    /// receives level-up, redeem or connectivity events.
    /// </summary>
    void OnDestroy()
    {
        MainControlScript.OnPlayerLevelUp -= OnPlayerLevelUp;
        Inventory.OnItemRedeemQuantityChanged -= OnItemRedeemQuantityChanged;

        InternetChecker.OnConnectionEstablishedCallback -= OnInternetConnectionEstablished;
        InternetChecker.OnConnectionFailedCallback -= OnInternetConnectionFailed;
    }

    /// <summary>
    /// The tab handlers below all follow the same pattern: set currentCategory, remember it for the
    /// cached reopen when useCached is true, rebuild the rows, then log a metric with the player's
    /// XP and level.
    /// </summary>
    void BuildingsButton()
    {
        currentCategory = StoreCategories.buildings;

        if(useCached)
            cachedCategory = currentCategory;

        SetupItems();

        Plugins.m.LogMetricGPC2("Items_Tapped","Buildings",null,null,null,null,null,null,null,MainControlScript.Instance.PlayerXP.ToString(),MainControlScript.Instance.PlayerLevel.ToString());
    }

    void CharBuildingsButton()
    {
        currentCategory = StoreCategories.charBuildings;

        if(useCached)
            cachedCategory = currentCategory;

        SetupItems();

        Plugins.m.LogMetricGPC2("Items_Tapped","Characters",null,null,null,null,null,null,null,MainControlScript.Instance.PlayerXP.ToString(),MainControlScript.Instance.PlayerLevel.ToString());
    }

    void DecorationsButton()
    {
        currentCategory = StoreCategories.decorations;

        if(useCached)
            cachedCategory = currentCategory;

        SetupItems();

        Plugins.m.LogMetricGPC2("Items_Tapped","Decorations",null,null,null,null,null,null,null,MainControlScript.Instance.PlayerXP.ToString(),MainControlScript.Instance.PlayerLevel.ToString());
    }

    /// <summary>
    /// Accepts only hard or soft currency; any other type returns without doing anything. It closes
    /// every open menu listed in MenuRootsToCheck along with all popups, then waits until none of
    /// those roots other than this store is active before calling CurrencyButton, because
    /// CurrencyButton refuses to open while another menu root is active.
    /// </summary>
    public void CloseAllOtherMenusAndOpenCurrencyTab(MainControlScript.CurrencyTypes curType)
    {
        if(curType != MainControlScript.CurrencyTypes.HardCurrency && curType != MainControlScript.CurrencyTypes.SoftCurrency)
            return;

        var allActiveMenus = FindObjectsOfType<MenuScript>();

        foreach(var menu in MainControlScript.parkSceneController.MenuRootsToCheck)
        {
            // Matches each listed root to the MenuScript whose menuRoot it is; a root without a
            // matching script is skipped.
            var comp = allActiveMenus.FirstOrDefault(entry => entry.menuRoot == menu);

            if(comp && comp.isOpen)
            {
                comp.CloseButton();
            }
        }

        Popup.CloseAll("CloseButton");

        // GameUtil.OnWaitForRoutine runs the callback after the wait coroutine has finished.
        StartCoroutine(GameUtil.OnWaitForRoutine(StartCoroutine(WaitForNoMenusOpenCR()), () =>
                                                       {
            CurrencyButton(curType);
        }));
    }

    IEnumerator WaitForNoMenusOpenCR()
    {
        // Null entries and this store's own root are ignored; the wait lasts as long as any other
        // listed root is active in the hierarchy.
        while(MainControlScript.parkSceneController.MenuRootsToCheck.Any(entry => entry != null && entry != menuRoot && entry.activeInHierarchy))
        {
            yield return 0;
        }
    }

    void HardCurrencyButton()
    {
        // The analytics payload is semicolon-separated: the label, seven empty fields, then XP as
        // the ninth field and level as the tenth.
        Plugins.m.sendRGA( "Home", "Premium_Currency;;;;;;;;" + MainControlScript.Instance.PlayerXP + ";" + MainControlScript.Instance.PlayerLevel + ";" );
        CurrencyButton(MainControlScript.CurrencyTypes.HardCurrency);
    }

    void SoftCurrencyButton()
    {
        Plugins.m.sendRGA( "Home", "Grind_Currency;;;;;;;;" + MainControlScript.Instance.PlayerXP + ";" + MainControlScript.Instance.PlayerLevel + ";" );
        CurrencyButton(MainControlScript.CurrencyTypes.SoftCurrency);
    }

    /// <summary>
    /// Highlights the currency tab and opens the currency view positioned for hard currency.
    /// </summary>
    void CurrencyButton()
    {
        for (int i = 0; i < storeTabData.Length; i++)
        {
            storeTabData[i].EnableSelection(storeTabData[i].category == StoreCategories.currency ? true : false);
        }

        CurrencyButton(MainControlScript.CurrencyTypes.HardCurrency);
    }

    /// <summary>
    /// When the store is closed, the interstitial ad for the given currency is requested first,
    /// then opening is abandoned if another menu root is active. Because of this order, the ad is
    /// requested even when the store then stays closed.
    /// </summary>
    void CurrencyButton(MainControlScript.CurrencyTypes curType)
    {
        if(!menuRoot.activeInHierarchy)
        {
            ShowAds(curType);
        }

        if(!menuRoot.activeInHierarchy)
        {
            foreach(var menu in MainControlScript.parkSceneController.MenuRootsToCheck)
            {
                if(!menu)
                    continue;

                if(menu != menuRoot && menu.activeInHierarchy)
                {
                    // Just leave the others open, don't attempt to open this one!
                    return;
                }
            }
        }

        if(!menuRoot.activeInHierarchy)
        {
            // base.OpenMenu only runs when the store is not already showing, so calling this while
            // the store is open just switches the tab.
            base.OpenMenu();
        }

        currentCategory = StoreCategories.currency;

        if(useCached)
            cachedCategory = currentCategory;

        SetupItems();

        Plugins.m.LogMetricGPC2("Items_Tapped","Currency",null,null,null,null,null,null,null,MainControlScript.Instance.PlayerXP.ToString(),MainControlScript.Instance.PlayerLevel.ToString());

        var tabName = "Hard Currency";
        if(curType == MainControlScript.CurrencyTypes.SoftCurrency)
        {
            tabName = "Soft Currency";
        }

        var panel = ItemTemplate.GetComponentInParent<UIDraggablePanel>();
        // Placed after SetupItems, so it overrides the cached scroll position: 0.66 for soft
        // currency, 0 for any other type.
        panel.horizontalScrollBar.scrollValue = curType == MainControlScript.CurrencyTypes.SoftCurrency ? 0.66f : 0f;
    }

    /// <summary>
    /// Like CurrencyButton(curType), but it shows no ad and does not check for other open menus;
    /// types other than hard or soft currency return at once.
    /// </summary>
    public void CurrencyButtonActivate(MainControlScript.CurrencyTypes curType)
    {
        if(curType != MainControlScript.CurrencyTypes.HardCurrency && curType != MainControlScript.CurrencyTypes.SoftCurrency)
            return;

        if(!menuRoot.activeInHierarchy)
        {
            base.OpenMenu();
        }

        currentCategory = StoreCategories.currency;

        if(useCached)
            cachedCategory = currentCategory;

        SetupItems();

        Plugins.m.LogMetricGPC2("Items_Tapped","Currency",null,null,null,null,null,null,null,MainControlScript.Instance.PlayerXP.ToString(),MainControlScript.Instance.PlayerLevel.ToString());

        var tabName = "Hard Currency";
        if(curType == MainControlScript.CurrencyTypes.SoftCurrency)
        {
            tabName = "Soft Currency";
        }

        // we need to specify the value and the default value is non procise for iPad and other screen ratios
        if (!useCached)
        {
            // Hard currency scrolls to 0, soft currency to 0.65.
            ScrollParent.horizontalScrollBar.scrollValue = tabName == "Hard Currency" ? 0f : 0.65f;
        }
    }

    /// <summary>
    /// Rebuilds every row for currentCategory: highlight the tab, return all rows to the pool,
    /// switch the event/normal header, fetch the filtered list, create and fill a row per item,
    /// then lay out and restore the scroll. Every open, tab change or reconnection ends up here.
    /// </summary>
    void SetupItems()
    {
        for (int i = 0; i < storeTabData.Length; i++)
        {
            storeTabData[i].EnableSelection(storeTabData[i].category == currentCategory ? true : false);
        }

        // Keys are copied to an array first, because RemoveUiItem removes entries from the
        // dictionary being enumerated.
        foreach(var key in uiItemsDict.Keys.ToArray())
        {
            RemoveUiItem( key );
        }
        uiItems.Clear();

        // Event store: shows the owned amount and icon of the event currency and the event button
        // set; otherwise both are hidden and the normal buttons are shown.
        if (!string.IsNullOrEmpty(mCurrentEventCurrencyID))
        {
            EventCurrencyOwned.gameObject.SetActive(true);
            EventCurrencyOwnedIcon.gameObject.SetActive(true);
            UpdateEventCurrencyAmountDisplay();
            EventCurrencyOwnedIcon.SetIconKeepSizePreserveRatio(ToolHelper.GetCurrencyIconNameFromCurrencyType(mCurrentEventCurrencyID));
            categoryButtonsEvent.SetActive(true);
            categoryButtonsNormal.SetActive(false);
        }
        else
        {
            EventCurrencyOwned.gameObject.SetActive(false);
            EventCurrencyOwnedIcon.gameObject.SetActive(false);
            categoryButtonsEvent.SetActive(false);
            categoryButtonsNormal.SetActive(true);
        }

        var count = 0;

        storeItems.Clear();

        // Opening a tab clears its "new" badge; the global indicator is only updated in CloseNow.
        newItemIndicators[currentCategory].SetActive(false);

        GameObject obj;

        var items = GetCategoreyItemsToDisplay(currentCategory);

        if (items.Count != 0)
        {
            NotificationText.gameObject.SetActive(false);
        }
        else
        {
            NotificationText.gameObject.SetActive(true);
            NotificationText.text = "No Items Available";
        }


        switch(currentCategory)
        {
        case StoreCategories.charBuildings:
        {
            CategoryText.text = "Characters";
        }
            break;
        case StoreCategories.buildings:
        {
            CategoryText.text = "Buildings";
        }
            break;
        case StoreCategories.currency:
        {
            CategoryText.text = "Currency";

            // Offline on the currency tab: the notice replaces the list and the item list is
            // cleared, so the loop below builds no rows.
            if(!InternetChecker.m.hasInternet)
            {
                NotificationText.gameObject.SetActive(true);
                NotificationText.text = offlineErrorMessage;
                waitingForInternetConnection = true;

                items.Clear();
            }
        }
            break;
        case StoreCategories.decorations:
        {
            CategoryText.text = "Decorations";
        }
            break;
        }

        // The template is active only while rows are built and is hidden again after the loop, so
        // it never shows up as a row itself.
        ItemTemplate.SetActive( true );

        foreach(ViewableItem item in items)
        {
            string iapID = item.GetProp("IAP ID Google");

            #region ProductFilter
            // Pack rows are shown only when their conditions hold; otherwise continue skips the
            // item, and no row or StoreItemData is made for it. A shown pack gets its amount and
            // IAP product written into the item's own Properties, which GetProp and Setup then
            // read further down this loop.
            if(item.Name.Contains("Starter Pack"))
            {
                int amount = RGPlugins.PluginsManager.GetVariableValue<int>("starter_pack_currency");
                // Starter Pack: the remote value starter_pack_currency has to be above 0 and the
                // player must not own the JohnLukeId item.
                if(amount>0 && Inventory.GetItemQuantity(Plugins.m.JohnLukeId) <= 0)
                {
                    item.Properties["Amount Given"] = string.Empty+amount;
                    item.Properties["IAP ID Google"]="com.seldetro.duckdynasty.starterpack01a";
                }
                else continue;
            }
            else  if(item.Name.Contains("Premium Pack"))
            {
                // Premium Pack: timePassed is true when no purchase time is stored; otherwise the
                // stored value is parsed as DateTime ticks (long.Parse throws on non-numeric
                // text). For example, a purchase 10 days ago with premium_pack_delay_days at 7
                // gives 10 >= 7, so the pack can show.
                bool timePassed = false;

                if(!Client.HasKey("StarterPack_Purchased_Time"))
                {
                    timePassed = true;
                }
                else if(Client.HasKey("StarterPack_Purchased_Time"))
                {
                    Debug.Log("Days>>>"+(InternetChecker.dateTimeNow - new DateTime(long.Parse(Client.GetString("StarterPack_Purchased_Time")))).TotalDays);
                    timePassed = (InternetChecker.dateTimeNow - new DateTime(long.Parse(Client.GetString("StarterPack_Purchased_Time")))).TotalDays >= (RGPlugins.PluginsManager.GetVariableValue<float>("premium_pack_delay_days"));
                }

                // The Premium Pack also requires owning the JohnLukeId item and having no
                // concession with BowlingAlleyId.
                if(Inventory.GetItemQuantity(Plugins.m.JohnLukeId) > 0)
                {
                    if(!MainControlScript.Instance.concessionDatas.Any(x => x.toolId == Plugins.m.BowlingAlleyId) && timePassed)
                    {
                        item.Properties["Amount Given"] = string.Empty+RGPlugins.PluginsManager.GetVariableValue<int>("premium_pack_currency");
                        item.Properties["IAP ID Google"]="com.seldetro.duckdynasty.premiumpack01a";
                    }
                    else continue;
                }
                else continue;
            }
            else   if(item.Name.Contains("Sadie Pack"))
            {
                // The third pack requires owning the JohnLukeId item, having a BowlingAlleyId
                // concession, and having no concession for that pack's own ID.
                if(Inventory.GetItemQuantity(Plugins.m.JohnLukeId) > 0)
                {
                    if(MainControlScript.Instance.concessionDatas.Any(x => x.toolId == Plugins.m.BowlingAlleyId))
                    {

                        if(!MainControlScript.Instance.concessionDatas.Any(x => x.toolId == Plugins.m.SadiesBoutiqueId))
                        {
                            item.Properties["Amount Given"] = string.Empty+RGPlugins.PluginsManager.GetVariableValue<int>("sadie_pack_currency");
                            item.Properties["IAP ID Google"]="com.seldetro.duckdynasty.sadiepack01a";
                        }
                        else continue;
                    }
                    else continue;
                }
                else continue;
            }
            #endregion //ProductFilter

            StoreItemData s = new StoreItemData();

            // The item's ID is the row key, so the same ID appearing twice in the list makes
            // Dictionary.Add throw.
            obj = AddUiItem(item.ID);
            obj.SetActive(true);

            s.sceneObject = obj;

            obj.name = uiItems.Count.ToString(objectNamePrefixNumberFormat) + " " + item["Display Name"];

            uiItems.Add( obj );

            // Child objects are looked up by name, so the template must contain
            // "Sticker-Animated", "Sales Icons", "InfoButton", "Build Limit", "Sticker-Event",
            // "HasCost" and "Free". Every child is switched on first, so a reused pooled row
            // starts from the same state as a fresh clone.
            var trans = GameUtil.DictionaryOfChildren(obj.transform);

            foreach(var pair in trans)
                pair.Value.SetActive(true);

            trans["Sticker-Animated"].SetActive(false);

            storeItems.Add(s);

            s.ToolId = item.UniqueID;
            s.data = item;
            s.DisplayName = item.GetProp("Display Name");

            #region properties/stickers
            RGPricingToolImplementation.ApplyUiStickers(item.Properties, trans["Sales Icons"]);
            #endregion //properties/stickers

            #region Info Button
            var infoBtn = trans["InfoButton"].GetComponent<GpcBtn>();

            // The info button carries the ViewableItem itself, while the row's own button (set
            // further down) carries the StoreItemData.
            infoBtn.data = item;
            infoBtn.OnClickCallback = OnClickedInfoButton;
            #endregion //Info Button

            #region Icon&Price
            // Read after the pack filter, so pack rows get the product ID written there.
            s.IAPID = item.GetProp( "IAP ID Google" );

            var levelUnlocked = item.GetPropInt("Level Unlocked");

            // The store cheat turns every item into one that is unlocked at level 0.
            if(CheatsUI.m && CheatsUI.m.ignorePlayerLevelInStore)
            {
                levelUnlocked = 0;
            }

            string buildLimitText = string.Empty;

            List<ViewableItem> limitsData = null;

            // Build caps apply only to building tabs, through a group named
            // "Group_PlayerLevelToBuildCap_" plus the item ID; for other tabs limitsData stays
            // null and the "Build Limit" label is hidden.
            switch(currentCategory)
            {
            case StoreCategories.charBuildings:
            case StoreCategories.buildings:
                limitsData = GenericEditor.GetGroup("Group_PlayerLevelToBuildCap_" + item.ID);
                break;
            case StoreCategories.currency:
                break;
            case StoreCategories.decorations:
                break;
            }

            // Locked item: s.unlocked holds the required level, cost and currency type keep their
            // defaults, and the non-empty buildLimitText later makes the row unclickable.
            if(levelUnlocked > MainControlScript.Instance.PlayerLevel)
            {
                s.unlocked = levelUnlocked;

                buildLimitText = "Unlocks at Level " + levelUnlocked;
                trans["Build Limit"].SetActive( false );
            }
            else
            {
                s.unlocked = 0;

                s.costCurrencyType = ToolHelper.GetCurrencyType( item );
                s.cost = ToolHelper.GetItemCost(item);

                if(limitsData != null)
                {
                    var limits = ParkSceneScript.m.GetBuildLimitData(item, limitsData);
                    // For example, Count 2 and Limit 2 shows "2/2". Because 2 >= 2, the text
                    // becomes "Unlock more at level N" when a next level is given, or "Limit
                    // reached" otherwise, and the row becomes unclickable unless the store cheat
                    // clears the text.
                    trans["Build Limit"].SetText(string.Format("{0}/{1}", limits["Count"].Int(), limits["Limit"].Int()));

                    if(limits["Count"].Int() >= limits["Limit"].Int())
                    {
                        if(!string.IsNullOrEmpty(limits["Next Level to Unlock More"]))
                        {
                            buildLimitText = "Unlock more at level " + limits["Next Level to Unlock More"].Int();
                        }
                        else
                        {
                            buildLimitText = "Limit reached";
                        }

                        var ignoreLvl = false;
                        if(CheatsUI.m)
                            ignoreLvl = CheatsUI.m.ignorePlayerLevelInStore;

                        if(ignoreLvl)
                            buildLimitText = string.Empty;

                    }
                }
                else
                {
                    trans["Build Limit"].SetActive( false );
                }
            }

            // The currency type shown may become RealMoney for IAP rows, but s.costCurrencyType
            // keeps the item's own type, and that is what ItemButton charges in.
            var currencyType = s.costCurrencyType;
            if(s.costCurrencyType == MainControlScript.CurrencyTypes.EventCurrency)
            {
                trans["Sticker-Event"].SetActive( true );
            }
            else
            {
                trans["Sticker-Event"].SetActive( false );
            }

            var priceString = s.cost.ToString();
            var localCurrency = string.Empty;
            // IAP rows show the localized store price instead of the item cost; localCurrency is
            // an out value that gets filled in here.
            if(!string.IsNullOrEmpty( s.IAPID ))
            {
                priceString = Plugins.m.GetIapActualCost(s.IAPID,out localCurrency);
                Debug.Log("******************************************************* "+priceString);
                currencyType = MainControlScript.CurrencyTypes.RealMoney;
            }

            var hasCost = trans["HasCost"];
            var free = trans["Free"];
            hasCost.SetActive( false );
            free.SetActive( false );

            // With free copies available, the row shows "N FREE" (for example "2 FREE") instead of
            // a price, and buildLimitText is nulled, so the row stays clickable even when it is
            // level-locked or at its build limit.
            var redeemable = Inventory.GetItemRedeemableQuantity(item.ID);
            if(redeemable <= 0)
            {
                hasCost.SetActive( true );
            }
            else
            {
                free.SetActive( true );
                free.FindRecursive("FreeText").SetText(string.Format("{0} FREE",redeemable));

                buildLimitText = null;
            }

            obj.GetComponent<StoreItemScript>().Setup(item.Properties,priceString,currencyType,buildLimitText,trans);

            #endregion //Icon&Price

            GpcBtn btn = obj.GetComponent<GpcBtn>();
            btn.data = s;
            btn.OnClickCallback = ItemButton;
            // A row is clickable only when there is no lock or limit message.
            btn.clickable = string.IsNullOrEmpty(buildLimitText);

            count++;
        }

        ItemTemplate.SetActive( false );

        // The layout runs after all rows exist; FixedUpdate then gets 30 steps to repair the
        // scrollbar, and the cached scroll value is applied after ResetPosition so that it is not
        // reset again.
        ScrollUpdateFrames = 30;

        itemGrid.Reposition();
        ScrollParent.ResetPosition();

        // for restoring the scroll position on close
        if (useCached)
        {
            ScrollParent.horizontalScrollBar.scrollValue = scrollValue;
        }
      
        // The video ad button is clickable, and uses the normal sprite, only when a video ad is
        // available. The offer wall and video ad sections appear only when their remote values are
        // above 0 and the device can show ads.
        VideoAd.FindRecursive("VideoAdButton").GetComponent<BoxCollider>().enabled = RGMainMenuAdSDK.isVideoAdAvail;
        VideoAd.FindRecursive("VideoAdButton").GetComponent<UISprite>().spriteName = RGMainMenuAdSDK.isVideoAdAvail ? "ads_banner_Bg" : "ads_banner_Bg_dissable" ;
        OfferWall.SetActive((RGPlugins.PluginsManager.GetVariableValue<int>("Store_Offer_Wall")>0) && AdsManager.IsDeviceCapableToShowAds());
        VideoAd.SetActive((RGPlugins.PluginsManager.GetVariableValue<int>("Store_Video_Ad")>0) && AdsManager.IsDeviceCapableToShowAds());
    }

    /// <summary>
    /// Takes the oldest pooled row or clones the template when the pool is empty, and registers the
    /// row under id. Callers must remove an id before adding it again.
    /// </summary>
    GameObject AddUiItem(string id)
    {
        GameObject obj = null;
        if(cachedUiItems.Count > 0)
        {
            obj = cachedUiItems[0];
            cachedUiItems.RemoveAt( 0 );
        }
        else
        {
            obj = ItemTemplate.transform.CopyNGUI().gameObject;
        }

        uiItemsDict.Add(id,obj);

        return obj;
    }

    /// <summary>
    /// An unknown id does nothing. A known row is renamed "zz_Cached", deactivated and appended to
    /// the pool.
    /// </summary>
    void RemoveUiItem(string id)
    {
        GameObject obj = null;
        uiItemsDict.TryGetValue(id,out obj);

        uiItemsDict.Remove(id);

        if(obj)
        {
            cachedUiItems.Add( obj );
            obj.name = "zz_Cached";
            obj.SetActive( false );
        }
    }

    /// <summary>
    /// Handles a row tap. Free copies make the price 0; event-priced items are checked against the
    /// item's own "Event Currency" ID. It goes ahead if the item is free, affordable or an IAP. IAP
    /// items start DoIapTransaction; placeable items are placed and selected for editing;
    /// characters are paid for and unlocked here. Any other case shows a shortage notice and
    /// switches to the currency tab.
    /// </summary>
    public void ItemButton(GpcBtn btn)
    {
        StoreItemData entry = btn.data as StoreItemData;

        var item = entry.data;

        Plugins.m.sendRGA( "Store_Item_Tap", entry.IAPID+";;;;;;;;" + MainControlScript.Instance.PlayerXP + ";" + MainControlScript.Instance.PlayerLevel + ";" );

        bool redeemableItem = false;
        var currencyType = entry.costCurrencyType;
        int priceToBuy = entry.cost;

        var redeemable = Inventory.GetItemRedeemableQuantity(entry.ToolId);
        if(redeemable > 0)
        {
            redeemableItem = true;
            priceToBuy = 0;
        }

        bool purchase = false;

        if(currencyType != MainControlScript.CurrencyTypes.EventCurrency)
        {
            purchase = MainControlScript.Instance.CheckCurrency(priceToBuy, currencyType);
        }
        else
        {
            purchase = MainControlScript.Instance.CheckCurrency(priceToBuy, item["Event Currency"]);
        }

        if(redeemableItem || purchase || !string.IsNullOrEmpty(entry.IAPID))
        {
            bool purchasedSomething = false;
            bool SwitchToEditModeAfterwards = false;

            if(!string.IsNullOrEmpty( entry.IAPID ))
            {
                // Started by name, which is what allows the coroutine to be stopped by name later;
                // the rest of this method still saves.
                StartCoroutine("DoIapTransaction",entry);
            }
            else if(item["Tag"]!="Currency")
            {
                // For placed objects, no currency is deducted in this method: the price, its type
                // and the event currency ID are handed to the park scene controller, which handles
                // the placed object from here on.
                MainControlScript.parkSceneController.PurchasePrice = priceToBuy;
                MainControlScript.parkSceneController.PurchasePriceType = currencyType;
                MainControlScript.parkSceneController.PurchasePriceEventCurrencyID = item["Event Currency"];

                if(item["Tag"]!="Character")
                {
                    // Returns null when there is no place for the object; the notice then depends
                    // on the item's "Placement Restriction". purchasedSomething is still set, so
                    // the store closes even when placement fails.
                    var newInstance = LayoutScript.Ref.PurchaseDecoration( entry.ToolId,string.Empty );
                    if(newInstance != null)
                    {
                        if(entry.data["Tag"] == StoreCategories.decorations.ToString() || entry.data["Tag"]=="Decoration") {
                            LastBoughtDecor = entry;
                        }
                        MainControlScript.parkSceneController.SelectEditObject( newInstance );
                        SwitchToEditModeAfterwards = true;
                    }
                    else if(item["Placement Restriction"] == "Water")
                    {
                        MainControlScript.parkSceneController.NoticeMenu.SetMessage("No space on the river bank",3);
                    }
                    else
                    {
                        MainControlScript.parkSceneController.NoticeMenu.SetMessage("There's no room to place this",3);
                    }
                }
                else
                {
                    // Characters are paid for immediately; only a successful deduction records the
                    // ID in the comma-separated "Event_CharactersPurchased" string, closes the
                    // store, runs the unlock, and spawns the character at the camera's look
                    // position if no character with that ID exists yet.
                    bool doCharUnlocked = false;

                    if(currencyType == MainControlScript.CurrencyTypes.EventCurrency)
                    {
                        if(MainControlScript.Instance.AdjustCurrency(-priceToBuy, item["Event Currency"],false))
                            doCharUnlocked = true;
                    }
                    else
                    {
                        if(MainControlScript.Instance.AdjustCurrency(-priceToBuy, currencyType,false))
                            doCharUnlocked = true;
                    }

                    if(doCharUnlocked)
                    {
                        var purchasedEvents = Client.GetString("Event_CharactersPurchased");
                        purchasedEvents = purchasedEvents.AddToken(item.ID,",");
                        Client.SetString("Event_CharactersPurchased",purchasedEvents);
                        CloseButton();
                        CharacterUnlockMenu.UnlockCharacter(item);
                        if(ParkSceneScript.m.ddCharacters.Any(a => a.data.ID == item.ID)==false)
                        {
                            var newCharPos = MainControlScript.Instance.GetCameraLookPos();
                            ddCharacter.SpawnCharacter(item.ID, newCharPos, Quaternion.identity);
                        }
                    }
                }

                purchasedSomething = true;
            }

            // Saves on every accepted tap, including the IAP path, before the purchase result
            // arrives.
            MainControlScript.Save();

            if(purchasedSomething)
                CloseButton();

            // Edit mode starts only after the store has closed and the new object has been
            // selected.
            if(SwitchToEditModeAfterwards)
                MainControlScript.parkSceneController.EditModeNewPurchase();
        }
        else
        {
            MainControlScript.parkSceneController.NoticeMenu.SetMessage(currencyType, 3,item["Event Currency"]);
            // This does not check the type, so an event-currency shortage also opens the currency
            // tab, which is then scrolled to 0.
            CurrencyButton(currencyType);
        }
    }

    /// <summary>
    /// Requires internet; the result callback adds RewardAmount, cast to int, to hard currency and
    /// saves. It sends a reward metric only when that amount is positive, and opens a "No Offers
    /// Available" message on failure. The "OfferWall" metric below is sent right after the request,
    /// before any result.
    /// </summary>
    public void ShowOfferWall()
    {
        Debug.Log("ShowOfferWall from store...");

        if(!InternetChecker.m.hasInternet)
        {
            MainMenu.Ref.DisplayInternetConnectionRequired();
            return;
        }

        RGAdMediationManager.ShowOfferwallAd(AdsManager.MAIN_MENU_OFFERWALL, delegate(RGAdMediationResult result) {

            RGPluginsLogs.Log("Offerwall Result :"+result.IsSuccess + ", Currency: "+result.CurrencyName + ", Reward: "+result.RewardAmount);

            if (result.IsSuccess)
            {
                MainControlScript.Instance.AdjustHardCurrency((int)result.RewardAmount);
                MainControlScript.Save();

                if((int)result.RewardAmount > 0)
                    Plugins.m.sendStoreRGA("Offerwall_Reward", ("Currency;;;;;;;;" + MainControlScript.Instance.PlayerXP + ";" + MainControlScript.Instance.PlayerLevel + ";"+"Source"), "3", ((int)result.RewardAmount).ToString() , MainControlScript.Instance.PlayerHardCurrency.ToString());

            } else {
                MessagePopupMenu.Ref.OpenMenu("Offer Wall", "No Offers Available", false);
            }
        } );


        Plugins.m.sendRGA( "Store", "OfferWall;;;;;;;;" + MainControlScript.Instance.PlayerXP + ";" + MainControlScript.Instance.PlayerLevel + ";" );
    }

    /// <summary>
    /// Requires internet; the reward is left entirely to RGMainMenuAdSDK.onExtAdSuccessEvent.
    /// </summary>
    public void ShowVideoAd()
    {
        Debug.Log("ShowVideoAd from store...");

        if(!InternetChecker.m.hasInternet)
        {
            MainMenu.Ref.DisplayInternetConnectionRequired();
            return;
        }
        RGAdMediationManager.ShowVideoRewardAd(AdsManager.MAIN_MENU_VIDEO_REWARD, RGMainMenuAdSDK.onExtAdSuccessEvent);
    }
    public override void CloseButton()
    {
        base.CloseButton();
    }

    /// <summary>
    /// Saves the scroll position only for a cached opening and then turns caching off. It resets
    /// the event and first-item state and hides the global badge only when no category badge is
    /// lit. Rows go back to the pool after base.CloseNow has run.
    /// </summary>
    protected override void CloseNow()
    {

        // saves the scroll position for cached version only
        if (useCached ){
            scrollValue = ScrollParent.horizontalScrollBar.scrollValue;
        }
        useCached = false;

        firstItemInList = null;

        mCurrentEventCurrencyID = null;

        latestRedeemableItemID = string.Empty;

        if(newItemIndicators.All(entry => entry.Value.gameObject.activeSelf == false))
        {
            IndicatorNewItem.SetActive( false );
        }

        base.CloseNow();

        foreach(var key in uiItemsDict.Keys.ToArray())
        {
            RemoveUiItem( key );
        }
        uiItems.Clear();
    }

    protected override void OnGetEscapeKeyUp()
    {
        // The first escape press closes the info popup if it is showing, and only a later press
        // closes the store.
        if (closeOnGetEscapeKeyUp  && isOpen)
        {
            if(BuildingInfo.gameObject.activeSelf)
            {
                BuildingInfo.SetActive(false);
            }
            else
            {
                base.OnGetEscapeKeyUp();
            }
        }
    }

    /// <summary>
    /// Refuses to open while another listed menu root is active, and shows the general store ad. It
    /// then picks the first category, in enum order, that has items; the cached or charBuildings
    /// default is used only when every category is empty. For example, with no character buildings
    /// but some buildings, the store opens on buildings. The list queries use whatever
    /// mCurrentEventCurrencyID holds at this moment, and OpenMenu(cat, null) then clears it.
    /// </summary>
    public override void OpenMenu()
    {
        foreach(var menu in MainControlScript.parkSceneController.MenuRootsToCheck)
        {
            if(!menu)
                continue;

            if(menu != menuRoot && menu.activeInHierarchy)
            {
                // Just leave the others open, don't attempt to open this one!
                return;
            }
        }

        ShowGeneralStoreAds();

        var cat = useCached ? cachedCategory : StoreCategories.charBuildings;
        foreach(var entry in (StoreCategories[])System.Enum.GetValues(typeof(StoreCategories)))
        {
            var itemsForCategory = GetCategoreyItemsToDisplay(entry);
            if(itemsForCategory!=null && itemsForCategory.Count > 0)
            {
                cat = entry;
                break;
            }
        }

        ScrollUpdateFrames = 30;
        Plugins.m.sendRGA( "Home", "Virtual_Item_Shop;;;;;;;;" + MainControlScript.Instance.PlayerXP + ";" + MainControlScript.Instance.PlayerLevel + ";" );
        OpenMenu(cat, null);
    }

    bool queryInventory = false;
    /// <summary>
    /// Set by DoIapTransaction, so the opening that follows an IAP attempt queries the Google
    /// inventory for every currency pack's IAP ID.
    /// </summary>
    public void OpenMenu(StoreCategories cat, string eventCurrencyID = null)
    {
        ScrollUpdateFrames = 30;
        // When useCached is true, the cached tab overrides the requested one.
        if(useCached)
        {
            cat = cachedCategory;
        }

        foreach(var menu in MainControlScript.parkSceneController.MenuRootsToCheck)
        {
            if(menu != menuRoot && menu.activeInHierarchy)
            {
                // Just leave the others open, don't attempt to open this one!
                return;
            }
        }

        base.OpenMenu();

        // Must be set before the tab handler below runs, because SetupItems and the list query
        // read it to build the event store.
        mCurrentEventCurrencyID = eventCurrencyID;

        if(queryInventory)
        {
            queryInventory = false;
            string[] idsToQuery = GenericEditor.GetGroup("Group_Currency").Select(entry => entry["IAP ID Google"]).ToArray();
            GoogleIAB.queryInventory( idsToQuery );
        }

        ConsumeLeftoverIapProducts();

        // Each case goes through the tab handler, which rebuilds the rows and logs the tab metric.
        switch(cat)
        {
        case StoreCategories.charBuildings:
            CharBuildingsButton();
            break;
        case StoreCategories.buildings:
            BuildingsButton();
            break;
        case StoreCategories.decorations:
            DecorationsButton();
            break;
        case StoreCategories.currency:
            CurrencyButton();
            break;
        }


        if(useCached)
            cachedCategory = currentCategory;

        if(!string.IsNullOrEmpty(mCurrentEventCurrencyID))
        {
            // In the event store, the header shows "Items" and the event's reward icon, which is
            // loaded from "Icons/Events/" plus the event's "Event Reward Icon".
            var eventWindow = EventManager.m.GetEventFromCurrency(mCurrentEventCurrencyID);
            categoryButtonsEvent.FindRecursive("Icon").SetIconKeepSizePreserveRatio("Icons/Events/"+eventWindow.data["Event Reward Icon"]);
            CategoryText.text = "Items";
        }
    }

    void FixedUpdate()
    {
        // While budget remains and the scrollbar has collapsed to 5% or less, it is forced back to
        // 0.37 and refreshed; each correction uses one of the 30 steps, so a bar that keeps
        // collapsing is left alone after 30 corrections.
        if(ScrollUpdateFrames > 0 && ScrollParent.horizontalScrollBar.barSize <= 0.05f)
        {
            ScrollUpdateFrames--;

            ScrollParent.horizontalScrollBar.barSize = 0.37f;
            ScrollParent.UpdateScrollbars(true);
        }
    }

    public void UpdateEventCurrencyAmountDisplay()
    {
        // Updates only while the store is open in event mode.
        if(isOpen && !string.IsNullOrEmpty(mCurrentEventCurrencyID))
        {
            EventCurrencyOwned.text = MainControlScript.Instance.GetCurrency( mCurrentEventCurrencyID ).ToString();
        }
    }

    /// <summary>
    /// Opens the tab that matches the item's "Tag", and that item is shown first. A Building with a
    /// "Character" value opens charBuildings; any other tag opens nothing, but firstItemInList
    /// stays set until CloseNow.
    /// </summary>
    public void OpenMenu(string id)
    {
        mCurrentEventCurrencyID = null;

        ScrollUpdateFrames = 30;

        firstItemInList = GenericEditor.GetItem(id);
        switch(firstItemInList["Tag"])
        {
        case "Currency":
            OpenMenu(StoreCategories.currency);
            break;
        case "Building":
            {
                if(string.IsNullOrEmpty(firstItemInList["Character"]))
                {
                    OpenMenu( StoreCategories.buildings );
                }
                else
                {
                    OpenMenu( StoreCategories.charBuildings );
                }
            }
            break;
        case "Decoration":
            OpenMenu(StoreCategories.decorations);
            break;
        }
    }

    /// <summary>
    /// Builds the item list for one category. In the normal store, buildings and decorations are
    /// filtered by cost and free copies, and event items are excluded. In the event store,
    /// buildings and decorations priced in that event currency are merged. The list is then sorted,
    /// event characters are added, and the requested first item is moved to the front. Side effect:
    /// a null mCurrentEventCurrencyID becomes empty.
    /// </summary>
    public List<ViewableItem> GetCategoreyItemsToDisplay(StoreCategories categorey)
    {
        if(mCurrentEventCurrencyID == null)
        {
            mCurrentEventCurrencyID = string.Empty;
        }

        List<ViewableItem> listToReturn = null;

        // Without the cheat, a building must cost more than 0, and a "Limit to One" or character
        // building is dropped once a concession with its ID exists.
        Func<ViewableItem[]> getAllUnfilteredBuildings = () => {

            if(CheatsUI.m && CheatsUI.m.settings.showAllItemsInStore)
            {
                return GenericEditor.GetGroup ("Group_Buildings").ToArray();
            }
            else
            {
                return (from entry in GenericEditor.GetGroup ("Group_Buildings")
                        let limited = entry["Limit to One"].Bool() || !string.IsNullOrEmpty(entry["Character"])
                        where ToolHelper.GetItemCost(entry) > 0 && (limited == false || MainControlScript.Instance.concessionDatas.Any(a => a.toolId == entry.ID) == false)
                        select entry).ToArray();
            }
        };

        if (string.IsNullOrEmpty(mCurrentEventCurrencyID))
        {
            switch(categorey)
            {
            case StoreCategories.charBuildings:
            case StoreCategories.buildings:
            {
                var group = GenericEditor.GetGroup ("Group_Buildings");

                var all = getAllUnfilteredBuildings();

                // Character buildings and plain buildings are split by whether "Character" is set.
                // Without the cheat, items that cost nothing and have no free copies are also
                // dropped.
                listToReturn = all.Where(a => {
                    bool isValid = false;
                    switch (categorey)
                    {
                    case StoreCategories.charBuildings:
                        isValid = !string.IsNullOrEmpty(a["Character"]);
                        break;
                    case StoreCategories.buildings:
                        isValid = string.IsNullOrEmpty(a["Character"]);   // hide all non-building items
                        break;
                    }
                    if(isValid)
                    {
                        if(!CheatsUI.m || !CheatsUI.m.settings.showAllItemsInStore)
                        {
                            if(ToolHelper.GetItemCost(a) <= 0 && Inventory.GetItemRedeemableQuantity(a.ID) <= 0)
                            {
                                isValid = false;
                            }
                        }
                    }

                    return isValid;
                }).ToList();
            }
                break;
            case StoreCategories.decorations:
                if(!CheatsUI.m || !CheatsUI.m.settings.showAllItemsInStore)
                {
                    listToReturn = GenericEditor.GetGroup("Group_Decorations").Where(a =>
                    {
                        // Without the cheat, a decoration is listed only if it costs something or
                        // has free copies.
                        return ToolHelper.GetItemCost(a) > 0 || Inventory.GetItemRedeemableQuantity(a.ID) > 0;
                    }).ToList();
                }
                else
                {
                    listToReturn = GenericEditor.GetGroup("Group_Decorations");
                }
                break;
            case StoreCategories.currency:
                listToReturn = GenericEditor.GetGroup ("Group_Currency");
                break;
            default:
                break;
            }

            // The normal store hides every non-currency item priced in an event currency.
            if (categorey != StoreCategories.currency)
            {
                listToReturn = listToReturn.Where(a => string.IsNullOrEmpty(a["Event Currency"])).ToList();
            }
        }
        else
        {
            listToReturn = new List<ViewableItem>();
            // Event store: buildings and decorations are both listed when their "Event Currency"
            // matches the current event and they have a positive event cost or free copies.
            listToReturn.AddRange(getAllUnfilteredBuildings().Where(a => {

                return a["Event Currency"] == mCurrentEventCurrencyID && (a["Event Currency Cost"].Int() > 0 || Inventory.GetItemRedeemableQuantity(a.ID) > 0);
            }));

            var decorationGroup = GenericEditor.GetGroup("Group_Decorations");
            if(decorationGroup != null)
            {
                listToReturn.AddRange(decorationGroup.Where(a => {

                    return a["Event Currency"] == mCurrentEventCurrencyID && (a["Event Currency Cost"].Int() > 0 || Inventory.GetItemRedeemableQuantity(a.ID) > 0);
                }));
            }
        }

        if(Plugins.m.useRGpricing)
        {
            if(!CheatsUI.m || !CheatsUI.m.settings.showAllItemsInStore)
            {
                // With RG pricing and no cheat, an item with a price override is kept only when it
                // is on sale.
                listToReturn = listToReturn.Where(entry => entry.Properties.overrideGetValue == null || entry["OnSale"].Bool()).ToList();
            }
        }

        // List<T>.Sort is not stable, so each item's original index serves as the final
        // tie-breaker. Order: the two fixed IDs first (the first one ahead of the second), then
        // the latest redeemable item, then any items with free copies, then the original order.
        // For example, [A, B with 2 free, C] becomes [B, A, C].
        var indexValues = new Dictionary<ViewableItem,int>(listToReturn.Count);
        for(var i = 0;i<listToReturn.Count;i++)
        {
            indexValues.Add(listToReturn[i],i);
        }

        listToReturn.Sort((x, y) => {
            if(indexValues[x] == indexValues[y])
                return 0;
            if(x.ID == "a32107b5-e194-4f5a-8935-1ada7e3a4647")
                return -1;
            if(y.ID == "a32107b5-e194-4f5a-8935-1ada7e3a4647")
                return 1;
            if(x.ID == "d2bf52e7-a581-4618-a9b7-6d07f78c0af5")
                return -1;
            if(y.ID == "d2bf52e7-a581-4618-a9b7-6d07f78c0af5")
                return 1;

            var x_redeem_count = Inventory.GetItemRedeemableQuantity(x.ID);
            var y_redeem_count = Inventory.GetItemRedeemableQuantity(y.ID);

            if(x_redeem_count > 0 && x.ID == latestRedeemableItemID)
                return -1;
            if(y_redeem_count > 0 && y.ID == latestRedeemableItemID)
                return 1;
            if(x_redeem_count > 0 && y_redeem_count <= 0)
                return -1;
            if(x_redeem_count <= 0 && y_redeem_count > 0)
                return 1;
            
            if(indexValues[x] < indexValues[y])
                return -1;

            return 1;
        });
        
        if(string.IsNullOrEmpty(mCurrentEventCurrencyID))
        {
            // Normal character tab: characters from inactive events that have ended are appended,
            // unless they cost nothing or their "Character" value appears in the purchased string.
            if(categorey == StoreCategories.charBuildings)
            {
                foreach(var item in EventManager.m.events)
                {

                    if(item.active == false && ( item.endDate <= InternetChecker.dateTimeNow) && item.characterData )
                    {
                        if(ToolHelper.GetItemCost(item.characterData) <= 0 || Client.GetString("Event_CharactersPurchased").Contains(item.data["Character"]))
                            continue;
                        
                        listToReturn.Add(item.characterData);
                    }
                }
            }
        }
        else
        {
            // Event store: each active event for this currency whose character is priced in the
            // same currency and not yet purchased has its character inserted at index 0.
            foreach(var item in EventManager.m.events)
            {
                if(item.active == false || item.currencyData.ID != mCurrentEventCurrencyID || item.characterData == null)
                    continue;

                if(item.characterData["Event Currency"] != mCurrentEventCurrencyID)
                    continue;

                if(Client.GetString("Event_CharactersPurchased").Contains(item.data["Character"]))
                    continue;

                // insert here so that it always moves with any currency
                listToReturn.Insert(0,item.characterData);
            }
        }
        
        // Runs last, so the requested item ends up first even ahead of the event characters; an
        // item that is not in the list is ignored.
        if(firstItemInList != null)
        {
            var foundIndex = listToReturn.IndexOf( firstItemInList );
            if(foundIndex >= 0)
            {
                listToReturn.RemoveAt(foundIndex);
                listToReturn.Insert(0,firstItemInList);
            }
        }
        
        return listToReturn;
    }

    /// <summary>
    /// Fills and positions the info popup for the tapped row. Drop-chance rows from the previous
    /// call are destroyed first; the unlock level is shown as at least 1; the resource rewards
    /// appear only when the item has a generation frequency.
    /// </summary>
    void OnClickedInfoButton(GpcBtn btn)
    {
        foreach(var t in infoDropChanceItems)
        {
            Destroy(t.gameObject);
        }
        infoDropChanceItems.Clear();

        var item = btn.data as ViewableItem;
        BuildingInfo.SetActive(true);

        Plugins.m.sendRGA( "Store_Item_Info", "" + currentCategory.ToString() + ";" + item["Display Name"] + ";;;;;;;" + MainControlScript.Instance.PlayerXP + ";" + MainControlScript.Instance.PlayerLevel + ";" );

        BuildingInfo.FindRecursive("Title").SetText( item["Display Name"] );

        BuildingInfo.FindRecursive("LevelUnlocked").SetText( "UNLOCKS AT LEVEL: "+(Mathf.Max(1,item["Level Unlocked"].Int())));

        var resourcesTrans = BuildingInfo.FindRecursive("Resources");

        // a standard "resource generate time" check - could be food, money, soft currency, whatever
        if(!string.IsNullOrEmpty(item["Generation Frequency in Minutes"]))
        {
            resourcesTrans.SetActive(true);

            // These labels are looked up from the store's own root, not from BuildingInfo.
            transform.FindRecursive("SoftCurrency").SetText(item["Soft Currency Reward"].Int());
            transform.FindRecursive("Xp").SetText(item["XP Reward"].Int());
            transform.FindRecursive("CollectionFrequency").SetText(GameUtil.FormatTimeSpan(item["Generation Frequency in Minutes"].Float()));
        }
        else
        {
            resourcesTrans.SetActive(false);
        }

        var noneTrans = BuildingInfo.FindRecursive("LabelChanceNone");
        var chanceTemplate = BuildingInfo.FindRecursive("ChanceItemTemplate");

        var data = Rewards.GetRewardsUiData(item);

        if(data!=null && data.Count > 0)
        {
            noneTrans.SetActive(false);
            chanceTemplate.SetActive(true);

            // Each reward clones the template. A clone is kept only if its icon loads, and is
            // otherwise destroyed with an error logged. The rarity text is shown only when there
            // is exactly one reward.
            foreach(var dropItem in data)
            {
                var iconPath = ToolHelper.GetIconPathWithName(dropItem);

                var newChanceObj = chanceTemplate.transform.CopyNGUI();

                if(newChanceObj.FindRecursive("Icon").SetIconKeepSizePreserveRatio(iconPath))
                {
                    infoDropChanceItems.Add( newChanceObj );

                    newChanceObj.name = dropItem["Display Name"];
                    ToolHelper.SetRarityIcon(newChanceObj.FindRecursive("RarityCircle"),dropItem);

                    if(data.Count == 1)
                    {
                        newChanceObj.FindRecursive("Rarity").SetText(dropItem["Rarity"]);
                    }
                    else
                    {
                        newChanceObj.FindRecursive("Rarity").SetActive(false);
                    }
                }
                else
                {
                    newChanceObj.SetActive(false);
                    Destroy(newChanceObj.gameObject);

                    Debug.LogError(string.Format("Could not load item icon, data:\n{0}", dropItem));
                }
            }
            // The template is hidden again after cloning, and the grid is flagged to lay out the
            // new rows.
            chanceTemplate.SetActive(false);

            chanceTemplate.GetComponentInParent<UIGrid>().repositionNow = true;
        }
        else
        {
            noneTrans.SetActive(true);

            chanceTemplate.SetActive(false);
        }

        var arrowPos = btn.transform.position;
        var offset = infoPopupOffset;

        var arrowLeft = BuildingInfo.FindRecursive("ArrowLeft");
        var arrowRight = BuildingInfo.FindRecursive("ArrowRight");
        arrowLeft.SetActive(false);
        arrowRight.SetActive(false);

        // A button left of x = 0 keeps the offset and shows the left arrow; otherwise the offset's
        // x is mirrored and the right arrow is shown. The offset is multiplied by the UIRoot scale
        // to turn UI units into world units: an offset of (200, 50) at scale 0.0025 moves the
        // popup 0.5 right and 0.125 up.
        if(btn.transform.position.x < 0.0f)
        {
            arrowLeft.SetActive(true);
        }
        else
        {
            offset.x = -offset.x;
            arrowRight.SetActive(true);
        }

        var uiRoot = FindObjectOfType<UIRoot>();
        BuildingInfo.position = new Vector3(arrowPos.x + offset.x*uiRoot.transform.localScale.x,arrowPos.y + offset.y*uiRoot.transform.localScale.y,BuildingInfo.position.z);
    }

    /// <summary>
    /// Lights a category's badge when one of its listed items unlocks at exactly the new level, or,
    /// for buildings, when a build-cap row for that item has exactly this level. Scanning a
    /// category stops at its first hit. The lists are built with the current event state.
    /// </summary>
    void OnPlayerLevelUp()
    {
        foreach(StoreCategories categorey in System.Enum.GetValues(typeof(StoreCategories)))
        {
            var items = GetCategoreyItemsToDisplay(categorey);

            foreach(var item in items)
            {
                if(item["Level Unlocked"].Int() == MainControlScript.Instance.PlayerLevel)
                {
                    newItemIndicators[categorey].SetActive( true );
                    break;
                }

                switch(categorey)
                {
                case StoreCategories.decorations:
                    break;
                case StoreCategories.currency:
                    break;
                case StoreCategories.charBuildings:
                case StoreCategories.buildings:
                    {
                        var group = GenericEditor.GetGroup("Group_PlayerLevelToBuildCap_" + item.ID);

                        if(group != null)
                        {
                            foreach(var checkItem in group)
                            {
                                if(checkItem["Player Level"].Int() == MainControlScript.Instance.PlayerLevel)
                                {
                                    newItemIndicators[categorey].SetActive( true );
                                    break;
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
                }

                if(newItemIndicators[categorey].gameObject.activeSelf)
                    break;
            }
        }

        if(newItemIndicators.Any(entry=>entry.Value.gameObject.activeSelf))
        {
            IndicatorNewItem.SetActive(true);
        }
    }

    void OnItemRedeemQuantityChanged(string id,int amount)
    {
        // Only a positive amount is handled; the item is remembered for the sort and lights the
        // badge of each category whose list contains it.
        if(amount<= 0)
            return;

        latestRedeemableItemID = id;

        foreach(StoreCategories categorey in System.Enum.GetValues(typeof(StoreCategories)))
        {
            var items = GetCategoreyItemsToDisplay(categorey);

            if(items.Any(entry => entry.ID == id))
            {
                newItemIndicators[categorey].SetActive( true );
            }
        }

        if(newItemIndicators.Any(entry=>entry.Value.gameObject.activeSelf))
        {
            IndicatorNewItem.SetActive(true);
        }
    }

    void OnInternetConnectionEstablished()
    {
        // Rebuilds only after a failure was recorded, and only while the currency tab is showing.
        if(waitingForInternetConnection)
        {
            waitingForInternetConnection = false;

            if(isOpen && currentCategory == StoreCategories.currency)
            {
                SetupItems();
            }
        }
    }

    void OnInternetConnectionFailed()
    {
        // Shows the offline notice and returns every row to the pool, but only while the currency
        // tab is showing.
        if(isOpen && currentCategory == StoreCategories.currency)
        {
            NotificationText.gameObject.SetActive(true);
            NotificationText.text = offlineErrorMessage;
            waitingForInternetConnection = true;

            foreach(var key in uiItemsDict.Keys.ToArray())
            {
                RemoveUiItem( key );
            }
            uiItems.Clear();
        }
    }

    /// In-App Purchase handling

    IEnumerator DoIapTransaction(StoreItemData storeItemData)
    {
        // Refuses when offline or when another IAP is already in progress. Otherwise it marks that
        // the next opening should query the inventory, and resolves the display data: a currency
        // pack matched by IAP ID, or, for the three pack IDs on the currency or character tab, the
        // item with the row's display name in Group_Buildings (character tab) or Group_Currency.
        // It then shows a wait popup and waits 1 s before starting the purchase with the three
        // callbacks.
        if(!InternetChecker.m.hasInternet)
        {
            DisplayIapPopup("In App Purchase","No Internet Connection.\nCheck your connection and try again.");
            yield break;
        }
        if(Plugins.m.iapInProgress)
        {
            Debug.LogWarning("Cannot perform an IAP transaction, one is already in progress");
            MainControlScript.parkSceneController.NoticeMenu.SetMessage("Transaction already in progress!",3f);
            Sound.Play( Sounds.Disabled );
            yield break;
        }

        queryInventory = true;

        Debug.Log(Time.realtimeSinceStartup + "\t[StoreMenuScript.DoIapTransaction] Plugins.m.purchaseIAP( " +storeItemData.IAPID);
        var data = GetCurrencyPackDataFromIapId(storeItemData.IAPID);
        if(storeItemData.IAPID.Contains("starterpack01"))
        {
            if((currentCategory == StoreCategories.currency) || (currentCategory == StoreCategories.charBuildings))
            {
                var group2 = currentCategory == StoreCategories.charBuildings ? "Group_Buildings" : "Group_Currency";
                data = GetPackDataFromName( storeItemData.DisplayName,group2);
            }
        }
        else if(storeItemData.IAPID.Contains("premiumpack01"))
        {
            if((currentCategory == StoreCategories.currency) || (currentCategory == StoreCategories.charBuildings))
            {
                var group2 = currentCategory == StoreCategories.charBuildings ? "Group_Buildings" : "Group_Currency";
                data = GetPackDataFromName( storeItemData.DisplayName,group2);
            }
        }
        else if(storeItemData.IAPID.Contains("sadiepack01"))
        {
            if((currentCategory == StoreCategories.currency) || (currentCategory == StoreCategories.charBuildings))
            {
                var group2 = currentCategory == StoreCategories.charBuildings ? "Group_Buildings" : "Group_Currency";
                data = GetPackDataFromName( storeItemData.DisplayName,group2);
            }
        }

        var testShellData = GenericEditor.GetItem(storeItemData.ToolId);

        DisplayIapPopup("In App Purchase", ("Attempting to purchase:\n" + data["Display Name"] + "\nPlease Wait..."));

        yield return new WaitForSeconds(1);

        Plugins.m.purchaseIAP(storeItemData.IAPID
                              ,new System.Action<string, bool, bool>(OnIapSuccessCallback)
                              ,new System.Action<string>(OnIapCanceledCallback)
                              ,new System.Action<string>(OnIapFailedCallback));

        yield return 0;
    }

    /// <summary>
    /// A purchase reported as not real only closes the popup. Otherwise the pack data is resolved
    /// as in DoIapTransaction, except that fixed pack names are used instead of the row's display
    /// name. Packs are handed to their ParkSceneScript unlock method and the method returns without
    /// the sound, save or popup below; currency items add "Amount Given" as hard or soft currency
    /// and log it with type "3" or "1".
    /// </summary>
    public void OnIapSuccessCallback(string id, bool didVerify, bool realPurchase)
    {
        Debug.Log("*************OnIapSuccessCallback realPurchase"+realPurchase);
        if(realPurchase == false)
        {
            Popup.Close();
            return;
        }
        // An empty message held for 9999 s replaces whatever notice was showing.
        MainControlScript.parkSceneController.NoticeMenu.SetMessage(string.Empty,9999f);

        var data = GetCurrencyPackDataFromIapId( id );
        if(id.Contains("starterpack01"))
        {
            if((currentCategory == StoreCategories.currency) || (currentCategory == StoreCategories.charBuildings))
            {
                var group2 = currentCategory == StoreCategories.charBuildings ? "Group_Buildings" : "Group_Currency";
                data = GetPackDataFromName( "Starter Pack",group2);
            }
        }
        else if(id.Contains("premiumpack01"))
        {
            if((currentCategory == StoreCategories.currency) || (currentCategory == StoreCategories.charBuildings))
            {
                var group2 = currentCategory == StoreCategories.charBuildings ? "Group_Buildings" : "Group_Currency";
                data = GetPackDataFromName( "Premium Pack",group2);
            }
        }
        else if(id.Contains("sadiepack01"))
        {
            if((currentCategory == StoreCategories.currency) || (currentCategory == StoreCategories.charBuildings))
            {
                var group2 = currentCategory == StoreCategories.charBuildings ? "Group_Buildings" : "Group_Currency";
                data = GetPackDataFromName( "Sadie Pack",group2);
            }
        }

        var output = "Success! You've purchased\n" + data["Display Name"] + ".\n";

        Debug.Log(Time.realtimeSinceStartup + "\t[StoreMenuScript.DoIapTransaction] IAP success callback. grant currency pack\n"+ data);
        var verifiedString = "iap-notVerified";
        if(didVerify)
        {
            if(realPurchase)
            {
                verifiedString = "iap-verified-true";
            }
            else
            {
                verifiedString = "iap-verified-false";
            }
        }

        if(data.Name.Contains("Starter Pack"))
        {
            ParkSceneScript.UnlockStarterPack (data, id);
            return;
        }
        else if(data.Name.Contains("Premium Pack"))
        {
            ParkSceneScript.UnlockPremiumPack (data, id);
            return;
        }
        else if(data.Name.Contains("Sadie Pack"))
        {
            ParkSceneScript.UnlockSadiePack (data, id);
            return;
        }
        else
        {
        switch(data["Type of Currency Given"])
        {
        case "Hard Currency":
        {
            var addSource = data["Amount Given"].Int();
            MainControlScript.Instance.AdjustHardCurrency(addSource);
            Plugins.m.sendStoreRGA( "Store", data["Display Name"]+";"+id+";"+Plugins.m.lastIapOrderId+";;;;;;" + MainControlScript.Instance.PlayerXP + ";" + MainControlScript.Instance.PlayerLevel + ";"+"Source", "3", addSource.ToString(), MainControlScript.Instance.GetCurrency( MainControlScript.CurrencyTypes.HardCurrency ).ToString() );

            output += string.Format("Added {0} {1}",addSource,ToolHelper.GetCurrencyName(addSource,MainControlScript.CurrencyTypes.HardCurrency));
            break;
        }
        case "Soft Currency":
        {
            var addSource = data["Amount Given"].Int();
            MainControlScript.Instance.AdjustSoftCurrency(addSource);
            Plugins.m.sendStoreRGA( "Store", data["Display Name"]+";"+id+";"+Plugins.m.lastIapOrderId+";;;;;;" + MainControlScript.Instance.PlayerXP + ";" + MainControlScript.Instance.PlayerLevel + ";"+"Source", "1", addSource.ToString(), MainControlScript.Instance.GetCurrency( MainControlScript.CurrencyTypes.SoftCurrency ).ToString() );
            output += string.Format("Added {0} {1}", addSource, ToolHelper.GetCurrencyName(addSource,MainControlScript.CurrencyTypes.SoftCurrency));
            break;
        }
        default:
            Debug.LogError("unknown currency type: "+data["Type of Currency Given"]);
            break;
        }
        }
        
        // Runs only for currency grants: plays the sound, saves locally, triggers the async save,
        // and then shows the result popup.
        Sound.Play( Sounds.Purchase );

        MainControlScript.Save();

        RG_AsyncMenu.Instance.TrySaveAndUpdate((object)true);

        DisplayIapPopup("In App Purchase",output);
    }

    /// <summary>
    /// Clears the notice, shows "Purchase cancelled" briefly as a notice and in a popup, and plays
    /// the disabled sound.
    /// </summary>
    public void OnIapCanceledCallback(string id)
    {
        MainControlScript.parkSceneController.NoticeMenu.SetMessage(string.Empty,9999f);
        Debug.Log(Time.realtimeSinceStartup + "\t[StoreMenuScript.DoIapTransaction] IAP cancel callback. "+id);
        MainControlScript.parkSceneController.NoticeMenu.SetMessage("Purchase cancelled",2f);

        DisplayIapPopup("In App Purchase","Purchase cancelled");

        Sound.Play( Sounds.Disabled );
    }

    /// <summary>
    /// The error text from the purchase plugin is shown unchanged as the popup body.
    /// </summary>
    public void OnIapFailedCallback(string errorMsg)
    {
        MainControlScript.parkSceneController.NoticeMenu.SetMessage(string.Empty,9999f);
        Debug.Log(Time.realtimeSinceStartup + "\t[StoreMenuScript.DoIapTransaction] IAP failed callback. "+errorMsg);

        DisplayIapPopup("In App Purchase",errorMsg);

        Sound.Play( Sounds.Disabled );
    }

    /// <summary>
    /// Closes the main menu and every popup, and stops escape from closing the store until the
    /// popup's option callback restores the default one frame later. The popup itself opens after
    /// the message menu's transition duration plus 0.1 s.
    /// </summary>
    public void DisplayIapPopup(string title,string desc)
    {
        string storeMsg = "POPUP!!!  DisplayIapPopup(), title=" + title + "   msg=" + desc;
        Debug.LogWarning("STOREPOPUP:::"+storeMsg);
        if(MainMenu.Ref.isOpen)
        {
            MainMenu.Ref.CloseButton();
        }
        Popup.CloseAll("Close Button");

        closeOnGetEscapeKeyUp = false;
        // Invoke is called by method name, so ResetPopUpOpenedValue must keep that exact name.
        this.Invoke("ResetPopUpOpenedValue", 0.15f);
        this.InvokeGPC(MessagePopupMenu.Ref.transitionDuration + 0.1f,()=>{
            //Open a popup		
            if(!opened)
            {
                opened = true;
                MessagePopupMenu.Ref.OpenMenu(title, desc, false, null,(option)=>
                {
                    this.InvokeGPC(0f,()=>
                    {
                        closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;

                    });
                },null);
            }
        });
    }

    public void ResetPopUpOpenedValue()
    {
        opened = false;
    }

    /// <summary>
    /// Linear search of Group_Currency by "IAP ID Google"; it returns null when no item matches.
    /// </summary>
    public static ViewableItem GetCurrencyPackDataFromIapId(string iapID)
    {
        string idField = null;
        idField = "IAP ID Google";
        var shellGroup = GenericEditor.GetGroup("Group_Currency");
        foreach(var item in shellGroup)
        {
            if(item[idField] == iapID)
                return item;
        }

        return null;
    }

    /// <summary>
    /// Exact match on the item's Name within the given group; it returns null when there is no
    /// match.
    /// </summary>
    public static ViewableItem GetPackDataFromName(string name, string categoryName)
    {
        var shellGroup = GenericEditor.GetGroup(categoryName);
        foreach(var item in shellGroup)
        {
            if(item.Name == name)
                return item;
        }

        return null;
    }

    /// <summary>
    /// The path "ScaleFix/CategoreyButtons" and the three button names must exist under menuRoot,
    /// because Transform.Find returns null otherwise.
    /// </summary>
    public void HideNonCurrencyCategories()
    {
        var catButtons = menuRoot.transform.Find("ScaleFix/CategoreyButtons");
        catButtons.Find("ButtonCharBuildings").SetActive(false);
        catButtons.Find("ButtonBuildings").SetActive(false);
        catButtons.Find("ButtonDecorations").SetActive(false);
    }


    /// <summary>
    /// Only soft and hard currency request an interstitial; the other types show no ad.
    /// </summary>
    void ShowAds(MainControlScript.CurrencyTypes curType)
    {
        switch(curType)
        {
        case MainControlScript.CurrencyTypes.XP:
            break;
        case MainControlScript.CurrencyTypes.SoftCurrency:
            ShowBucksStoreAds();
            break;
        case MainControlScript.CurrencyTypes.RealMoney:
            break;
        case MainControlScript.CurrencyTypes.HardCurrency:
            ShowCoinStoreAds();
            break;
        case MainControlScript.CurrencyTypes.EventCurrency:
            break;
        }
    }

    void ShowBucksStoreAds()
    {
        RGPlugins.Utilities.RGPluginsLogs.Log("Show Ads On Keys Store !!");
        AdsManager.ShowInterstitialsAd(AdsManager.BUCKS_STORE_PLACEMENT, onExtAdFinishEvent);
    }

    void ShowCoinStoreAds()
    {
        RGPlugins.Utilities.RGPluginsLogs.Log("Show Ads On Coin Store !!");
        AdsManager.ShowInterstitialsAd(AdsManager.COIN_STORE_PLACEMENT, onExtAdFinishEvent);
    }

    void ShowGeneralStoreAds()
    {
        RGPlugins.Utilities.RGPluginsLogs.Log("Show Ads On General Store !!");
        AdsManager.ShowInterstitialsAd(AdsManager.GENERAL_STORE_PLACEMENT, onExtAdFinishEvent);
    }

    /// <summary>
    /// Only logs the ad result; neither outcome changes any state.
    /// </summary>
    void onExtAdFinishEvent (RGAdMediationResult result)
    {
        if (result.IsSuccess)
        {
            string Msg = "RGAdMediationPlugin : Success : Placement : " + result.Placement + " SDK : "+result.SDKEnum.ToString()+" AdType : "+result.SDKAdType.ToString()+" CurrencyName : " + result.CurrencyName + " Amount : " + result.RewardAmount;

            RGPlugins.Utilities.RGPluginsLogs.Log(Msg);

        } else {

            string Msg = "RGAdMediationPlugin : Failure : Placement : " + result.Placement + " SDK : "+result.SDKEnum.ToString()+" AdType : "+result.SDKAdType.ToString();

            RGPlugins.Utilities.RGPluginsLogs.Log (Msg);

        }
    }
}
