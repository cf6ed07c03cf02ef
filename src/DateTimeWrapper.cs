using System;

/// <summary>
/// A DateTime kept by reference, so a timer's finish time can be shared, left null when there is
/// none, and moved in place. It reads as its DateTime wherever one is expected.
/// </summary>
public class DateTimeWrapper
{
	public DateTime time;

	public DateTimeWrapper(DateTime time)
	{
		this.time = time;
	}

	public static implicit operator DateTime(DateTimeWrapper wrapper)
	{
		return wrapper.time;
	}
}
