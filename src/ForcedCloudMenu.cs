/*
 * Holds the cloud popup's objects, text meshes, buttons and flags for inspector wiring; its only
 * behaviour, TimeToLoad, deactivates the popup.
 */
using UnityEngine;

public class ForcedCloudMenu : MonoBehaviour 
{
	
	public GameObject Popup;
	public GameObject Popup_Error;
	
	public tk2dTextMesh Popup_Text;
	public tk2dTextMesh Cloud_Text;
	public tk2dTextMesh Login_Text;
	
	
	public bool LOAD = false;
	private bool SHOW_ERROR = false;
	private bool SHOW_ERROR_TEST = false;
	
	public ReportButton Load_Button;
	public ReportButton Save_Button;
	public ReportButton Login_Button;
	
	public void TimeToLoad()
	{
		Popup.SetActive(false);
	}
}
