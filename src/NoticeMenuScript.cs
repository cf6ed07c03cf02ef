/*
 * Shows two kinds of notice: a general message menu that closes itself after a timeout, and a
 * purchase-failure window naming the currency that was short. SetMessage(text, seconds) sets the
 * fadeTime deadline and opens the menu. Update then calls CloseButton once that time has passed. A
 * negative fadeTime disables both the auto-close and CloseButton itself.
 */
using UnityEngine;

public class NoticeMenuScript : MenuScript
{
	
	public UILabel messageText;

	private float fadeTime;

	public UILabel currencyPopupText;
	public GameObject purchaseFailWindow;
	
	void Start () 
	{
		if (purchaseFailWindow)
		{
			purchaseFailWindow.SetActive(false);
		}
	}
	
	/// <summary>
	/// Only fills in the popup text and shows purchaseFailWindow; it does not touch fadeTime or
	/// open the menu. For event currency with a null or empty ID, the previous popup text is left
	/// as it was.
	/// </summary>
	public void SetMessage(MainControlScript.CurrencyTypes curType, float seconds, string eventCurrencyID)
	{
		if (curType != MainControlScript.CurrencyTypes.EventCurrency)
		{
			currencyPopupText.text = string.Format("You don't have enough {0} to buy this", ToolHelper.GetCurrencyName((int)ToolHelper.AssetTextType.ShopText, curType));
		}
		else
		{
			if (!string.IsNullOrEmpty(eventCurrencyID))
			{
				currencyPopupText.text = string.Format("You don't have enough {0} to buy this", ToolHelper.GetCurrencyName((int)ToolHelper.AssetTextType.ShopText, eventCurrencyID));
			}
		}
		
		if (purchaseFailWindow)
		{
			purchaseFailWindow.SetActive(true);
		}
	}
	
	public void ClosePurchaseFailWindow()
	{
		if (purchaseFailWindow)
		{
			purchaseFailWindow.SetActive(false);
		}
	}
	
	public void SetMessage(string text, float seconds)
	{
		// A non-negative timeout becomes an absolute deadline on the unscaled clock, so 3 seconds
		// set at 10.0 gives fadeTime 13.0. A negative value is stored as is and marks the message
		// as staying open.
		if (seconds >= 0)
		{
			fadeTime = Time.realtimeSinceStartup + seconds;
		}
		else
		{
			fadeTime = seconds;
		}
	
		messageText.text = text;
	
		OpenMenu();
	}
	
	public void Update()
	{
		// Closes only while menuRoot is still active, so an already closed menu is not closed
		// again every frame.
		if (fadeTime >= 0 && Time.realtimeSinceStartup > fadeTime)
		{
			if (menuRoot.activeSelf == true)
			{
				CloseButton();
			}
		}
	}
	
	//use to trigger CloseButton too.
	public void ManuallyCloseNoticeMenu()
	{
		CloseButton();
	}
	
	public override void CloseButton()
	{
		// Moving the deadline 5 seconds ahead after closing keeps Update from calling CloseButton
		// again on the next frames; at 13.01 the new fadeTime becomes 18.01.
		if (fadeTime >= 0)
		{
			fadeTime = Time.realtimeSinceStartup + 5f;
			base.CloseButton();
		}
	}
}
