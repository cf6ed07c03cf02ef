/*
 * Grants the rewards of three in-app purchase packs and drives a few small scene animations. Each
 * grant reads a hard-currency amount from a plugin variable, adds it to the player, reports the
 * sale to analytics, then awards a character or a placeable building. It then hides that pack's
 * promo button, saves, and closes the store, main menu and popups. The static grant methods reach
 * the scene instance through MainControlScript.parkSceneController, and two of them schedule their
 * success popup on it by method name.
 */
using UnityEngine;
using System.Linq;
using RGPlugins;

public partial class ParkSceneScript : MonoBehaviour
{
    /// <summary>
    /// Spawns the reward character at the home pivot of the building that belongs to an existing
    /// character, found by ID, then marks it unlocked.
    /// </summary>
    public static void UnlockStarterPack(ViewableItem item, string id)
    {
        string message = "Success! You've purchased\n" + item["Display Name"] + ".\n";

        // add currency and unlock character 
        int hcAmount = PluginsManager.GetVariableValue<int>("starter_pack_currency");
        message += string.Format("JOHN LUKE Unlocked! and Added {0} {1}", hcAmount, ToolHelper.GetCurrencyName(hcAmount, MainControlScript.CurrencyTypes.HardCurrency));
        MainControlScript.Instance.AdjustHardCurrency(hcAmount);
        
        // The analytics detail field is semicolon separated: display name, product id, last order
        // id, five empty fields, XP, level, then "Source". The last argument is the balance after
        // the grant, because AdjustHardCurrency has already run.
        Plugins.m.sendStoreRGA("Store", item["Display Name"] + ";" + id + ";" + Plugins.m.lastIapOrderId + ";;;;;;" + MainControlScript.Instance.PlayerXP + ";" + MainControlScript.Instance.PlayerLevel + ";" + "Source", "3", hcAmount.ToString(), MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.HardCurrency).ToString());

        ddCharacter jase = m.ddCharacters.FirstOrDefault(entry => entry.data.ID == Plugins.m.JaseId);
        ddCharacter jl = ddCharacter.SpawnCharacter(Plugins.m.JohnLukeId, jase.myBuilding.characterHomePivot.position, Quaternion.identity);        
        CharacterUnlockMenu.UnlockCharacter(jl.data);        

        MainControlScript.parkSceneController.StarterPackAnimButton.SetActive(false);
        MainControlScript.parkSceneController.bTweenRepeate = false;
        // Records the purchase moment as a ticks string taken from InternetChecker's clock.
        Client.SetString("StarterPack_Purchased_Time", InternetChecker.dateTimeNow.Ticks.ToString());
        MainControlScript.Save();

        // Runs after the local save above, so the async save and update works from the new
        // currency and unlock state.
        RG_AsyncMenu.Instance.TrySaveAndUpdate(true);
        Sound.Play(Sounds.Purchase);

        // Closes the store first, the main menu only if it is open, and then every remaining
        // popup.
        StoreMenuScript.Ref.CloseButton();
        if (MainMenu.Ref.isOpen)
        {
            MainMenu.Ref.CloseButton();
        }
        Popup.CloseAll("Close Button");
    }


    public static void UnlockPremiumPack(ViewableItem item, string id)
    {
        // If a concession with the bowling alley tool id already exists, the method returns before
        // anything is granted, so no currency or analytics are sent either.
        if (MainControlScript.Instance.concessionDatas.Any(a => a.toolId == Plugins.m.BowlingAlleyId))
        {
            return;
        }

        int hcAmount = PluginsManager.GetVariableValue<int>("premium_pack_currency");
        MainControlScript.Instance.AdjustHardCurrency(hcAmount);
        // Same layout as the starter pack, but the field that holds XP there is empty here,
        // leaving six empty fields before the level.
        Plugins.m.sendStoreRGA("Store", item["Display Name"] + ";" + id + ";" + Plugins.m.lastIapOrderId + ";;;;;;;" + MainControlScript.Instance.PlayerLevel + ";" + "Source", "3", hcAmount.ToString(), MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.HardCurrency).ToString ());

        // When PurchaseDecoration returns an object, it is selected and edit mode is entered so
        // the player can place the new building.
        var newObj = LayoutScript.Ref.PurchaseDecoration(Plugins.m.BowlingAlleyId, string.Empty);
        if (newObj != null)
        {
            MainControlScript.parkSceneController.SelectEditObject(newObj);
            MainControlScript.parkSceneController.EditModeNewPurchase();
        }

        MainControlScript.parkSceneController.PremiumPackAnimButton.SetActive(false);
        MainControlScript.parkSceneController.bTweenRepeate = false;
        MainControlScript.Save();

        RG_AsyncMenu.Instance.TrySaveAndUpdate(true);
        Sound.Play(Sounds.Purchase);

        StoreMenuScript.Ref.CloseButton();
        if (MainMenu.Ref.isOpen)
        {
            MainMenu.Ref.CloseButton();
        }
        Popup.CloseAll("Close Button");
        // Runs 0.3 seconds later on the scene instance, after the popups above have been closed.
        // Invoke finds the method by its name, so renaming ShowPremiumPackSuccessMsg stops the
        // popup without any error.
        MainControlScript.parkSceneController.Invoke("ShowPremiumPackSuccessMsg", 0.3f);
    }

    public static void UnlockSadiePack(ViewableItem item, string id)
    {
        // Same guard as the premium pack, keyed on the boutique's tool id.
        if (MainControlScript.Instance.concessionDatas.Any(a => a.toolId == Plugins.m.SadiesBoutiqueId))
        {
            return;
        }

        int hcAmount = PluginsManager.GetVariableValue<int>("sadie_pack_currency");
        MainControlScript.Instance.AdjustHardCurrency(hcAmount);
        Plugins.m.sendStoreRGA("Store", item["Display Name"] + ";" + id + ";" + Plugins.m.lastIapOrderId + ";;;;;;;" + MainControlScript.Instance.PlayerLevel + ";" + "Source", "3", hcAmount.ToString(), MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.HardCurrency).ToString ());

        var newObj = LayoutScript.Ref.PurchaseDecoration(Plugins.m.SadiesBoutiqueId, string.Empty);
        if (newObj != null)
        {
            MainControlScript.parkSceneController.SelectEditObject(newObj);
            MainControlScript.parkSceneController.EditModeNewPurchase();
        }

        MainControlScript.parkSceneController.SadiePackAnimButton.SetActive(false);
        MainControlScript.parkSceneController.bTweenRepeate = false;
        MainControlScript.Save();

        RG_AsyncMenu.Instance.TrySaveAndUpdate(true);
        Sound.Play(Sounds.Purchase);

        StoreMenuScript.Ref.CloseButton();
        if (MainMenu.Ref.isOpen)
        {
            MainMenu.Ref.CloseButton();
        }
        Popup.CloseAll("Close Button");
        // Invoked by name with the same 0.3 second delay, so the string must match the method
        // below.
        MainControlScript.parkSceneController.Invoke("ShowSadiePackSuccessMsg", 0.3f);
    }

    void ShowSuccessMsg()
    {
        // Builds the starter pack text from the same plugin variable used when the currency was
        // granted, so the shown amount matches.
        string message = "Success! You've purchased the \nStarter Pack.\n";

        int hcAmount = PluginsManager.GetVariableValue<int>("starter_pack_currency");
        message += string.Format("JOHN LUKE Unlocked! and Added {0} {1}", hcAmount, ToolHelper.GetCurrencyName(hcAmount, MainControlScript.CurrencyTypes.HardCurrency));

        // The callback ignores which option was chosen and always closes the store.
        MessagePopupMenu.Ref.OpenMenu("In App Purchase", message, false, null, delegate(string option)
        {
            StoreMenuScript.Ref.CloseButton();
        });
    }

    void ShowPremiumPackSuccessMsg()
    {
        string message = "Success! Granting:\nPremium Pack\n";

        int hcAmount = PluginsManager.GetVariableValue<int>("premium_pack_currency");
        message += string.Format("Congratulations! Unlocked Alan and Received {0} {1}", hcAmount, ToolHelper.GetCurrencyName(hcAmount, MainControlScript.CurrencyTypes.HardCurrency));
        
        MessagePopupMenu.Ref.OpenMenu("In App Purchase", message, false, null, delegate(string option)
        {
            StoreMenuScript.Ref.CloseButton();
        });
    }

    void ShowSadiePackSuccessMsg()
    {
        string message = "Success! Granting:\nSadie Pack\n";

        int hcAmount = PluginsManager.GetVariableValue<int>("sadie_pack_currency");
        message += string.Format("Congratulations! Unlocked Sadie and Received {0} {1}", hcAmount, ToolHelper.GetCurrencyName(hcAmount, MainControlScript.CurrencyTypes.HardCurrency));
        
        MessagePopupMenu.Ref.OpenMenu("In App Purchase", message, false, null, delegate(string option)
        {
            StoreMenuScript.Ref.CloseButton();
        });
    }

    public void ShowPerfectIndicator()
    {
        // The tween component is enabled before it plays forward, so that it actually runs.
        PerfectIndicatorTween.enabled = true;
        PerfectIndicatorTween.Play(true);
    }

    public void HidePerfectIndicator()
    {
        // Plays the same tween in reverse to hide the indicator.
        PerfectIndicatorTween.Play(false);
    }

    void OnPerfectAnimFinished()
    { 
        // Hides the indicator 3 seconds after the show animation finishes, again looked up by
        // method name.
        Invoke("HidePerfectIndicator",3f);
    }

    void goLateFunc()
    {
        // Turns off the icon panel.
        IconPanel.SetActive(false);
    }
}
