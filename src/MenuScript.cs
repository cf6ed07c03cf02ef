/*
 * Menus built on MenuScript keep a child menu root that starts hidden, is shown on open with an
 * optional delayed scale-up and dimmer fade, and is hidden again after a matching close
 * transition. Opening and closing raise two static callbacks, and the two wait coroutines
 * subscribe to them so other code can yield until one menu, or any menu that passes a predicate,
 * opens or closes. MenuTransitions supplies the move, rotate, scale and fade coroutines, all
 * started on GameUtil.surrogateMono rather than on the menu. MessagePopupMenu shows a title, a
 * description and one button per option through Popup, can wait in a queue until no other checked
 * menu root is active, and reports the chosen option string when it closes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MenuScript:MonoBehaviour
{

    /// <summary>
    /// Registry of menus, filled in Start; entries whose objects were destroyed are pruned each
    /// time another menu starts.
    /// </summary>
    static internal List<MenuScript> allMenus = new List<MenuScript>();
    /// <summary>
    /// Raised by OpenMenu, either at once or, when a transition was started, transitionDuration
    /// seconds after the call.
    /// </summary>
    public static Action<MenuScript> OnMenuOpenedCallback;
    /// <summary>
    /// Raised by CloseNow after the menu root has been deactivated.
    /// </summary>
    public static Action<MenuScript> OnMenuClosedCallback;

    /// <summary>
    /// Enables logging for this instance only, while the static debug flag enables it for every
    /// menu.
    /// </summary>
    public bool debugThis = false;
    [System.NonSerialized]
    public static bool debug = false;

    public bool doScaleTransitions = true;
    public bool doDimmerFadeTransition = true;
    public float transitionDuration = 0.25f;
    public float dimmerMaxAlpha = (float)0x50 / 0xFF;
    /// <summary>
    /// Seconds between activating the root and starting the scale and fade animations, during which
    /// the root sits at verySmallScale and the dimmer at zero alpha.
    /// </summary>
    public float openTransitionAnimDelay = 0.15f;
    public bool closeOnGetEscapeKeyUpDefault = true;
    /// <summary>
    /// Reset to closeOnGetEscapeKeyUpDefault in Start and on every OpenMenu, so a change made while
    /// a menu is open lasts only until the next open.
    /// </summary>
    internal bool closeOnGetEscapeKeyUp = true;

    public Transform dimmer ;
    public GameObject menuRoot;

    /// <summary>
    /// Set by HideMenu only when the root was active, so UnHideMenu brings back a hidden menu but
    /// never reopens a closed one.
    /// </summary>
    public bool hidden;
    /// <summary>
    /// When set, OpenMenu skips activation and both transitions but still stamps lastOpenTime and
    /// raises the open callback at once.
    /// </summary>
    internal bool doNotActivateMenuRootOnOpen;

    internal float lastCloseTime;
    internal float lastOpenTime;
    /// <summary>
    /// True from CloseButton until CloseNow runs, which covers the whole close transition.
    /// </summary>
    internal bool closing;

    /// <summary>
    /// Captured in Start before any transition runs; of these only menuRootStartScale is read here,
    /// as the target of the open scale animation.
    /// </summary>
    protected Vector3 menuRootStartLocalPos;
    protected Vector3 menuRootStartWorldPos;
    protected Vector3 menuRootStartScale;
    protected Vector3 menuRootStartLocalEuler;
    protected Vector3 menuRootStartWorldEuler;
    static Vector3 verySmallScale = Vector3.one * 0.0001f;

    /// <summary>
    /// Yields each frame until an open event matches: with no menu given, any menu matches; with a
    /// menu given, only that menu does. The predicate filters further. The handler is removed once
    /// the wait ends.
    /// </summary>
    public static IEnumerator WaitForMenuOpenCallback( MenuScript menu = null, System.Func<MenuScript, bool> predicate = null)
    {
        // Captured once so that a given menu which is later destroyed (and so compares equal to
        // null) is not mistaken for the any-menu case inside the handler.
        bool menuIsNull = menu == null;
        bool gotCallback = false;
        Action<MenuScript> OnCallback = delegate( MenuScript aMenu )
        {
            if( (menu == null && menuIsNull) || aMenu == menu )
            {
                if( predicate == null || predicate(aMenu) )
                {
                    gotCallback = true;
                }
            }
        };
        MenuScript.OnMenuOpenedCallback += OnCallback;
        if( !menuIsNull )
        {
            // Also ends when the awaited menu is destroyed, so the wait cannot outlive it.
            while( menu != null && !gotCallback)
            {
                yield return 0;
            }
        }
        else
        {
            while(!gotCallback)
            {
                yield return 0;
            }
        }
        MenuScript.OnMenuOpenedCallback -= OnCallback;
    }

    /// <summary>
    /// Same matching rules as the open wait, applied to close events raised by CloseNow.
    /// </summary>
    public static IEnumerator WaitForMenuCloseCallback( MenuScript menu = null, System.Func<MenuScript, bool> predicate = null)
    {
        bool menuIsNull = menu == null;
        bool gotCallback = false;
        Action<MenuScript> OnCallback = delegate( MenuScript aMenu )
        {
            if( (menu == null && menuIsNull) || aMenu == menu )
            {
                if( predicate == null || predicate(aMenu) )
                {
                    gotCallback = true;
                }
            }
        };
        MenuScript.OnMenuClosedCallback += OnCallback;
        if( !menuIsNull )
        {
            while( menu != null && !gotCallback)
            {
                yield return 0;
            }
        }
        else
        {
            while(!gotCallback)
            {
                yield return 0;
            }
        }
        MenuScript.OnMenuClosedCallback -= OnCallback;
    }

    /// <summary>
    /// False when there is no menu root; HideMenu also makes this false because it deactivates the
    /// root.
    /// </summary>
    public bool isOpen
    {
        get
        {
            return menuRoot? menuRoot.activeSelf : false;
        }
    }

    /// <summary>
    /// Resolves the menu root when none is assigned: first a direct child named exactly "MenuRoot",
    /// otherwise the first direct child whose name contains it.
    /// </summary>
    protected virtual void Start()
    {
        if( menuRoot == null )
        {
            Transform menuRootTrans = transform.FindChild( "MenuRoot" );
            if( !menuRootTrans )
            {
                // if the search by name failed, search for a substring
                //
                foreach( Transform child in transform )
                {
                    if( child.name.Contains( "MenuRoot" ) )
                    {
                        menuRootTrans = child;
                        break;
                    }
                }
            }
            menuRoot = menuRootTrans.gameObject;
        }
        // Menus start closed; the root transform values are read after this, from the inactive
        // root.
        menuRoot.SetActive( false );
        menuRootStartLocalPos = menuRoot.transform.localPosition;
        menuRootStartWorldPos = menuRoot.transform.position;
        menuRootStartScale = menuRoot.transform.localScale;
        menuRootStartLocalEuler = menuRoot.transform.localEulerAngles;
        menuRootStartWorldEuler = menuRoot.transform.eulerAngles;

        if( doScaleTransitions && dimmer && !dimmer.GetComponent<PreserveScale>() )
        {
            dimmer.gameObject.AddComponent<PreserveScale>();
        }

        // Destroyed menus compare equal to null in Unity, so this drops them before the new entry
        // is added.
        allMenus.RemoveAll( delegate( MenuScript entry )
        {
            return entry == null;
        } );
        allMenus.Add( this );
        closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
        // Removed again in OnDestroy.
        GameInputClass.OnGetEscapeKeyUp += OnGetEscapeKeyUp;
        if( debug || debugThis )
        {
            Debug.Log(
                string.Format( "{0}\t[MenuScript.Start] {1}", Time.realtimeSinceStartup, name ),
                this
            );
        }
    }

    /// <summary>
    /// With transitions on, the root is shrunk and the dimmer cleared right away, and the
    /// animations start after openTransitionAnimDelay. The callback fires transitionDuration after
    /// the call, not after delay plus duration: with the defaults 0.15 and 0.25 the animations
    /// finish at 0.40 s and the callback fires at 0.25 s.
    /// </summary>
    public virtual void OpenMenu()
    {
        closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
        lastOpenTime = Time.realtimeSinceStartup;
        bool wouldCoroutine = false;
        if( ! doNotActivateMenuRootOnOpen )
        {
            menuRoot.SetActive( true );

            if( doScaleTransitions )
            {
                wouldCoroutine = true;
                menuRoot.transform.localScale = verySmallScale;
                this.InvokeGPC( openTransitionAnimDelay, delegate
                {
                    MenuTransitions.Scale( menuRoot.transform, verySmallScale, menuRootStartScale, transitionDuration );
                });
            }
            if( doDimmerFadeTransition && dimmer )
            {
                wouldCoroutine = true;
                // A zero duration makes FadeNguiWidgetCR set the alpha immediately, unless it
                // already equals zero.
                MenuTransitions.FadeNguiWidget( dimmer, 0.0f, 0.0f );
                this.InvokeGPC( openTransitionAnimDelay, delegate
                {
                    MenuTransitions.FadeNguiWidget( dimmer, dimmerMaxAlpha, transitionDuration );
                });
            }
        }
        if( debug || debugThis )
        {
            Debug.Log(
                string.Format( "{0}\t[MenuScript.OpenMenu] {1}, activating menu root = {2}, transition animation = {3}", 
                              Time.realtimeSinceStartup, name, !doNotActivateMenuRootOnOpen, wouldCoroutine ),
                this
            );
        }
        if( OnMenuOpenedCallback != null )
        {
            if( wouldCoroutine )
            {
                // Scheduled on the shared surrogate rather than on this menu.
                GameUtil.surrogateMono.InvokeGPC( transitionDuration, delegate
                {
                    OnMenuOpenedCallback( this );
                });
            }
            else
            {
                OnMenuOpenedCallback( this );
            }
        }
    }

    void OnDestroy()
    {
        // Keeps the static escape event from calling into a destroyed menu.
        GameInputClass.OnGetEscapeKeyUp -= OnGetEscapeKeyUp;
    }

    /// <summary>
    /// Shrinks from the current scale and fades the dimmer to zero, then calls CloseNow just before
    /// the transition ends, or at once when no transition runs. It does not check isOpen first.
    /// </summary>
    public virtual void CloseButton()
    {
        lastCloseTime = Time.realtimeSinceStartup;
        bool wouldCoroutine = false;
        if( doScaleTransitions )
        {
            wouldCoroutine = true;
            MenuTransitions.Scale(
                menuRoot.transform, menuRoot.transform.localScale, verySmallScale, transitionDuration
            );
        }
        if( doDimmerFadeTransition && dimmer )
        {
            wouldCoroutine = true;
            MenuTransitions.FadeNguiWidget(
                dimmer, 0.0f, transitionDuration
            );
        }

        if( debug || debugThis )
        {
            Debug.Log(
                string.Format( "{0}\t[MenuScript.CloseButton] {1}, transition animation = {2}"
                              , Time.realtimeSinceStartup, name, wouldCoroutine ),
                this
            );
        }
        closing = true;
        if( wouldCoroutine )
        {
            // With transitionDuration 0.25, CloseNow runs 0.249 s after this call.
            GameUtil.surrogateMono.InvokeGPC( transitionDuration - 0.001f, CloseNow );
        }
        else
        {
            CloseNow();
        }
    }

    /// <summary>
    /// The root keeps verySmallScale after a scaled close; the next OpenMenu starts from that scale
    /// again and grows back to menuRootStartScale.
    /// </summary>
    protected virtual void CloseNow()
    {
        menuRoot.SetActive( false );
        closing = false;
        if( debug || debugThis )
        {
            Debug.Log(
                string.Format( "{0}\t[MenuScript.CloseNow] {1}", Time.realtimeSinceStartup, name ),
                this
            );
        }
        if( OnMenuClosedCallback != null )
        {
            OnMenuClosedCallback( this );
        }
    }

    /// <summary>
    /// Runs for every escape event; it only closes a menu that is open and still allows escape to
    /// close it.
    /// </summary>
    protected virtual void OnGetEscapeKeyUp()
    {
        if(isOpen && closeOnGetEscapeKeyUp)
        {
            CloseButton();
        }
    }

    /// <summary>
    /// Hides the root without transitions or callbacks, and lastCloseTime and closing are left
    /// unchanged.
    /// </summary>
    public void HideMenu()
    {
        if( debug || debugThis )
        {
            Debug.Log(
                string.Format( "{0}\t[MenuScript.HideMenu] {1}, menuRoot.activeSelf = {2}", 
                              Time.realtimeSinceStartup, name, menuRoot.activeSelf ),
                this
            );
        }
        if( menuRoot.activeSelf )
        {
            hidden = true;
            menuRoot.SetActive( false );
        }
    }

    public void UnHideMenu()
    {
        if( debug || debugThis )
        {
            Debug.Log(
                string.Format( "{0}\t[MenuScript.UnHideMenu] {1}, hidden = {2}", 
                              Time.realtimeSinceStartup, name, hidden ),
                this
            );
        }
        if( hidden )
        {
            hidden = false;
            menuRoot.SetActive( true );
        }
    }
}

/// <summary>
/// Each coroutine lerps linearly from the first frame's deltaTime onward and ends by assigning the
/// exact target. Each starter runs the coroutine on GameUtil.surrogateMono and returns its handle.
/// </summary>
public static class MenuTransitions
{
    public static Coroutine Move( Transform ui, Vector3 from, Vector3 to, float duration, Space space )
    {
        return GameUtil.surrogateMono.StartCoroutine( MoveCR(ui, from, to, duration, space) );
    }
    public static IEnumerator MoveCR( Transform ui, Vector3 from, Vector3 to, float duration, Space space )
    {
        float timer = 0.0f;
        // The timer grows before the comparison, so the first frame already applies
        // deltaTime/duration. With duration 0.25 and frames of 0.1 s, the values are 0.4 and 0.8,
        // then the timer reaches 0.3, the loop exits and the target is assigned.
        while( (timer += Time.deltaTime) < duration )
        {
            if( space == Space.Self )
            {
                ui.localPosition = Vector3.Lerp( from, to, timer / duration );
            }
            else
            {
                ui.position = Vector3.Lerp( from, to, timer / duration );
            }
            yield return null;
        }
        if( space == Space.Self )
        {
            ui.localPosition = to;
        }
        else
        {
            ui.position = to;
        }
    }

    public static Coroutine Rotate( Transform ui, Vector3 localEulerAngles, float duration )
    {
        return GameUtil.surrogateMono.StartCoroutine( RotateCR(ui, localEulerAngles, duration) );
    }
    public static IEnumerator RotateCR( Transform ui, Vector3 localEulerAngles, float duration )
    {
        float timer = 0.0f;
        Vector3 from = ui.localEulerAngles;
        // The rotation is relative: the target is the local Euler angles read when the coroutine
        // starts plus the given offset, interpolated one component at a time.
        Vector3 to = ui.localEulerAngles + localEulerAngles;
        while( (timer += Time.deltaTime) < duration )
        {
            // Stops early, with no final assignment, once the transform has been destroyed.
            if( ui == null )
            {
                yield break;
            }
            ui.localEulerAngles = Vector3.Lerp( from, to, timer / duration );
            yield return null;
        }
        ui.localEulerAngles = to;
    }

    public static Coroutine Scale( Transform ui, Vector3 from, Vector3 to, float duration )
    {
        return GameUtil.surrogateMono.StartCoroutine( ScaleCR(ui, from, to, duration) );
    }
    public static IEnumerator ScaleCR( Transform ui, Vector3 from, Vector3 to, float duration )
    {
        float timer = 0.0f;
        while( (timer += Time.deltaTime) < duration )
        {
            if( ui == null )
            {
                yield break;
            }
            ui.localScale = Vector3.Lerp( from, to, timer / duration );
            yield return null;
        }
        ui.localScale = to;
    }

    public static Coroutine FadeNguiWidget( Transform ui, float targetAlpha, float duration )
    {
        // Reads the UITexture on the given transform; the coroutine does nothing when there is
        // none.
        return GameUtil.surrogateMono.StartCoroutine( FadeNguiWidgetCR(ui.GetComponent<UITexture>(), targetAlpha, duration) );
    }
    public static IEnumerator FadeNguiWidgetCR( UITexture panel, float targetAlpha, float duration )
    {
        if( !panel )
        {
            yield break;
        }
        // A target equal to the current alpha is a no-op, and a non-positive duration sets the
        // alpha in one step.
        if( panel.alpha == targetAlpha )
        {
            yield break;
        }
        if( duration <= 0.0f )
        {
            panel.alpha = targetAlpha;
            yield break;
        }
        float timer = 0.0f;
        float oldAlpha = panel.alpha;
        while( (timer += Time.deltaTime) < duration )
        {
            if( panel == null )
            {
                yield break;
            }
            // Interpolates from the alpha read when the fade began, so fades started on the same
            // widget while this one runs use their own start values.
            panel.alpha = Mathf.Lerp( oldAlpha, targetAlpha, timer / duration );
            panel._MarkAsChanged = true;
            yield return null;
        }
        panel.alpha = targetAlpha;
    }
    public static void FadeNguiRecursive( Transform ui, bool fadeIn, float  duration )
    {
        GameUtil.FadePanelsRecursive( ui, fadeIn, duration );
    }
}

/// <summary>
/// Popup menu with title, description and one button per option; Ref points to the most recently
/// started instance.
/// </summary>
public class MessagePopupMenu:MenuScript
{
    public static MessagePopupMenu Ref;
    public GameObject itemTemplate;
    internal string selectedOption;
    internal UILabel title;
    internal UILabel desc;
    Transform optionTemplate;
    List<Transform> uiOptions = new List<Transform>();
    List<Transform> uiCustomElements = new List<Transform>();

    /// <summary>
    /// base.Start runs first so the root is found and deactivated; the labels and templates are
    /// then found by name anywhere below this object, and both templates are hidden.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        Ref = this;
        this.title = transform.FindRecursive("TitleText").label();
        this.desc = transform.FindRecursive("Desc").label();
        this.optionTemplate = transform.FindRecursive("Option Template");
        this.optionTemplate.SetActive(false);
        itemTemplate.SetActive(false);
    }

    /// <summary>
    /// Runs the queue coroutine on the shared surrogate rather than on this menu.
    /// </summary>
    public void QueueMenu( string Title, string Desc, bool hideButtons = false, Func<List<Transform>> OnMenuOpened = null, Action<string> OnClosedCallback = null, params string[] options )
    {
        GameUtil.surrogateMono.StartCoroutine(
            QueueMenuCR( Title, Desc, hideButtons, OnMenuOpened, OnClosedCallback, options )
        );
    }
    /// <summary>
    /// Opens only after 0.2 s in a row (by deltaTime) in which a park is loaded, no other checked
    /// menu root is active and this popup is closed; any interruption resets the timer. It stops if
    /// this menu is destroyed.
    /// </summary>
    public IEnumerator QueueMenuCR( string Title, string Desc, bool hideButtons = false, Func<List<Transform>> OnMenuOpened = null, Action<string> OnClosedCallback = null, params string[] options )
    {
        float readyToOpenTimer = 0.2f;
        while( true )
        {
            if( this == null )
            {
                yield break;
            }
            if( ParkSceneScript.m
               && ParkSceneScript.m.loadedPark
               && !MainControlScript.parkSceneController.MenuRootsToCheck.Any( delegate(GameObject GO)
                {
                    return GO && GO != menuRoot && GO.activeInHierarchy;
                } ) )
            {
                if( isOpen )
                {
                    // Resetting here makes a queued popup wait a further 0.2 s after the current
                    // one closes.
                    readyToOpenTimer = 0.2f;
                    yield return 0;
                    continue;
                }
                else
                {
                    readyToOpenTimer-=Time.deltaTime;
                    if( readyToOpenTimer < 0.0f )
                    {
                        break;
                    }
                    yield return 0;
                    continue;
                }
            }
            readyToOpenTimer = 0.2f;
            yield return 0;
        }
        OpenMenu( Title, Desc, hideButtons, OnMenuOpened, OnClosedCallback, options );
    }

    /// <summary>
    /// No options means a single "OK" button. Popup receives an open delegate that runs the base
    /// open, fills the labels and clones one button per option, and a close delegate that runs the
    /// base close transition and reports the selection.
    /// </summary>
    public void OpenMenu( string Title, string Desc, bool hideButtons = false, Func<List<Transform>> OnMenuOpened = null, Action<string> OnClosedCallback = null, params string[] options )
    {
        if( options == null || options.Length == 0 )
        {
            options = new string[]{"OK"};
        }
        Popup.Open( "MessagePopupMenu", 
           delegate( Transform obj )
           {
               base.OpenMenu();
               title.text = Title;
               desc.text = Desc;
               selectedOption = string.Empty;
               for( int i = 0; i<options.Length; i++ )
               {
                   Transform t = optionTemplate.CopyNGUI();
                   t.SetActive( true );
                   uiOptions.Add( t );
                   t.FindChild( "Label" ).SetText( options[i] );
                   GpcBtn gpcButton = t.GetComponent<GpcBtn>();
                   // The option text is the button's data, which OnClickedOptionButton hands back
                   // as the selection.
                   gpcButton.data = options[i];
                   gpcButton.OnClickCallback += OnClickedOptionButton;
                   if( hideButtons )
                   {
                       // Hidden buttons stay active, keeping their data and click handler, but are
                       // shrunk to 0.01 scale.
                       t.FindChild( "Label" ).transform.localScale = new Vector3(0.01f,0.01f,0.01f);
                       gpcButton.transform.localScale = new Vector3(0.01f,0.01f,0.01f);
                   }
               }
               // Asks the grid to lay out the newly cloned buttons.
               optionTemplate.parent.GetComponent<UIGrid>().repositionNow = true;

               if( OnMenuOpened != null )
               {
                   // Kept so CloseNow can destroy whatever the caller added.
                   uiCustomElements = OnMenuOpened();
               }
           }, 
           delegate( Transform obj )
           {
               base.CloseButton();
               if(string.IsNullOrEmpty(selectedOption))
               {
                   // Closing without clicking an option, for example by escape, reports
                   // "ClosePopup".
                   selectedOption = "ClosePopup";
               }
               if( OnClosedCallback != null )
               {
                   OnClosedCallback( selectedOption );
               }
           }
        );

    }

    /// <summary>
    /// Runs after the base close deactivates the root; it resets the labels and destroys every
    /// cloned button and custom element, so the next open starts with only its own options.
    /// </summary>
    protected override void CloseNow()
    {
        base.CloseNow();
        title.text = "Undefined";
        desc.text = "Undefined";
        foreach( var uiElem in uiOptions )
        {
            Destroy( uiElem.gameObject );
        }
        uiOptions.Clear();
        if( uiCustomElements != null )
        {
            foreach( var uiElem in uiCustomElements )
            {
                Destroy( uiElem.gameObject );
            }
            uiCustomElements.Clear();
        }
    }

    void OnClickedOptionButton( GpcBtn btn )
    {
        // The selection is stored before Popup.Close so that the close delegate passed to
        // Popup.Open reports it.
        selectedOption = btn.data as string;
        Popup.Close();
    }

    /// <summary>
    /// Closing goes through Popup.Close instead of the base transition, which the close delegate
    /// passed to Popup.Open runs.
    /// </summary>
    public override void CloseButton()
    {
        if( isOpen )
        {
            Popup.Close();
        }
    }

    protected override void OnGetEscapeKeyUp()
    {
        if(isOpen && closeOnGetEscapeKeyUp)
        {
            CloseButton();
        }
    }
}
