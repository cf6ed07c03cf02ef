using UnityEngine;

/// <summary>
/// Sizes the background to the number of visible side buttons and moves the inventory button into
/// the first free slot.
/// </summary>
public class SliderMenu : MonoBehaviour {
	public Vector3 SingleItemScale;
	public Vector3 TwoItemScale;
	public Vector3 ThreeItemScale;
	public Vector3 FourItemScale;
	public Vector3 FiveItemScale;
	public GameObject BG;
	public GameObject VideoButton;
	public GameObject CloudButton;
	public GameObject InventoryButton;
	public Vector3 CloudButtonPos;
	public Vector3 VideoButtonPos;
	public Vector3 InventoryButtonPos;

	/// <summary>
	/// The cloud button counts as shown only while its local y is above -3; lower positions mean it
	/// has been moved out of view.
	/// </summary>
	public void SetScale()
	{
		// scale is 3 items because the first 2 are buttons (video, cloud save) the third one are buttons that are 
		// active all the time (Quests menu, Mission Menu, Info Menu, GroupDonation Menu)
		BG.transform.localScale = ThreeItemScale;
		
		//check conditions
		if(VideoButton == null || VideoButton.activeSelf == false)
		{
			//if cloud save is on, and there is no video
			if(CloudButton.transform.localPosition.y > -3.0f)
			{
				// With no video button the cloud button moves up into the video slot.
				BG.transform.localScale = TwoItemScale;
				CloudButton.transform.localPosition = VideoButtonPos;
			}
			else
			{
				BG.transform.localScale = SingleItemScale;
			}
		}
		else if(CloudButton.transform.localPosition.y < -3.0f || CloudButton.gameObject.activeSelf == false)
		{
			//if video is on and cloud is off
			if(VideoButton.activeSelf == true)
			{
				BG.transform.localScale = TwoItemScale;
			}
			else
			{
				BG.transform.localScale = SingleItemScale;
			}
		}
		// The inventory button adds one step to the scale chosen above; for example, Two becomes
		// Three and it takes the cloud slot.
		if(InventoryButton && InventoryButton.activeSelf)
		{
			//if all buttons are off
			if(BG.transform.localScale == SingleItemScale)
			{
				BG.transform.localScale = TwoItemScale;
				InventoryButton.transform.localPosition = VideoButtonPos;
			}
			//if two buttons are on
			else if(BG.transform.localScale == TwoItemScale)
			{
				BG.transform.localScale = ThreeItemScale;
				InventoryButton.transform.localPosition = CloudButtonPos;
			}
			else if(BG.transform.localScale == ThreeItemScale)
			{
				BG.transform.localScale = FourItemScale;
				InventoryButton.transform.localPosition = InventoryButtonPos;
			}
			else if(BG.transform.localScale == FourItemScale)
			{
				BG.transform.localScale = FiveItemScale;
				InventoryButton.transform.localPosition = InventoryButtonPos;
			}
		}
	}
}
