/// <summary>
/// An item's rarity, written by name in the "Rarity" property (e.g. "rare").
/// </summary>
public enum Rarity
{
	common,
	uncommon,
	rare
}
