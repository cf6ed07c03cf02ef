/*
 * Shows an exit-confirmation menu when escape is released and quits the application once the exit
 * is confirmed.
 */
using UnityEngine;
using System.Linq;
using RGSK;

public class ExitAppConfirmMenu : MenuScript
{
    // Use this for initialization
    protected override void Start() {
        base.Start();
    }

    public override void CloseButton() {
        base.CloseButton();
    }

    public override void OpenMenu() {
        base.OpenMenu();
    }

    protected override void OnGetEscapeKeyUp()
    {
        if (!isOpen)
        {
            if (ParkSceneScript.m.parkState == ParkSceneScript.ParkSceneStates.Normal)
            {
                if (!Popup.IsOpen && !ParkSceneScript.m.MenuRootsToCheck.Any(menu => menu && menu.activeInHierarchy))   // no menus are open
                {
                    // Every registered menu must be non-null and must have closed more than 0.1 s
                    // ago in real time; a menu closed within that window blocks opening.
                    if (MenuScript.allMenus.TrueForAll(menu => menu != null && (Time.realtimeSinceStartup - menu.lastCloseTime > 0.1f)))
                        OpenMenu();
                }
            }
        }
        else if (closeOnGetEscapeKeyUp)
        {
            CloseButton();
        }
    }

    void ConfirmExitAppButton()
    {
        Application.Quit();
    }
}
