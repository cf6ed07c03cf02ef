using System;
using UnityEngine;

/// <summary>
/// The park's touch input, read once a frame by MainControlScript.Update: the device touches, or the
/// left mouse button standing in for one touch. Also raises OnGetEscapeKeyUp for the back button.
/// </summary>
public class GameInputClass
{
	/// <summary>A touch this frame; a class so that callers can end it by setting phase.</summary>
	public class InputTouch
	{
		public TouchPhase phase = TouchPhase.Canceled;
		public Vector2 position;
		public Vector2 deltaPosition;
	}

	public static Action OnGetEscapeKeyUp;

	/// <summary>While false no touches are reported.</summary>
	public bool enabled = true;
	public bool backButtonEnabled = true;
	/// <summary>This frame's touches; null until the next Update.</summary>
	public InputTouch[] Touches;

	Vector2 lastMousePosition;

	public void Update()
	{
		if (backButtonEnabled && Input.GetKeyUp(KeyCode.Escape) && OnGetEscapeKeyUp != null)
		{
			OnGetEscapeKeyUp();
		}

		if (!enabled)
		{
			Touches = new InputTouch[0];
			return;
		}

		if (Input.touchCount > 0)
		{
			Touches = new InputTouch[Input.touchCount];
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				Touches[i] = new InputTouch { phase = touch.phase, position = touch.position, deltaPosition = touch.deltaPosition };
			}
			return;
		}

		// The mouse plays one finger: down begins, held moves or stays, up ends.
		Vector2 mousePosition = Input.mousePosition;
		InputTouch mouse = new InputTouch { position = mousePosition, deltaPosition = mousePosition - lastMousePosition };
		if (Input.GetMouseButtonDown(0))
		{
			mouse.phase = TouchPhase.Began;
			mouse.deltaPosition = Vector2.zero;
		}
		else if (Input.GetMouseButton(0))
		{
			mouse.phase = mouse.deltaPosition.sqrMagnitude > 0 ? TouchPhase.Moved : TouchPhase.Stationary;
		}
		else if (Input.GetMouseButtonUp(0))
		{
			mouse.phase = TouchPhase.Ended;
		}
		lastMousePosition = mousePosition;
		Touches = mouse.phase == TouchPhase.Canceled ? new InputTouch[0] : new InputTouch[] { mouse };
	}

	/// <summary>
	/// The touch at index, or a Canceled one when there are not that many.
	/// </summary>
	public InputTouch GetTouch(int index)
	{
		if (Touches == null || index >= Touches.Length)
		{
			return new InputTouch();
		}
		return Touches[index];
	}
}
