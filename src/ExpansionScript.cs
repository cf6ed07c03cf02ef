/*
 * Represents one purchasable land expansion tile in the park layout. In the edit states it shows a
 * price indicator once ShowHighlight has been called, and a tap opens ExpansionMenuScript. While a
 * construction finish time is set, the tile shows a clearing effect and a bounce icon. When that
 * time passes, the tile adds the item to the inventory, destroys itself, saves, and refreshes the
 * fence, paths and available expansions. The finish time is stored through Client as ticks under a
 * key built from the decoration's uniqueId and is reloaded in Start once the layout is
 * initialised. Spawned effects are tracked per prefab so CleanUpFX can find them.
 */
using UnityEngine;
using System.Collections;

public class ExpansionScript : MonoBehaviour
{

    /// <summary>
    /// This is the fraction of screen width a drag may travel before the press is cancelled; on a
    /// 1080-pixel-wide screen that is 54 pixels.
    /// </summary>
    const float maxTouchDeltaB4Cancel = 0.05f; //percent
    public GameObject HighlightFX;
    public GameObject clearAreaFX;
    public GameObject clearAreaCompleteFx;
    public GameObject ExpandableAreaFx;

    private GameObject spawnedHighlightFX;
    private GameObject spawnedClearAreaFX;
    private GameObject spawnedClearAreaCompleteFx;
    private GameObject spawnedExpandableAreaFx;

    private LandExpansionInfo spawnedExpansionInfo;

    private bool showHighlight = false;

    /// <summary>
    /// This static flag is shared by every tile: while it is false, OnPress ignores input. Each
    /// tile's Awake resets it to true.
    /// </summary>
    public static bool purchaseEnabled = true;

    /// <summary>
    /// With an id, this returns the first tile whose data ID matches, or null. With a null or empty
    /// id, it returns the first tile still under construction with a future finish time and stops
    /// there; otherwise it returns the cheapest tile connected to unlocked land. For example,
    /// connected tiles costing 500 and then 300 yield the 300 one. Ties keep the earlier tile
    /// because the comparison is strict, and null is returned when no tile qualifies.
    /// </summary>
    public static ExpansionScript GetExpansion(string id)
    {
        ExpansionScript expansion = null;

        // Passing true also collects tiles on inactive objects.
        ExpansionScript[] Expansions = LayoutScript.Ref.ParentOfAllPlaceableObjects.GetComponentsInChildren<ExpansionScript>(true);

        if (!string.IsNullOrEmpty(id))
        {
            foreach (ExpansionScript Expansion in Expansions)
            {
                if (Expansion.data.ID == id)
                {
                    expansion = Expansion;
                    break;
                }
            }
        }
        else
        {
            int lowestCost = int.MaxValue;
            foreach (ExpansionScript Expansion in Expansions)
            {
                if (Expansion.constructionFinishTime != null && ((DateTimeWrapper)Expansion.constructionFinishTime).time > InternetChecker.dateTimeNow)
                {
                    expansion = Expansion;
                    break;
                }
                else if (Expansion.ConnectedToUnlockedArea())
                {
                    int curCost = ToolHelper.GetItemCost(Expansion.data, 1);
                    if (lowestCost > curCost)
                    {
                        lowestCost = curCost;
                        expansion = Expansion;
                    }

                }
            }
        }
        return expansion;
    }

    public LandExpansionInfo pExpansionInfo
    {
        get { return spawnedExpansionInfo; }
    }

    void Awake()
    {
        purchaseEnabled = true;
    }

    IEnumerator Start()
    {
        // Start polls once a frame until the layout is initialised, because dec comes from
        // LayoutScript; until then dec stays null and OnPress ignores presses.
        while (!LayoutScript.initialized)
            yield return 0;

        dec = LayoutScript.Ref.getDecoration(gameObject);
        LoadConstructionFinishTime();
    }

    public void LoadConstructionFinishTime()
    {
        // The field is set only when a saved key exists; otherwise it stays null, which the rest
        // of the class reads as "not bought".
        if (dec != null && Client.HasKey(string.Format("Expansion_{0}_{1}", this.dec.uniqueId, "FinishTime")))
        {
            constructionFinishTime = new DateTimeWrapper( new System.DateTime( long.Parse(Client.GetString(string.Format("Expansion_{0}_{1}", this.dec.uniqueId, "FinishTime"))) ));
        }
    }
    ViewableItem _data;
    public Decoration dec;

    /// <summary>
    /// The item is cached and fetched again only when dec.uniqueId no longer matches the cached ID.
    /// </summary>
    public ViewableItem data
    {
        get
        {
            if (_data == null || _data.ID != dec.uniqueId)
            {
                _data = GenericEditor.GetItem(dec.uniqueId);
            }

            return _data;
        }
    }

    /// <summary>
    /// A null value means not purchased; a non-null value means construction is running until this
    /// time.
    /// </summary>
    [System.NonSerialized]public DateTimeWrapper constructionFinishTime = null;

    BounceIconScript bounceIcon;

    private void Update()
    {
        //InventoryArrowObject for expandable tiles
        if (MainControlScript.parkSceneController.parkState == ParkSceneScript.ParkSceneStates.Edit || MainControlScript.parkSceneController.parkState == ParkSceneScript.ParkSceneStates.EditPaths)
        {
            // The price indicator is spawned once in the edit states, and only after
            // ShowHighlight; leaving those states destroys it and clears both references.
            if (showHighlight && spawnedExpandableAreaFx == null)
            {
                spawnedExpandableAreaFx = CreateFx(ExpandableAreaFx, false);
                var trans = spawnedExpandableAreaFx.transform;
                var toolData = data;
                GameObject obj = trans.FindRecursive("Template").gameObject;
                spawnedExpansionInfo = obj.GetComponent<LandExpansionInfo>();
                if (spawnedExpansionInfo != null)
                {
                    string currencyIconSprite = string.Empty;
                    // The icon sprite follows the item's currency type, and the label shows
                    // ToolHelper.GetItemCost for one unit.
                    if (ToolHelper.GetCurrencyType(toolData) == MainControlScript.CurrencyTypes.HardCurrency)
                        currencyIconSprite = "icon-gold";
                    else
                        currencyIconSprite = "icon-bucks";

                    spawnedExpansionInfo.SetupIndicator(string.Empty + ToolHelper.GetItemCost(toolData), currencyIconSprite);
                }
            }
        }
        else if (spawnedExpandableAreaFx != null)
        {
            CleanUpFX(ExpandableAreaFx, 0);
            spawnedExpandableAreaFx = null;
            spawnedExpansionInfo = null;
        }

        if (constructionFinishTime != null)
        {
            // On the first frame under construction, the price indicator is removed and the
            // clearing effect is spawned, offset toward the camera.
            if (spawnedClearAreaFX == null)
            {
                showHighlight = false;
                CleanUpFX(ExpandableAreaFx, 0);
                spawnedClearAreaFX = CreateFx(clearAreaFX, true);
            }


            if (InternetChecker.dateTimeNow > constructionFinishTime.time)
            {
                // The saved key is deleted and the field is nulled first, so a reload does not
                // restart construction. CleanUpFX detaches the completion effect before scheduling
                // its 3-second destruction, so it outlives destroyObject on this tile.
                Client.DeleteKey(string.Format("Expansion_{0}_{1}",this.dec.uniqueId, "FinishTime"));
                constructionFinishTime = null;
                Inventory.IncrementItemQuantity(dec.uniqueId, 1);
                CleanUpFX(clearAreaFX);
                spawnedClearAreaCompleteFx = CreateFx(clearAreaCompleteFx, true);
                CleanUpFX(clearAreaCompleteFx, 3);
                LayoutScript.Ref.destroyObject(gameObject);
                MainControlScript.Save();
                MainControlScript.parkSceneController.SetupFence();
                LayoutScript.Ref.reCalcPaths();
                if (bounceIcon != null)
                    Destroy(bounceIcon.gameObject);

                LayoutScript.Ref.LandExpansionManager.ShowAvailableExpansions();
            }
            else
            {
                if (bounceIcon == null)
                {
                    // The construction icon is created once and faded in; it is destroyed on
                    // completion, or when no construction is running.
                    bounceIcon = BounceIconScript.GetIcon(MainControlScript.parkSceneController.bounceIconTemplate, "construction", gameObject, Vector3.up);
                    GameUtil.FadePanel(bounceIcon, true, 1);
                }
            }
        }
        else if(bounceIcon != null)
        {
            Destroy(bounceIcon.gameObject);
        }
    }

    /// <summary>
    /// This stays true from press-down until release, unless a multi-touch or a long drag cancels
    /// it.
    /// </summary>
    internal bool mPressed = false;
    Vector2 mouseDownPos = Vector2.zero;

    void OnDrag(Vector2 delta)
    {
        if (mPressed && enabled && NGUITools.GetActive(gameObject))
        {
            // A second finger, or a drag beyond the width threshold, clears mPressed, so the
            // following release does not select the tile.
            if (Input.touchSupported && Input.touchCount > 1)
            {
                mPressed = false;
                return;
            }

            var d = Vector3.Distance(UICamera.lastTouchPosition, mouseDownPos);
            if (d > Screen.width * maxTouchDeltaB4Cancel)
            {
                mPressed = false;
            }
        }
    }

    void OnPress(bool isPressed)
    {
        // Presses are ignored outside the edit states, before dec is loaded, while purchaseEnabled
        // is false, when the component is disabled, or within 0.5 seconds of the last multi-touch.
        if ((MainControlScript.parkSceneController.parkState != ParkSceneScript.ParkSceneStates.Edit && 
             MainControlScript.parkSceneController.parkState != ParkSceneScript.ParkSceneStates.EditPaths) ||
            dec == null || 
            purchaseEnabled == false ||
            !enabled ||
            Time.realtimeSinceStartup - MainControlScript.Instance.lastMultiTouchTime < 0.5f)
        {
            return;
        }

        // This is true when the press state changed. A press followed by a release goes true then
        // false and selects; a release after a cancelled drag finds mPressed already false, so
        // nothing happens.
        bool wasMPressed = mPressed != isPressed;
        mPressed = isPressed;

        if (wasMPressed && !isPressed)
        {
            SelectExpansion();
        }

        if (isPressed)
        {
            mouseDownPos = UICamera.lastTouchPosition;
        }
    }

    public void SelectExpansion()
    {
        if (MainControlScript.parkSceneController.parkState == ParkSceneScript.ParkSceneStates.Edit || MainControlScript.parkSceneController.parkState == ParkSceneScript.ParkSceneStates.EditPaths)
        {
            // A highlight effect is spawned on every selection; the menu's CloseButton destroys
            // the tracked one.
            spawnedHighlightFX = CreateFx(HighlightFX, false);

            if (constructionFinishTime == null)
            {
                OnClickNotYetPurchased();
            }
            else
            {
                OnClickWhileUnderConstruction();
            }
        }
    }

    private void OnClickNotYetPurchased()
    {
        bool canBuy = ConnectedToUnlockedArea();

        MainControlScript.parkSceneController.ExpansionMenu.OpenMenu(this, canBuy);
    }


    /// <summary>
    /// Checks the four neighbours one tile-width or tile-height away and stops at the first one
    /// where getDecorationsAtPos returns true and finds no expansion there. For example, a tile at
    /// (10,20) with width and height 5 checks (15,20), (5,20), (10,25) and (10,15) in that order.
    /// </summary>
    public bool ConnectedToUnlockedArea()
    {
        bool returnValue = false;
        // check for valid ajacent tiles
        var decs = LayoutScript.Ref.GetDecorationsOfType(DecorationInfo.DecorationType.Expansion, false);
        var retDecs = new System.Collections.Generic.List<Decoration>();
        if (LayoutScript.Ref.getDecorationsAtPos(dec.pos.x + dec.toolData.width, dec.pos.y, decs, retDecs) && retDecs.Count == 0)
        {
            returnValue = true;
        }
        else
        {
            retDecs.Clear();
            if (LayoutScript.Ref.getDecorationsAtPos(dec.pos.x - dec.toolData.width, dec.pos.y, decs, retDecs) && retDecs.Count == 0)
            {
                returnValue = true;
            }
            else
            {
                retDecs.Clear();
                if (LayoutScript.Ref.getDecorationsAtPos(dec.pos.x, dec.pos.y + dec.toolData.height, decs, retDecs) && retDecs.Count == 0)
                {
                    returnValue = true;
                }
                else
                {
                    retDecs.Clear();
                    if (LayoutScript.Ref.getDecorationsAtPos(dec.pos.x, dec.pos.y - dec.toolData.height, decs, retDecs) && retDecs.Count == 0)
                    {
                        returnValue = true;
                    }
                }
            }
        }
        return returnValue;
    }

    private void OnClickWhileUnderConstruction ()
    {
        // A tile under construction always opens the menu as a valid purchase, which shows the
        // timer view.
        MainControlScript.parkSceneController.ExpansionMenu.OpenMenu(this, true);
    }

    /// <summary>
    /// Maps the prefab to the instance spawned from it; an unknown prefab, or one with nothing
    /// spawned, does nothing. The tracking field is not cleared here.
    /// </summary>
    public void CleanUpFX(GameObject fxPrefab, float timer = 0)
    {
        GameObject fx = null;

        if (fxPrefab == HighlightFX)
            fx = spawnedHighlightFX;
        else if (fxPrefab == clearAreaFX)
            fx = spawnedClearAreaFX;
        else if (fxPrefab == clearAreaCompleteFx)
            fx = spawnedClearAreaCompleteFx;
        else if (fxPrefab == ExpandableAreaFx)
            fx = spawnedExpandableAreaFx;

        if (fx)
        {
            fx.transform.parent = null;
            GameObject.Destroy(fx, timer);
        }
    }

    /// <summary>
    /// The instance is parented to this tile at the local origin. pushTowardsCam moves it by (-2,
    /// 2, -2) in its own local space. A null prefab returns null.
    /// </summary>
    public GameObject CreateFx( GameObject fxPrefab, bool pushTowardsCam)
    {
        if (fxPrefab != null)
        {
            var fx = GameObject.Instantiate(fxPrefab) as GameObject;
            fx.transform.parent = transform;
        fx.transform.localPosition = Vector3.zero;

            if(pushTowardsCam)
                fx.transform.Translate(-2f, 2f, -2f);

            return fx;
        }

        return null;
    }

    public void ShowHighlight()
    {
        // This only sets the flag; the indicator appears on the next Update in an edit state.
        showHighlight = true;
    }
}
