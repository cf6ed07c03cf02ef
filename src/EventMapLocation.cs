/*
 * Scene marker for an event building spot. It shows an inactive root until StartEvent loads the
 * event's building prefab under its spawn point and possibly spawns its character. EndEvent tears
 * these down and restores the inactive root. A child button opens the event start menu while an
 * event is attached.
 */
using UnityEngine;
using ObjectCreation;

public class EventMapLocation : MonoBehaviour
{
    public int priority;

    Transform activeRoot;
    Transform inactiveRoot;
    Transform buildingSpawn;

    ObmeliaBtn myBtn;

    /// <summary>
    /// Set by StartEvent and cleared by EndEvent; OpenEventMenu does nothing while it is null.
    /// </summary>
    internal EventData eventData;
    ViewableItem characterData;
    GameObject building;
    ddBuilding buildingDD;
    ddCharacter characterDD;
    
    void Awake()
    {
        activeRoot   = transform.FindChild("EventActiveRoot");
        inactiveRoot = transform.FindChild("EventInactiveRoot");
        buildingSpawn = transform.FindRecursive("BuildingSpawn");

        myBtn = GetComponentInChildren<ObmeliaBtn>();
        myBtn.OnClickCallback += OpenEventMenu;
		// The button's renderer is removed when present, so the button stays clickable without
		// drawing.
		if(myBtn.renderer) Destroy(myBtn.renderer);
        activeRoot.SetActive(false);
        inactiveRoot.SetActive(true);
    }

    public void StartEvent(EventData eventData)
    {
        this.eventData = eventData;
        characterData = GenericEditor.GetItem(eventData.data["Character"]);
        activeRoot.SetActive(true);
        inactiveRoot.SetActive(false);
        // Loaded from "Event Buildings/" and parented to the spawn point. If the load fails, no
        // building or character appears.
        building = ObjectCreation.Res.Load(eventData.data["Prefab"], "Event Buildings/");
        if (building)
        {
            building.transform.parent = buildingSpawn;
            building.transform.localPosition = Vector3.zero;
            building.transform.localRotation = Quaternion.identity;
            buildingDD = building.GetComponent<ddBuilding>();

            // The character is spawned only when its ID is not in the "Event_CharactersPurchased"
            // string.
            if (characterData && !Client.GetString("Event_CharactersPurchased").Contains(characterData.ID) && buildingDD && characterData)
            {
                characterDD = buildingDD.SpawnCharacter(characterData);
            }

        }
    }

    public void EndEvent()
    {
        if (building)
        {
            Destroy(building);
        }
        // A purchased character is left in place; only unpurchased ones are removed.
        if(characterDD && !Client.GetString("Event_CharactersPurchased").Contains(characterData.ID))
        {
            characterDD.Destroy();
        }
        eventData = null;
        activeRoot.SetActive(false);
        inactiveRoot.SetActive(true);
    }

    private void OpenEventMenu(ObmeliaBtn btn)
    {
        // Ignores clicks from other buttons and only opens the menu when the park scene is in its
        // Normal state.
        if (btn == myBtn && eventData && MainControlScript.parkSceneController.parkState == ParkSceneScript.ParkSceneStates.Normal)
        {
            EventStartMenu.Ref.OpenMenu(eventData, "Event_Building");
        }
    }


}
