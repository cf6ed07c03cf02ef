/*
 * Keeps a count of charges for each boost type in the hunt mini game and shows those counts, and
 * the countdowns of running timed boosts, on tk2d text meshes. Awake publishes the instance in the
 * static field m, reads each valid boost's saved count from Client under its ID plus "mini", and
 * sets that boost's icon. Button_Down sends a button name to TurnOnBoost, which works only in the
 * play state: it starts the effect, spends a charge through ConsumeBoost and plays a sound. Update
 * counts the timers down by frame time and clears the active flags when they run out. Every count
 * change goes through SetNumberOfBoosts, so each field and its label are set together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BoostMangerScript : MonoBehaviour
{
    //parents
    public Transform posHome, posWepSel;
    public GameObject boostUi;

    //offensive
    public tk2dTextMesh ChainLightningNumberOfBoostText;

    //defensive
    public tk2dTextMesh IceShotNumberOfBoostText;
    public tk2dTextMesh FreezeTimeNumberOfBoostText;
    public tk2dTextMesh DuckExplosionNumberOfBoostText;

    //enhancement
    public tk2dTextMesh Score2xNumberOfBoostText;
    public tk2dTextMesh NoReloadNumberOfBoostText;

    public tk2dTextMesh TextTimerChainLightning;
    public tk2dTextMesh TextTimerFreeze;
    public tk2dTextMesh TextTimerIceShot;
    public tk2dTextMesh TextTimer2xScore;
    public tk2dTextMesh TextTimerReload;

    /// <summary>
    /// Set in Awake so other scripts, such as the boost particles, can call AddBoost without
    /// holding a reference. The last instance to wake is the one stored.
    /// </summary>
    public static BoostMangerScript m;
    private static Dictionary<string, int> so;

    /// <summary>
    /// These starting values are overwritten in Awake for every type listed in MiniGameManager's
    /// valid boosts. Types not listed keep the inspector value.
    /// </summary>
    public int NumberOfChainLightningBoosts = 5;
    public int NumberOfIceShotBoosts = 5;
    public int NumberOfFreezeTimeBoosts = 5;
    public int NumberOfDuckExplosionBoosts = 5;
    public int NumberOfReloadBoosts = 5;
    public int NumberOf2xBoosts = 5;


    /// <summary>
    /// Seconds left on each timed boost. Update runs a countdown only while its value is above
    /// zero, so zero means inactive. Freeze time uses HuntController's freezeTimer instead.
    /// </summary>
    private float timerNoReload;
    private float timerScore2x;
    private float timerLightning;

    [HideInInspector]
    public bool ChainLightningActive;
    [HideInInspector]
    public bool IceShotActive;
    [HideInInspector]
    public bool NoReloadActive;
    [HideInInspector]
    public bool Score2xActive;

    /// <summary>
    /// Durations in seconds that TurnOnBoost copies into the timers; for example, NoReload runs for
    /// 20 seconds.
    /// </summary>
    float ChainLightningActiveTime = 20;
    float noReloadActiveTime = 20;
    float score2XActiveTime = 20;
    float IceShotActiveTime = 20;
    float lightningActiveTime = 20;

    void Awake()
    {
        //store static instance
        m = this;

        timerLightning = 0f;
        timerNoReload = 0f;
        timerScore2x = 0f;

        // BoostUi is searched for recursively under the parent of posHome. Each boost's icon is
        // then found as a child named after its Duck Call Type, under that child's "Call" object.
        Transform GUI = posHome.parent.FindRecursive("BoostUi");

        TextTimerReload.text = TextTimerChainLightning.text = TextTimerFreeze.text
        = TextTimerIceShot.text = TextTimer2xScore.text = "0";

        foreach (ViewableItem boost in MiniGameManager.m.validBoosts)
        {
            // The saved count's key is the boost ID with "mini" appended. A negative saved value
            // is shown as zero, while the stored value itself is left unchanged.
            int number = Client.GetInt(boost.ID + "mini");
            if (number < 0)
            {
                number = 0;
            }
            // The string overload parses Duck Call Type into the enum, so that text must name a
            // DuckBoostFXType member exactly, or Enum.Parse throws.
            SetNumberOfBoosts(boost["Duck Call Type"], number);

            tk2dSprite boostSprite = GUI.FindRecursive(boost["Duck Call Type"]).FindRecursive("Call").GetComponent<tk2dSprite>();
            boostSprite.SetSprite(boost["Icon Mini Game"]);
        }

        // All timer labels stay hidden until a timed boost starts.
        TextTimerFreeze.gameObject.SetActive(false);
        TextTimerChainLightning.gameObject.SetActive(false);
        TextTimerIceShot.gameObject.SetActive(false);
        TextTimer2xScore.gameObject.SetActive(false);
        TextTimerReload.gameObject.SetActive(false);
    }

    void Update()
    {
        // This countdown belongs to HuntController; this script only shows and decrements it each
        // frame. The label shows one decimal, so 3.46 displays as "3.5".
        if (HuntController.m.freezeTimer > 0f)
        {
            TextTimerFreeze.gameObject.SetActive(true);
            TextTimerFreeze.text = HuntController.m.freezeTimer.ToString("F1");
            TextTimerFreeze.Commit();
            HuntController.m.freezeTimer -= Time.deltaTime;
            if (HuntController.m.freezeTimer <= 0f)
            {
                TextTimerFreeze.gameObject.SetActive(false);
            }
        }

        // The label shows the value before this frame's time is subtracted. The flag is cleared on
        // the frame the timer drops to zero or below.
        if (timerScore2x > 0)
        {
            TextTimer2xScore.gameObject.SetActive(true);
            TextTimer2xScore.text = timerScore2x.ToString("F1");
            timerScore2x -= Time.deltaTime;
            if (timerScore2x <= 0f)
            {
                Score2xActive = false;
                TextTimer2xScore.gameObject.SetActive(false);
            }
        }

        // When the timer ends, the flag is copied into HuntController.NoReloadBoostOn as well, so
        // the hunt side sees the end of the boost too.
        if (timerNoReload > 0)
        {
            TextTimerReload.gameObject.SetActive(true);
            TextTimerReload.text = timerNoReload.ToString("F1");
            TextTimerReload.Commit();

            timerNoReload -= Time.deltaTime;

            if (timerNoReload <= 0f)
            {
                NoReloadActive = false;
                HuntController.m.NoReloadBoostOn = NoReloadActive;
                TextTimerReload.gameObject.SetActive(false);
            }
        }

        // When lightning ends, its visual effect is also turned off through DuckFX.
        if (timerLightning > 0)
        {
            TextTimerChainLightning.gameObject.SetActive(true);
            TextTimerChainLightning.text = timerLightning.ToString("F1");
            TextTimerChainLightning.Commit();

            timerLightning -= Time.deltaTime;

            if (timerLightning <= 0)
            {
                ChainLightningActive = false;
                DuckFX.m.TurnOffFX(DuckBoostFXType.ChainLightning);
                TextTimerChainLightning.gameObject.SetActive(false);
            }
        }

        // The A, S, D, F and G keys each add one charge to a single type, and the count is then
        // clamped to 0..10. Because of the else-if chain, only the first matching key is handled
        // in a frame.
        if (Input.GetKeyDown(KeyCode.A))
        {
            NumberOfDuckExplosionBoosts += 1;
            DuckExplosionNumberOfBoostText.text = NumberOfDuckExplosionBoosts.ToString();
            NumberOfDuckExplosionBoosts = Mathf.Clamp(NumberOfDuckExplosionBoosts, 0, 10);
        }
        else if (Input.GetKeyDown(KeyCode.S))
        {
            NumberOfFreezeTimeBoosts += 1;
            FreezeTimeNumberOfBoostText.text = NumberOfFreezeTimeBoosts.ToString();
            NumberOfFreezeTimeBoosts = Mathf.Clamp(NumberOfFreezeTimeBoosts, 0, 10);
        }
        else if (Input.GetKeyDown(KeyCode.D))
        {
            NumberOfChainLightningBoosts += 1;
            ChainLightningNumberOfBoostText.text = NumberOfChainLightningBoosts.ToString();
            NumberOfChainLightningBoosts = Mathf.Clamp(NumberOfChainLightningBoosts, 0, 10);
        }
        else if (Input.GetKeyDown(KeyCode.F))
        {
            NumberOf2xBoosts += 1;
            Score2xNumberOfBoostText.text = NumberOf2xBoosts.ToString();
            NumberOf2xBoosts = Mathf.Clamp(NumberOf2xBoosts, 0, 10);
        }
        else if (Input.GetKeyDown(KeyCode.G))
        {
            NumberOfReloadBoosts += 1;
            NoReloadNumberOfBoostText.text = NumberOfReloadBoosts.ToString();
            NumberOfReloadBoosts = Mathf.Clamp(NumberOfReloadBoosts, 0, 10);
        }
    }

    /// <summary>
    /// Reads the current count, writes the count plus one through SetNumberOfBoosts, and saves the
    /// same value under the matching valid boost. A match is found by comparing Duck Call Type with
    /// the enum name. If nothing matches, only the in-memory count changes and a warning is logged.
    /// </summary>
    public void AddBoost(DuckBoostFXType TypeToAddTo)
    {
        int oldValue = GetBoostCount(TypeToAddTo);
        SetNumberOfBoosts(TypeToAddTo, oldValue + 1);
        var boostType = MiniGameManager.m.validBoosts.FirstOrDefault(entry => entry["Duck Call Type"] == TypeToAddTo.ToString());
        if (boostType != null)
        {
            Client.SetInt(boostType.ID + "mini", oldValue + 1);
        }
        else
        {
            Debug.LogWarning("AddBoost Failed to find validBoost to increment !!!");
        }
    }

    /// <summary>
    /// The in-memory count drops by one but never below zero. The saved value is decremented from
    /// its own stored value, not from the in-memory count. If no valid boost matches, only the
    /// in-memory count changes and an error is logged.
    /// </summary>
    public void ConsumeBoost(DuckBoostFXType boostType)
    {
        SetNumberOfBoosts(boostType, Mathf.Max(0, GetBoostCount(boostType) - 1));
        var tempBoostType = MiniGameManager.m.validBoosts.FirstOrDefault(entry => entry["Duck Call Type"] == boostType.ToString());
        if (tempBoostType != null)
        {
            int tempValue = Client.GetInt(tempBoostType.ID + "mini");
            Client.SetInt(tempBoostType.ID + "mini", tempValue - 1);
            QuestManager.OnUsedDuckCall(tempBoostType);

			MainControlScript mainControl = MainControlScript.Instance;

            // GetBoostCount reads the fields after the decrement above, so the metric reports the
            // counts that remain. It also reports the current weapon's display name and the
            // player's XP and level.
            Plugins.m.LogMetricGPC2(
                "Hunt_Duck_Call_Used",
                MiniGameManager.m.currentWeaponData["Display Name"],
                GetBoostCount(DuckBoostFXType.NoReload).ToString(),
                GetBoostCount(DuckBoostFXType.ScoreX2).ToString(),
                GetBoostCount(DuckBoostFXType.ChainLightning).ToString(),
                GetBoostCount(DuckBoostFXType.FreezeTime).ToString(),
                GetBoostCount(DuckBoostFXType.Explosion).ToString(),
                null,
                null,
                mainControl.PlayerXP.ToString(),
                mainControl.PlayerLevel.ToString(),
                null
                );

            // Saves once the stored count and the quest progress have been updated.
            MainControlScript.Save();
        }
        else
        {
            Debug.LogError(string.Format("Could not find valid boost data for type {0}", boostType));
        }
    }

    /// <summary>
    /// Types with no count field, such as Fire, return 0.
    /// </summary>
    public int GetBoostCount(DuckBoostFXType Type)
    {
        switch (Type)
        {
            case DuckBoostFXType.Explosion:
                return NumberOfDuckExplosionBoosts;

            case DuckBoostFXType.ChainLightning:
                return NumberOfChainLightningBoosts;

            case DuckBoostFXType.IceShot:
                return NumberOfIceShotBoosts;

            case DuckBoostFXType.FreezeTime:
                return NumberOfFreezeTimeBoosts;

            case DuckBoostFXType.ScoreX2:
                return NumberOf2xBoosts;

            case DuckBoostFXType.NoReload:
                return NumberOfReloadBoosts;
        }
        return 0;
    }

    /// <summary>
    /// Returns the parsed enum so callers such as Awake can reuse it.
    /// </summary>
    public DuckBoostFXType SetNumberOfBoosts(string boostType, int amount)
    {
        DuckBoostFXType boostTypeEnum = (DuckBoostFXType)Enum.Parse(typeof(DuckBoostFXType), boostType);
        SetNumberOfBoosts(boostTypeEnum, amount);
        return boostTypeEnum;
    }

    /// <summary>
    /// A negative amount is stored as 0 and a warning is logged; for example, -2 stores 0 and sets
    /// the label to "0". Types not in the switch are ignored.
    /// </summary>
    public void SetNumberOfBoosts(DuckBoostFXType fxBoostType, int amount)
    {
        if (amount < 0)
        {
            Debug.LogWarning(fxBoostType + " Boost is <0 number of boosts, FIXING to =0 !! ");
            amount = 0;
        }

        switch (fxBoostType)
        {
            case DuckBoostFXType.Explosion:
                NumberOfDuckExplosionBoosts = amount;
                DuckExplosionNumberOfBoostText.text = amount.ToString();
                break;

            case DuckBoostFXType.ChainLightning:
                NumberOfChainLightningBoosts = amount;
                ChainLightningNumberOfBoostText.text = amount.ToString();
                break;

            case DuckBoostFXType.IceShot:
                NumberOfIceShotBoosts = amount;
                IceShotNumberOfBoostText.text = amount.ToString();
                break;

            case DuckBoostFXType.FreezeTime:
                NumberOfFreezeTimeBoosts = amount;
                FreezeTimeNumberOfBoostText.text = amount.ToString();
                break;

            case DuckBoostFXType.ScoreX2:
                NumberOf2xBoosts = amount;
                Score2xNumberOfBoostText.text = amount.ToString();
                break;

            case DuckBoostFXType.NoReload:
                NumberOfReloadBoosts = amount;
                NoReloadNumberOfBoostText.text = amount.ToString();
                break;
        }
    }

    /// <summary>
    /// Does nothing unless HuntController is in the play state. A boost fires when its count is
    /// above zero or when CheatsUI's miniGameFreeBoosts flag is set. A fired boost is then consumed
    /// and its sound played; otherwise the fail sound plays.
    /// </summary>
    void TurnOnBoost(DuckBoostFXType OneToTurnOn)
    {
        if (HuntController.m.state == HuntController.HuntState.play)
        {
            bool hasBoost = false;
            // Chooses the duck call sound for the fired boost; -1 means none was chosen.
            int boostIndex = -1;

            bool freeBoosts = CheatsUI.m != null && CheatsUI.m.miniGameFreeBoosts;

            switch (OneToTurnOn)
            {
                case DuckBoostFXType.NoReload:
                    if (NumberOfReloadBoosts > 0 || freeBoosts)
                    {
                        hasBoost = true;
                        boostIndex = 0;
                        HuntController.m.duckBoostCall(OneToTurnOn);
                        TextTimerReload.gameObject.SetActive(true);

                        NoReloadActive = true;
                        HuntController.m.NoReloadBoostOn = NoReloadActive;
                        timerNoReload = noReloadActiveTime;
                        Debug.LogWarning("timerNoReload =" + timerNoReload);
                    }
                    break;

                case DuckBoostFXType.ScoreX2:
                    if (NumberOf2xBoosts > 0 || freeBoosts)
                    {
                        hasBoost = true;
                        boostIndex = 1;
                        HuntController.m.duckBoostCall(OneToTurnOn);
                        TextTimer2xScore.gameObject.SetActive(true);

                        Score2xActive = true;
                        timerScore2x = score2XActiveTime;
                        Debug.LogWarning("timerScore2x =" + timerScore2x);
                    }
                    break;

                // Fire logs an error and counts as a boost that did not fire.
                case DuckBoostFXType.Fire:
                    Debug.LogError("fire is a kill streak not a boost don't call this");
                    break;

                case DuckBoostFXType.ChainLightning:
                    if (NumberOfChainLightningBoosts > 0 || freeBoosts)
                    {
                        hasBoost = true;
                        boostIndex = 2;
                        HuntController.m.duckBoostCall(OneToTurnOn);
                        TextTimerChainLightning.gameObject.SetActive(true);

                        ChainLightningActive = true;
                        timerLightning = ChainLightningActiveTime;
                        Debug.LogWarning("lightning timer =" + timerLightning);
                        DuckFX.m.TurnOnFX(DuckBoostFXType.ChainLightning);

                        TextTimerChainLightning.SetActive(true);
                    }
                    break;

                // FreezeTime starts no timer in this script; Update shows whatever value
                // HuntController's freezeTimer holds. It calls RestoreLifeX once.
                case DuckBoostFXType.FreezeTime:
                    if (NumberOfFreezeTimeBoosts > 0 || freeBoosts)
                    {
                        hasBoost = true;
                        boostIndex = 3;
                        HuntController.m.duckBoostCall(OneToTurnOn);
                        TextTimerFreeze.gameObject.SetActive(true);
                        Debug.LogWarning("timerScore2x =" + timerScore2x);
                        HuntController.m.testfreezeTime();
                        ShotgunBulletMissManager.m.RestoreLifeX();
                    }
                    break;

                // Explosion is instant: it applies to all ducks in view through DuckFX and calls
                // RestoreLifeX twice.
                case DuckBoostFXType.Explosion:
                    if (NumberOfDuckExplosionBoosts > 0 || freeBoosts)
                    {
                        hasBoost = true;
                        boostIndex = 4;
                        HuntController.m.duckBoostCall(OneToTurnOn);

                        DuckFX.m.AllDucksInView(DuckBoostFXType.Explosion);
                        ShotgunBulletMissManager.m.RestoreLifeX();
                        ShotgunBulletMissManager.m.RestoreLifeX();
                    }
                    break;

                // IceShot leaves hasBoost false, so pressing it plays the fail sound and spends
                // nothing.
                case DuckBoostFXType.IceShot:
                    break;
            }

            if (hasBoost)
            {
                ConsumeBoost(OneToTurnOn);

                // The sound index wraps with a modulo: with three clips, index 4 plays clip 1. If
                // there are no clips, the generic ok sound plays instead.
                if (boostIndex >= 0 && AUDIO.m.duckCalls.Length > 0)
                {
                    int tempIndex = boostIndex % AUDIO.m.duckCalls.Length;
                    AUDIO.m.playMenuSound(AUDIO.m.duckCalls[tempIndex], 0.8f, 1f);
                }
                else
                {
                    AUDIO.m.playMenuSound(AUDIO.m.sfx_ok, 0.6f, 1f);
                }

            }
            else
            {
                AUDIO.m.playMenuSound(AUDIO.m.sfx_fail, 0.6f, 1f);
            }
        }
    }

    /// <summary>
    /// Ignored during weapon select. The names must match enum member names exactly, and unknown
    /// names only log a warning.
    /// </summary>
    public void Button_Down(string button_name)
    {
        if (HuntController.m.state == HuntController.HuntState.weaponSelect)
        {
            return;
        }

        switch (button_name)
        {
            case "ChainLightning":
                TurnOnBoost(DuckBoostFXType.ChainLightning);
                break;

            case "Explosion":
                TurnOnBoost(DuckBoostFXType.Explosion);
                break;

            case "FreezeTime":
                TurnOnBoost(DuckBoostFXType.FreezeTime);
                break;

            case "IceShot":
                TurnOnBoost(DuckBoostFXType.IceShot);
                break;

            case "NoReload":
                TurnOnBoost(DuckBoostFXType.NoReload);
                break;

            case "ScoreX2":
                TurnOnBoost(DuckBoostFXType.ScoreX2);
                break;

            default:
                Debug.LogWarning("unhandled boost button pressed =" + button_name);
                break;
        }
    }
}
