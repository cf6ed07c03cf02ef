// Stand-in for Unity's Input: the mouse, touches and keys that the Player's typed actions set for a frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		LeftShift = 304, LeftControl = 306, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly List<KeyCode> releaseNext = new List<KeyCode>();
		static bool mouseDown, mouseHeld, mouseUp, releaseMouseNext;
		static readonly List<Touch> touchList = new List<Touch>();

		public static Vector3 mousePosition { get; private set; }
		public static bool touchSupported { get { return true; } }
		public static bool multiTouchEnabled = true;
		public static bool anyKey { get { return held.Count > 0 || mouseHeld; } }
		public static bool anyKeyDown { get { return down.Count > 0 || mouseDown; } }
		public static int touchCount { get { return touchList.Count; } }
		public static Touch[] touches { get { return touchList.ToArray(); } }
		/// <summary>
		/// Always zero here; on a device Unity gives the accelerometer's reading.
		/// </summary>
		public static Vector3 acceleration { get { return Vector3.zero; } }

		public static Touch GetTouch(int index) { return touchList[index]; }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		/// <summary>
		/// Always false in this stub; Unity reads the named key and throws for a name it does not
		/// know.
		/// </summary>
		public static bool GetKeyDown(string key) { return false; }
		/// <summary>
		/// Only button 0 is ever reported as down, held or up here; Unity also reports buttons 1
		/// and 2.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
		/// <summary>
		/// Axes and buttons always read 0 or false here, whatever the name; Unity returns their
		/// input and throws for one that is not set up.
		/// </summary>
		public static float GetAxis(string axisName) { return 0f; }
		public static float GetAxisRaw(string axisName) { return 0f; }
		public static bool GetButton(string buttonName) { return false; }
		public static bool GetButtonDown(string buttonName) { return false; }
		public static bool GetButtonUp(string buttonName) { return false; }
		public static string[] GetJoystickNames() { return new string[0]; }

		/// <summary>A key goes down for the next frame and comes up the frame after.</summary>
		internal static void PressKey(KeyCode key)
		{
			down.Add(key);
			held.Add(key);
			releaseNext.Add(key);
		}

		/// <summary>The mouse and one touch go down at a screen point for a frame and come up the frame after.</summary>
		internal static void Press(Vector3 screenPoint)
		{
			mousePosition = screenPoint;
			mouseDown = mouseHeld = true;
			releaseMouseNext = true;
			touchList.Clear();
			touchList.Add(new Touch { fingerId = 0, position = screenPoint, tapCount = 1, phase = TouchPhase.Began });
		}

		/// <summary>One finger at a screen point in a phase of its stroke (Began, Moved, Ended), for this frame; the mouse follows it.</summary>
		internal static void Touch(Vector3 screenPoint, TouchPhase phase, Vector2 delta)
		{
			mousePosition = screenPoint;
			mouseDown = phase == TouchPhase.Began;
			mouseHeld = phase != TouchPhase.Ended;
			mouseUp = phase == TouchPhase.Ended;
			releaseMouseNext = false;
			touchList.Clear();
			touchList.Add(new Touch { fingerId = 0, position = screenPoint, deltaPosition = delta, tapCount = 1, phase = phase });
		}

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
			foreach (KeyCode k in releaseNext) { held.Remove(k); up.Add(k); }
			releaseNext.Clear();
			mouseDown = mouseUp = false;
			if (touchList.Count > 0 && touchList[0].phase == TouchPhase.Ended) touchList.Clear();
			if (releaseMouseNext)
			{
				releaseMouseNext = false;
				mouseHeld = false;
				mouseUp = true;
				if (touchList.Count > 0) { Touch t = touchList[0]; t.phase = TouchPhase.Ended; touchList[0] = t; }
			}
		}

		internal static void Reset()
		{
			down.Clear(); held.Clear(); up.Clear(); releaseNext.Clear(); touchList.Clear();
			mouseDown = mouseHeld = mouseUp = releaseMouseNext = false;
		}
	}
}
