using UnityEngine;

/// <summary>
/// The price tag over a land expansion plot in edit mode.
/// </summary>
public class LandExpansionInfo : MonoBehaviour
{
	public UILabel costLabel;
	public UISprite currencyIcon;

	public void SetupIndicator(string cost, string currencyIconSprite)
	{
		costLabel.text = cost;
		currencyIcon.spriteName = currencyIconSprite;
	}
}
