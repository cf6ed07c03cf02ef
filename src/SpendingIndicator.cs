/*
 * Shows a short spending popup made of an amount label and an icon, each animated by a position
 * tween and a color tween. Awake rewinds and disables all four tweens and hides the object.
 * ShowIndicator fills in the text and icon, activates the object and replays the tweens from the
 * start. Hide deactivates the object and rewinds the tweens again. Both the amount and icon
 * objects must carry both tween components.
 */
using UnityEngine;

public class SpendingIndicator : MonoBehaviour {
	public UILabel amount;
	public Transform icon;
	
	Transform parent;

	/// <summary>
	/// Requires the parent to carry a UIAnchor; the camera is read from it on every access.
	/// </summary>
	public Camera UiCamera { get {
			return transform.parent.GetComponent<UIAnchor>().uiCamera;
		}
	}
	
	void Awake()
	{
		//reset values
		amount.gameObject.GetComponent<TweenPosition>().Reset();
		amount.gameObject.GetComponent<TweenColor>().Reset();
		
		//disable values
		amount.gameObject.GetComponent<TweenPosition>().enabled = false;
		amount.gameObject.GetComponent<TweenColor>().enabled = false;

		//reset values
		icon.gameObject.GetComponent<TweenPosition>().Reset();
		icon.gameObject.GetComponent<TweenColor>().Reset();

		//disable values
		icon.gameObject.GetComponent<TweenPosition>().enabled = false;
		icon.gameObject.GetComponent<TweenColor>().enabled = false;

		//deactivate
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Function to show the coin/bettle spending interface
	/// </summary>
	/// <param name="inSpriteName">Icon to show.</param>
	/// <param name="inAmount">Amount text to show.</param>
	public void ShowIndicator(string inSpriteName, string inAmount)
	{
		//members of the spending indicator
		amount.text = inAmount;
		// The icon keeps its size and aspect ratio whatever the sprite's shape.
		icon.SetIconKeepSizePreserveRatio(inSpriteName);
		
		//activate
		gameObject.SetActive(true);

		//enable and play tween members
		amount.gameObject.GetComponent<TweenPosition>().enabled = true;
		amount.gameObject.GetComponent<TweenColor>().enabled = true;

		// Rewinding before each forward play makes every showing start from the tween's first
		// frame, even if an earlier one was cut off midway.
		amount.gameObject.GetComponent<TweenPosition>().Reset();
		amount.gameObject.GetComponent<TweenColor>().Reset();

		amount.gameObject.GetComponent<TweenPosition>().Play(true);
		amount.gameObject.GetComponent<TweenColor>().Play(true);

		//icon
		icon.gameObject.GetComponent<TweenPosition>().enabled = true;
		icon.gameObject.GetComponent<TweenColor>().enabled = true;

		icon.gameObject.GetComponent<TweenPosition>().Reset();
		icon.gameObject.GetComponent<TweenColor>().Reset();

		icon.gameObject.GetComponent<TweenPosition>().Play(true);
		icon.gameObject.GetComponent<TweenColor>().Play(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);

		amount.gameObject.GetComponent<TweenPosition>().enabled = false;
		amount.gameObject.GetComponent<TweenColor>().enabled = false;

		// Rewinding here as well leaves the tweens at their start while the popup is hidden.
		amount.gameObject.GetComponent<TweenPosition>().Reset();
		amount.gameObject.GetComponent<TweenColor>().Reset();

		icon.gameObject.GetComponent<TweenPosition>().enabled = false;
		icon.gameObject.GetComponent<TweenColor>().enabled = false;

		icon.gameObject.GetComponent<TweenPosition>().Reset();
		icon.gameObject.GetComponent<TweenColor>().Reset();
	}
}
