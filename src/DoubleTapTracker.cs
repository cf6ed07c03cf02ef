using UnityEngine;

/// <summary>
/// A tap that hit no button, kept for a few frames so that a second tap close to it makes a double tap.
/// </summary>
public class DoubleTapTracker
{
	public Cursor c;
	public int downFrame;
	public Vector3 position;

	public DoubleTapTracker(Cursor cursor)
	{
		c = cursor;
		downFrame = Time.frameCount;
		position = cursor.current_position;
	}
}
