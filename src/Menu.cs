/// <summary>
/// Which menu INPUT is serving.
/// </summary>
public enum Menu
{
	None
}
