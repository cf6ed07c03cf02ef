using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

//Attach this script as a parent for a game object to be used as a tutorial.
//Any children game objects will be enabled and disabled based on the status of the tutorial (active or inactive).
//the Tutorial object will set itself as active when all children are active and will set itself to inactive when any children are inactive.

//Prerequisites:
//  Specify a list of tutorials that need to be completed prior to this tutorial being active.
//    To make code simpler this will only check for one prerequisite at a time. All tutorials have to be completed sequencially to activate.
//    Game objects will not be set to active when there are prerequisites still not completed.
//Buttons to press:
//  You may specify a list of buttons waiting to be tapped in order, this will restrict clickable buttons and make tutorial not be complete until all pressed in order
//Blockers:
//  Specify a list of tutorials that keep this tutorial inactive while any of them is active
//TapToClose:
//  When completed a tutorial will not be active, therefore the tap to close only applies to the last tap after a tutorial completes.
public class Tutorial : MonoBehaviour
{
  public List<Tutorial> prerequisites = new List<Tutorial>();
  public List<Tutorial> blockers = new List<Tutorial>();

  private static bool staticInited = false;
  private const float tapDisabledDuration = 1;
  public bool tapToClose = false;
  public bool escapeKeyActsAsTap = true;
  public bool freezeTime = false;
  public float destroyTimer = 0;
  public GameObject matchActiveState = null;

  //private fields
  private bool _completed = false;
  public bool tutorialActive { get; private set; }
  private bool timeFrozen = false;
  private float oldTimeScale = 1;
  private bool flag_inited = false;
  private List<GameObject> children = new List<GameObject>();

  private float tapDisabledTimer = tapDisabledDuration;
  private bool waitForNoInputBeforeTapToCloseTimer = false;
  private bool firstUpdate = true;
  private int btnsIdx = 0;

  //game objects and wait events
  public string desc;
  public string Param_1;
  public bool moveButtonInFrontOfDimmer = true;
  public bool doScaleTransitions = true;
  public List<ObmeliaBtn> buttonsToPress = new List<ObmeliaBtn>();
  public Transform myDimmer;

  public System.Action<Tutorial> OnActivated;
  public System.Action<Tutorial> OnCompleted;

  #region debug and reset methods
  public bool thisPrintDetails = false;

  [NonSerialized]
  public static bool printDetails = false;
  private float destroyTime = 0;

  public bool editor_knownDuplicate = false;

  //reset all tutorials back to incomplete
  public static void ResetAllTutorials()
  {
    client.RemoveAllWithPrefix(keyPrefix);
    MainControlScript.Save();
  }

  //allows us to skip ALL tutorials (uses the cheat menu)
  public static void SkipTutorials()
  {
    skipTutorials = !skipTutorials;

    if (skipTutorials)
    {
      Tutorial[] tuts = (Tutorial[])FindObjectsOfType(typeof(Tutorial));

      foreach (Tutorial tutorial in tuts)
      {
        tutorial.CompleteAndDestroy();
      }
    }
  }
  #endregion

  private static void InitStatic()
  {
    if (!staticInited)
    {
      staticInited = true;
      FindButtonsInScene();
    }
  }

  #region skip tutorials member variable
  //this is the save key used to save the fact that the tutorial has been completed or not.
  //it is also the key for the realtime value that stores whether the tutorial has "completed" or not
  public const string keyPrefix = "tutorialComplete_";
  private static bool _skipTutorials = false;
  private static bool initSkipTutorials = true;
  public static bool skipTutorials
  {
    get
    {
      if (initSkipTutorials)
      {
        initSkipTutorials = false;
      }
      // Without a cheats menu instance the skip always reads false, whatever value is stored.
      if (CheatsUI.m == null)
        return false;
      else
        return _skipTutorials;
    }

    set
    {
      _skipTutorials = value;

      client["skipTutorials"] = value.ToString();
      MainControlScript.Save();
    }
  }
  #endregion

  #region active tutorial methods and variables
  //returns whether this tutorial has been completed, as stored in the save data
  public bool completed
  {
    get
    {
      if (initCompleted)
      {
        initCompleted = false;
        // The saved value is read only once, then cached; later changes made directly in the save
        // data are not seen here.
        _completed = OBMELIA_Class_Extenders.Bool(client[keyPrefix + name]);
      }
      return _completed;
    }

    set
    {
      // Writes only on a real change, so repeated completion calls do not resave, relog the metric
      // or raise OnCompleted again.
      if (value != OBMELIA_Class_Extenders.Bool(client[keyPrefix + name]))
      {
        client[keyPrefix + name] = value.ToString();
        _completed = value;
        MainControlScript.Save();

        // A startTime of zero means the tutorial never activated, so the logged time comes out as
        // zero.
        if (startTime == 0)
          startTime = Time.realtimeSinceStartup;

        int time = Mathf.RoundToInt(Time.realtimeSinceStartup - startTime);
        if (value && !string.IsNullOrEmpty(desc))
        {
          Plugins.m.LogMetricGPC("FTUE", desc, Param_1);
        }

        if (printDetails || thisPrintDetails)
          Debug.Log(name + "  completed = " + value + ", time taken = " + time + "\n" + Time.realtimeSinceStartup);
        if (value && OnCompleted != null)
          OnCompleted(this);
      }
    }
  }
  private bool initCompleted = true;

  //returns the button that is being waited on so that we can re-enable it when the tutorial is deactivated
  private ObmeliaBtn btnWaitingToPress
  {
    get
    {
      if (btnsIdx < buttonsToPress.Count)
      {
        return buttonsToPress[btnsIdx];
      }
      return null;
    }
  }

  //runs comparisons to see if this tutorial should now be the active tutorial or not, then runs Update_Active if it should be
  //if the tutorial becomes active/inactive then also runs code like freezing time (if needed)
  private void Update()
  {
    if (firstUpdate)
    {
      firstUpdate = false;

      if (printDetails || thisPrintDetails)
        Debug.Log(name + "   firstUpdate done\n" + Time.realtimeSinceStartup);
    }

    if (CheatsUI.m && (skipTutorials))
    {
      CompleteAndDestroy();
      return;
    }

    if (completed)
    {
      CompleteAndDestroy();
      return;
    }

    // Time.timeScale may be zeroed while this tutorial shows, so unscaled real time drives the
    // tap-disabled countdown; timeLastFrame is seeded in Start.
    realDeltaTime = Time.realtimeSinceStartup - timeLastFrame;
    timeLastFrame = Time.realtimeSinceStartup;

    bool wasActive = tutorialActive;
    // Cleared before the child check so that a blocker's tutorialActive reflects only this frame's
    // state while other tutorials evaluate theirs.
    tutorialActive = false;

    //children are set to active or deactive states
    SetChildrenActiveState();

    //check each child of this tutorial to see if they're active
    bool allChildrenActive = true;

    foreach (GameObject ob in children)
    {
      if (ob != null)
      {
        // A child counts as inactive if it or any parent is disabled, so hiding an ancestor also
        // deactivates the tutorial.
        if (!ob.activeSelf || !ob.activeInHierarchy)
        {
          allChildrenActive = false;
          break;
        }
      }
    }

    //tutorials are active when all of their children are active
    //if any children are inactive, the tutorial is not active
    if (!wasActive && allChildrenActive)
    {
      OnActivation();
    }
    else if (wasActive && !allChildrenActive)
    {
      tutorialActive = wasActive;
      OnDeactivation();
    }

    //update the tutorialActive variable with the status of whether or not children are active
    tutorialActive = allChildrenActive;

    //if this tutorial is active or became active
    if (tutorialActive)
    {
      Update_Active();
    }
  }
  #endregion

  #region methods to determine prerequisites and other tutorials
  /// <summary>
  /// Returns true if all prerequisites are complete, or if there are no prerequisites.
  /// </summary>
  /// <returns></returns>
  public bool PrerequisitesCompleted()
  {
    // Any non-null prerequisite other than this one blocks. A prerequisite destroys itself on
    // completion, and the destroyed reference then compares equal to null, so the entries clear
    // one at a time.
    bool result = true;

    foreach (Tutorial pre in prerequisites)
    {
      if (pre != null && pre != this)
      {
        result = false;
        break;
      }
    }
    return result;
  }

  /// <summary>
  /// Returns true if any blocking tutorial is active.
  /// </summary>
  /// <returns></returns>
  public bool AnyBlockerActive()
  {
    foreach (Tutorial block in blockers)
    {
      // Self-references are ignored so a tutorial listed among its own blockers cannot lock itself
      // out.
      if (block != null && block.tutorialActive && block != this)
      {
        return true;
      }
    }
    return false;
  }

  private void SetChildrenActiveState()
  {
    bool active = PrerequisitesCompleted();
    if (active && AnyBlockerActive())
      active = false;

    foreach (GameObject ob in children)
    {
      if (ob != null && ob.activeSelf != active)
        ob.SetActive(active);
    }

    //can be used to have a child that should be active before this tutorial shows popup
    if (active && matchActiveState != null)
    {
      foreach (GameObject ob in children)
      {
        if (ob != null && ob.activeInHierarchy != matchActiveState.activeInHierarchy)
          ob.SetActive(matchActiveState.activeInHierarchy);
      }
    }
  }
  #endregion

  #region Activation and Deactivation methods
  //runs all the first frame code when a tutorial goes from being inactive to active
  private void OnActivation()
  {
    if (printDetails || thisPrintDetails)
    {
      Debug.Log(name + "  OnActivation\n" + Time.realtimeSinceStartup);
    }
    // The one-time setup runs only on the first activation; a later reactivation after a blocker
    // clears only reapplies the button restriction.
    if (!flag_inited)
    {
      flag_inited = true;
      // With destroyTimer at 5 and activation at 12.0 s real time, the tutorial completes itself
      // once real time passes 17.0 s.
      destroyTime = Time.realtimeSinceStartup + destroyTimer;
      startTime = Time.realtimeSinceStartup;
      if (freezeTime)
      {
        Animation[] anims = GetComponentsInChildren<Animation>(true);
        foreach (Animation ani in anims)
        {
          GameUtil.surrogateMono.StartCoroutine(DATA.Play(ani, null, false));
        }
      }
      //check if the player is touching the screen, so that you can wait until touches are not present
      if (Input.touchCount > 0 || Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2))
      {
        waitForNoInputBeforeTapToCloseTimer = true;
      }
      else
      {
        waitForNoInputBeforeTapToCloseTimer = false;
      }
      if (printDetails || thisPrintDetails)
        Debug.Log(name + "     Tutorial Started\n" + Time.realtimeSinceStartup);
      startTime = Time.realtimeSinceStartup;
      if (doScaleTransitions)
        MenuTransitions.Scale(transform, Vector3.zero, transform.localScale, (0.25f));

      // The button list is rescanned on every activation because buttons may have spawned since
      // Awake.
      activeTutorial = this;
      if (OnActivated != null)
        OnActivated(this);
    }

    // if we have buttons that need to be done in a specific order, calls to enable and disable other buttons
    if (buttonsToPress.Count > 0)
    {
      FindButtonsInScene();
      DisableOtherButtons(btnWaitingToPress);
    }
  }

  //Deactivates (sets to "not active") a tutorial, freeing up any buttons.
  private void OnDeactivation()
  {
    // Captured before tutorialActive is cleared so buttons are re-enabled only if this tutorial
    // had actually restricted them.
    bool wasActive = tutorialActive;

    if (printDetails || thisPrintDetails)
      Debug.Log(name + "  OnDeactivation\n" + Time.realtimeSinceStartup);

    if (activeTutorial == this)
      activeTutorial = null;

    tutorialActive = false;
    // The tap delay restarts, so each new activation ignores taps for tapDisabledDuration seconds
    // again.
    tapDisabledTimer = tapDisabledDuration;

    if (timeFrozen)
    {
      timeFrozen = false;
      Time.timeScale = oldTimeScale;
      if (printDetails || thisPrintDetails)
        Debug.Log(name + "  setting time scale back to " + oldTimeScale + "\n" + Time.realtimeSinceStartup);
    }

    // skip running EnableAllButtons() if tutorial was not active
    if (wasActive && (buttonsToPress.Count > 0))
      EnableAllButtons();
  }

  //This block of code is run only when the tutorial is active
  private void Update_Active()
  {
    activeTutorial = this;

    // The back button stays off every frame while active; this code never turns it back on.
    if (MainControlScript.Instance)
      MainControlScript.Instance.GameInput.backButtonEnabled = false;

    // A destroyTimer of zero or less disables the automatic timeout.
    if (destroyTimer > 0 && Time.realtimeSinceStartup > destroyTime)
    {
      CompleteAndDestroy();
      return;
    }

    if (waitForNoInputBeforeTapToCloseTimer) // this is only set if tutorial is activated while player is touching screen
    {
      if (Input.touchCount == 0 && !Input.GetMouseButton(0) && !Input.GetMouseButton(1) && !Input.GetMouseButton(2))
      {
        waitForNoInputBeforeTapToCloseTimer = false;

        if (printDetails || thisPrintDetails)
          Debug.Log(name + "     no longer touching screen, can start tapToClose wait\n" + Time.realtimeSinceStartup);
      }
    }
    else
    {
      if (tapDisabledTimer > 0)
        tapDisabledTimer -= realDeltaTime;

      //tapToClose code
      if (tapDisabledTimer <= 0 && tapToClose)
      {
        //if the player taps the screen, destroy and complete tutorial
        for (var i = 0; i < 3; i++)
        {
          if (Input.GetMouseButtonUp(i))
          {
            if (printDetails || thisPrintDetails)
              Debug.Log(name + "  destroys itself, player tapped screen\n" + Time.realtimeSinceStartup);

            CompleteAndDestroy();
            return;
          }
        }

        //if the player presses escape, destroy and complete tutorial
        if (escapeKeyActsAsTap && Input.GetKeyUp(KeyCode.Escape))
        {
          if (printDetails || thisPrintDetails)
            Debug.Log(name + "  destroys itself, GetKeyUp Escape\n" + Time.realtimeSinceStartup);

          CompleteAndDestroy();
          return;
        }
      }
    }
    //scan the list of buttons to press, and double-check that the activating tutorial is subscribed to the OnClickCallback ( for buttons which may have regained their listeners since the tutorial's init ):
    foreach (ObmeliaBtn btn in buttonsToPress)
    {
      if (btn != null)
      {
        // Subscribes only when no handler on the callback targets this instance, so listeners
        // reset elsewhere are restored without adding duplicate calls.
        if (btn.OnClickCallback == null || !btn.OnClickCallback.GetInvocationList().Where(entry => entry.Target == this).Any())
        {
          btn.OnClickCallback += OnButtonPressed;
        }
      }
    }

    //if tutorial requires a button to be pressed, and the tutorial isn't complete, set the button as the only clickable one
    //the code for completion of this tutorial is written in the OnButtonPressed method
    if (buttonsToPress.Count > 0)
    {
      DisableOtherButtons(btnWaitingToPress);
    }

    // The first frozen frame stores the prior time scale; if timeScale is already zero nothing is
    // stored and oldTimeScale keeps its previous value.
    if (freezeTime && !timeFrozen && Time.timeScale != 0)
    {
      timeFrozen = true;
      oldTimeScale = Time.timeScale;
      if (printDetails || thisPrintDetails)
        Debug.Log(name + "  overrides time scale to 0, when finished will set back to " + oldTimeScale);
    }

    // Zero is reasserted every frame so other code that changes timeScale cannot resume play while
    // this is showing.
    if (timeFrozen)
    {
      Time.timeScale = 0;
    }
  }
  #endregion

  #region button callbacks
  private void OnButtonPressed(ObmeliaBtn btn)
  {
    // Presses are ignored while inactive, such as when hidden by a blocker, so the expected button
    // index does not advance unseen.
    if (!tutorialActive)
      return;

    if (buttonsToPress.Count == 0)
    {
      Debug.LogWarning(name + "   OnButtonPressed called but buttonsToPress list is empty");
      return;
    }

    if (btnWaitingToPress != null)
    {
      if (btn == btnWaitingToPress)
      {
        if (printDetails || thisPrintDetails)
          Debug.Log(name + "      Button " + btn.name + " pressed, progress tutorial\n" + Time.realtimeSinceStartup);

        // Must run before btnsIdx++ because btnWaitingToPress depends on the index and would
        // otherwise restore the next button's position.
        ResetButtonPosition();
        btnsIdx++;
        if (btnsIdx >= buttonsToPress.Count)
        {
          if (printDetails || thisPrintDetails)
            Debug.Log(name + "  destroys itself, all buttons pressed\n" + Time.realtimeSinceStartup);
          CompleteAndDestroy();
        }
        else
        {
          FindButtonsInScene();
          DisableOtherButtons(btnWaitingToPress);
        }
      }
      else
      {
        Debug.LogWarning(name + "      Button " + btn.name + " was pressed, but Tutorial was expecting " + btnWaitingToPress.name + "\n" + Time.realtimeSinceStartup);
      }
    }
    else
    {
      Debug.LogWarning(name + "      Button " + btn.name + " was pressed, but Tutorial is not waiting on a button press\n" + Time.realtimeSinceStartup);
    }
  }

  private bool movedButtonToPress = false;
  private float oldButtonsZ = 0;

  private void ResetButtonPosition()
  {
    if (movedButtonToPress && btnWaitingToPress != null)
    {
      movedButtonToPress = false;
      Vector3 pos = btnWaitingToPress.transform.position;
      pos.z = oldButtonsZ;
      btnWaitingToPress.transform.position = pos;
    }
  }

  public void DisableOtherButtons()
  {
    if (btnWaitingToPress != null)
    {
      FindButtonsInScene();
      DisableOtherButtons(btnWaitingToPress);
    }
  }

  //method to help disable clickable state of all buttons
  private void DisableOtherButtons(ObmeliaBtn onlyBtnEnabled)
  {
    if (moveButtonInFrontOfDimmer && myDimmer != null && onlyBtnEnabled)
    {
      // Skipped once the button has been moved, unless its z is back at the saved value, so the
      // original z is not overwritten with the dimmer-relative value.
      if (!movedButtonToPress || onlyBtnEnabled.transform.position.z == oldButtonsZ)
      {
        movedButtonToPress = true;
        Vector3 pos = onlyBtnEnabled.transform.position;
        oldButtonsZ = pos.z;
        // The button is placed 0.2 in front of the dimmer along z so it renders above the dimmer
        // and stays tappable.
        pos.z = myDimmer.position.z - 0.2f;
        onlyBtnEnabled.transform.position = pos;
      }
    }

    foreach (ObmeliaBtn btn in buttonsInScene)
    {
      if (btn != onlyBtnEnabled)
        btn.clickable = false;
      else
        btn.clickable = true;
    }
  }

  //method to re enable all buttons
  private void EnableAllButtons()
  {
    FindButtonsInScene();

    foreach (ObmeliaBtn btn in buttonsInScene)
    {
      btn.clickable = true;
    }
  }

  //method to complete a tutorial and kill its game object
  public void CompleteAndDestroy()
  {
    if (printDetails || thisPrintDetails)
      Debug.Log(name + "  CompleteAndDestroy\n" + Time.realtimeSinceStartup);

    // Must come first: it saves completion, logs the metric and raises OnCompleted before
    // teardown.
    completed = true;

    // Restores the time scale here as well, because OnDeactivation only restores it when
    // timeFrozen is set.
    if (timeFrozen)
    {
      Time.timeScale = oldTimeScale;
      if (printDetails || thisPrintDetails)
        Debug.Log(name + "  setting time scale back to " + oldTimeScale + "     CompleteAndDestroy()");
    }

    //this will re-enable buttons on screen that were deactivated for the tutorial
    OnDeactivation();

    // this prevents repeatedly calling OnButtonPressed over and over if Tutorial.CompleteAndDestroy is manually called from elsewhere
    foreach (ObmeliaBtn btn in buttonsToPress)
    {
      if (btn)
        btn.OnClickCallback -= OnButtonPressed;
    }

    // OnDisable fires during destruction and calls OnDeactivation a second time; tutorialActive is
    // already false by then, so buttons are not re-enabled twice.
    Destroy(gameObject);
  }
  #endregion

  //similar to OnDeactivation but when the games ending
  private void OnDestroy()
  {
    if (printDetails || thisPrintDetails)
      Debug.Log(name + "  OnDestroy\n" + Time.realtimeSinceStartup);
    ResetButtonPosition();
  }

  private void OnDisable()
  {
    if (printDetails || thisPrintDetails)
      Debug.Log(name + "  OnDisable\n" + Time.realtimeSinceStartup);
    OnDeactivation();
  }
  private void OnEnable()
  {
    if (printDetails || thisPrintDetails)
      Debug.Log(name + "  OnEnable\n" + Time.realtimeSinceStartup);
  }

  private void Awake()
  {
    if (MainControlScript.Instance == null)
    {
      gameObject.SetActive(false);
      return;
    }

    // Each Awake clears the flag so the next InitStatic call rescans, which keeps the button list
    // fresh after scene loads.
    staticInited = false;
    // Reads the saved flag, so an already finished tutorial is destroyed before it registers or
    // hooks any buttons.
    if (completed || skipTutorials)
    {
      if (printDetails || thisPrintDetails)
        Debug.Log(name + "  destroys itself, already completed\n" + Time.realtimeSinceStartup);
      Destroy(gameObject);
      return;
    }

    if (allTutorials.Items != null)
      allTutorials.Items.RemoveAll(a => a == null);
    allTutorials.Add(name, this);

    //add all children
    for (int i = 0; i < transform.childCount; i++)
    {
      children.Add(transform.GetChild(i).gameObject);
    }
    if (buttonsToPress.Count > 0)
    {
      if (tapToClose)
      {
        Debug.LogWarning(name + "   tapToClose is true but tutorial also has buttonsToPress");
      }
      // A tutorial with buttonsToPress cannot also be tap-to-close; it completes only through the
      // button sequence.
      tapToClose = false;
      foreach (ObmeliaBtn btn in buttonsToPress)
      {
        if (btn != null)
        {
          btn.OnClickCallback += OnButtonPressed;
        }
      }
      FindButtonsInScene();
    }
    if (myDimmer == null)
      myDimmer = GameUtil.FindChild(transform, "Dimmer");
    if (printDetails || thisPrintDetails)
      Debug.Log(name + "   Awake done\n" + Time.realtimeSinceStartup);
  }

  private void Start()
  {
    FindButtonsInScene();
    timeLastFrame = Time.realtimeSinceStartup;
  }

  //find all buttons that are in the scene
  public static void FindButtonsInScene()
  {
    // The list is static and shared across scenes, so destroyed buttons are removed and Contains
    // prevents duplicates.
    buttonsInScene.RemoveAll(temp => temp == null);
    foreach (ObmeliaBtn btn in FindObjectsOfType(typeof(ObmeliaBtn)))
    {
      if (!buttonsInScene.Contains(btn))
        buttonsInScene.Add(btn);
    }
  }

  #region finding specific tutorials
  public static Tutorial activeTutorial
  {
    get
    {
      return _activeTutorial;
    }

    set
    {
      if (_activeTutorial != value)
      {
        _activeTutorial = value;
      }
    }
  }
  private static Tutorial _activeTutorial = null;

  public static Tutorial Get(string name)
  {
    return allTutorials[name] as Tutorial;
  }
  public static Tutorial Get(string name, Transform parent)
  {
    Tutorial[] tuts = parent.GetComponentsInChildren<Tutorial>(true);
    return tuts.FirstOrDefault(tut => tut.name == name);
  }
  public static SerializableSortedTable allTutorials = new SerializableSortedTable();
  public static string allTutorialsLogMetricData = string.Empty;
  public static bool IsComplete(string tutName)
  {
    return Client.GetBool(keyPrefix + tutName);
  }

  private static List<ObmeliaBtn> buttonsInScene = new List<ObmeliaBtn>();

  private static Client client
  {
    get
    {
      return Client.Ref;
    }
  }

  private float timeLastFrame;
  private float realDeltaTime;
  public float startTime;
  #endregion
}
