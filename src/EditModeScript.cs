/*
 * While the park is in Edit state, enables click checking on this object's ClickControllerScript
 * each frame. It selects this object as the edit object if it is not already selected. Once it is
 * selected, it asks LayoutScript to check its move whenever the click is released on or off the
 * object.
 */
#pragma warning disable 168

using UnityEngine;


public class EditModeScript : MonoBehaviour {
	
	private ClickControllerScript ccs;
	
	// Use this for initialization
	void Start () 
	{
		ccs = GetComponent<ClickControllerScript>();
		ccs.dragPlane = MainControlScript.Instance.CameraDragPlane.collider;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(MainControlScript.parkSceneController.parkState == ParkSceneScript.ParkSceneStates.Edit)
		{
			ccs.check = true;
			
			if(MainControlScript.parkSceneController.CurrentEditObject == gameObject)
			{
				if(ccs.state == ClickControllerScript.ClickStates.Released || ccs.state == ClickControllerScript.ClickStates.ReleasedOff)
				{
					LayoutScript.Ref.checkObjectMove(gameObject);
				}	
			}
			else
			{
				MainControlScript.parkSceneController.SelectEditObject(gameObject);
			}
		}
	}
}
