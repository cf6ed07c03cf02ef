/// <summary>
/// One event currency: its ID and data row from Group_EventCurrencies and the player's amount.
/// </summary>
public class CurrencyDesc
{
	public string ID;
	public ViewableItem data;
	public int Amount;
}
