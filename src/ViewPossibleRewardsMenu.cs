/*
 * Popup that lists the rewards an item can grant. OpenMenu asks Popup to open the panel, and its
 * open callback clones a template row for each reward from Rewards.GetRewardsUiData, fills in text
 * and icons, then lays out the grid. The clones are tracked in uiItems and destroyed in CloseNow.
 * Closing goes through Popup.Close, whose close callback runs the base close and then the caller's
 * callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ViewPossibleRewardsMenu : MenuScript
{
    /// <summary>
    /// Holds the most recently awakened instance, set in Awake.
    /// </summary>
    public static ViewPossibleRewardsMenu Ref;

    internal UIDraggablePanel dragPanel;
    internal UIGrid grid;
    Transform itemTemplate;

    internal List<Transform> uiItems = new List<Transform>();

    void Awake() {
        Ref = this;
        itemTemplate = transform.FindRecursive( "ItemTemplate" );
        dragPanel = transform.FindRecursive( "DragPanel" ).GetComponent<UIDraggablePanel>();
        grid = transform.FindRecursive( "Grid" ).GetComponent<UIGrid>();
    }

    // Use this for initialization
    protected override void Start() {
        base.Start();
    }


    public void OpenMenu(string title, ViewableItem item, string rewardGroup = null, Action OnClosedCallback = null ) {
        Popup.Open("ViewPossibleRewardsMenu"
            , delegate(Transform obj) {
                OpenMenu();
                obj.FindRecursive( "TitleText" ).SetText( title );
                // The template is active only while rows are copied from it and is hidden again
                // after the loop.
                itemTemplate.SetActive( true );
                List<SerializableSortedStrings> rewards = Rewards.GetRewardsUiData( item, true, false, false, rewardGroup, true );
                foreach ( var reward in rewards ) {
                    Transform newItem = itemTemplate.CopyNGUI();
                    uiItems.Add( newItem );
                    string textStr = string.Empty;
                    // The amount prefix is left out when empty or exactly "1", e.g. "3 Gem" versus
                    // "Gem".
                    if (!string.IsNullOrEmpty( reward["Amount"] ) && reward["Amount"] != "1") {
                        textStr += reward["Amount"] + " ";
                    }

                    // Currency and XP rewards show only their amount, with no display name.
                    if(reward["metricType"] != "SoftCurrency" && reward["metricType"] != "XP" && reward["metricType"] != "HardCurrency") {
                        textStr += reward["Display Name"];
                    }
                    newItem.FindRecursive( "Desc" ).SetText( textStr );

                    Transform itemIcon = newItem.FindRecursive( "Icon" );
                    Transform qMarkIcon = newItem.FindRecursive( "QuestionMarkIcon" );
                    // When the reward icon cannot be set, the question mark icon is shown instead.
                    if (itemIcon.SetIconKeepSizePreserveRatio( reward.GetIconPathWithName(), true )) {
                        itemIcon.SetActive( true );
                        qMarkIcon.SetActive( false );
                    } else {
                        itemIcon.SetActive( false );
                        qMarkIcon.SetActive( true );
                    }

                    // When no rarity icon is set, the item icon is scaled up by 1.59.
                    if(!newItem.FindRecursive( "RarityCircle" ).SetRarityIcon( reward )) {
                        itemIcon.localScale *= 1.59f;
                    }
                }
                itemTemplate.SetActive( false );

                // Layout is recomputed once all rows exist, and the scroll view is reset to its
                // start.
                grid.Reposition();
                dragPanel.ResetPosition();
            }, delegate(Transform obj) {
                // Calls the base close directly, because this class's CloseButton override would
                // call Popup.Close again.
                base.CloseButton();
                if (OnClosedCallback != null) {
                    OnClosedCallback();
                }
            } );
    }

    protected override void CloseNow() {
        base.CloseNow();

        // Destroys every cloned row and empties the list, so the next OpenMenu starts with no
        // rows.
        foreach ( var item in uiItems ) {
            item.gameObject.SetActive( false );
            Destroy( item.gameObject );
        }
        uiItems.Clear();
    }

    public override void CloseButton() {
        Popup.Close();
    }

    protected override void OnGetEscapeKeyUp() {
        if(isOpen && closeOnGetEscapeKeyUp) {
            Popup.Close();
        }
    }
}
