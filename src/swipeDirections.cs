/// <summary>
/// Direction of a swipe; after None, counter-clockwise from right in steps of 45 degrees (INPUT relies on this order).
/// </summary>
public enum swipeDirections
{
	None,
	toRight,
	toUpRight,
	toUp,
	toUpLeft,
	toLeft,
	toDownLeft,
	toDown,
	toDownRight
}
