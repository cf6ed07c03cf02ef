/// <summary>
/// An item bought while in a hunt menu.
/// </summary>
public class StoreItem
{
}
