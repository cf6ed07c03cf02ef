/*
 * A building that spawns one character at a home pivot and links the two. It draws that pivot as a
 * cyan cube in the editor.
 */
using UnityEngine;

public class ddBuilding : MonoBehaviour {
    public ddCharacter myCharacter;
    public Transform characterHomePivot;

    // Use this for initialization
    void Start() {
        
    }

    public ddCharacter SpawnCharacter(ViewableItem characterData) {
        
        if(characterData == null) {
            Debug.LogError("null characterData", this);
            return null;
        }

        Vector3 spawnPoint;
        // With no pivot assigned, one is created 6 units in front of the building and kept, so
        // later spawns reuse it.
        if(characterHomePivot != null) {
            spawnPoint = characterHomePivot.position;
        } else {
            spawnPoint = transform.position + transform.forward * 6;
            characterHomePivot = new GameObject("GeneratedHomePivot").transform;
            characterHomePivot.ParentTo( this, false );
            characterHomePivot.position = spawnPoint;
        }

        GameObject newChar = Instantiate( MainControlScript.parkSceneController.CharacterContollerPrefab, spawnPoint, Quaternion.identity ) as GameObject;

        newChar.transform.parent = characterHomePivot;

        // The character data reaches the spawned object's Setup through SendMessage.
        newChar.SendMessage( "Setup", characterData );

        // myCharacter is null when the prefab has no ddCharacter, and that null is returned.
        myCharacter = newChar.GetComponentInChildren<ddCharacter>();
        if(myCharacter != null) {
            myCharacter.myBuilding = this;
        }

        return myCharacter;
    }

    private void OnDrawGizmos() {
        if(characterHomePivot != null) {
            Gizmos.color = Color.cyan;
            Gizmos.DrawCube( characterHomePivot.position, new Vector3( 0.2f, 0.2f, 0.2f ) );
        }
    }

}
