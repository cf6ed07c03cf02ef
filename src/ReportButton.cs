using System;
using UnityEngine;

/// <summary>
/// A button of the hunt's UI. A touch on it reports Button_Down(Button_Name) when it goes down and
/// Button_Pressed(Button_Name) when it is released on the button, to Report_To or else to the menu that
/// has control. Touches come from INPUT (OnCursorDown/Up/Exit) or as a press and click (OnPress/OnClick).
/// </summary>
public class ReportButton : MonoBehaviour
{
	/// <summary>The id the button reports; the object's name when empty.</summary>
	public string Button_Name;
	/// <summary>The object told of the presses; the current menu when null. Set by code, never a stand-in.</summary>
	[NonSerialized]
	public GameObject Report_To;
	public Action<ReportButton> OnClickCallback;
	/// <summary>NotActive makes a press sound the fail sound: the button's action can't run now.</summary>
	public AudioClips soundClip = AudioClips.Select;

	bool buttonEnabled = true;
	bool pressed;

	public void Enable(bool enable)
	{
		buttonEnabled = enable;
		if (!enable)
		{
			CancelButton();
		}
	}

	public void SetText(string text)
	{
		tk2dTextMesh textMesh = GetComponentInChildren<tk2dTextMesh>(true);
		if (textMesh != null)
		{
			textMesh.text = text;
			textMesh.Commit();
		}
	}

	/// <summary>Drops a press without reporting it; cursorGone when the touch holding it has ended.</summary>
	public void CancelButton(bool cursorGone = false)
	{
		SetPressed(false);
		if (!cursorGone && INPUT.Cursors != null)
		{
			foreach (Cursor c in INPUT.Cursors.Values)
			{
				if (c.buttonTouched == this)
				{
					c.buttonTouched = null;
				}
			}
		}
	}

	void OnPress(bool isDown)
	{
		if (!isDown)
		{
			return;
		}
		if (!buttonEnabled)
		{
			return;
		}
		SetPressed(true);
		if (soundClip == AudioClips.NotActive && AUDIO.m != null)
		{
			AUDIO.m.playMenuSound(AUDIO.m.sfx_fail);
		}
		Report("Button_Down");
	}

	void OnClick()
	{
		if (!buttonEnabled || !pressed)
		{
			return;
		}
		SetPressed(false);
		if (OnClickCallback != null)
		{
			OnClickCallback(this);
		}
		Report("Button_Pressed");
	}

	void OnCursorDown(int cursorId)
	{
		OnPress(true);
		Cursor c;
		if (pressed && INPUT.Cursors.TryGetValue(cursorId, out c))
		{
			c.buttonTouched = this;
		}
	}

	void OnCursorUp(int cursorId)
	{
		OnClick();
		Cursor c;
		if (INPUT.Cursors.TryGetValue(cursorId, out c) && c.buttonTouched == this)
		{
			c.buttonTouched = null;
		}
	}

	void OnCursorExit(int cursorId)
	{
		CancelButton();
	}

	void SetPressed(bool down)
	{
		pressed = down;
		// the "On" child is the pressed look of the button
		Transform on = transform.Find("On");
		if (on != null)
		{
			on.gameObject.SetActive(down);
		}
	}

	void Report(string message)
	{
		GameObject receiver = Report_To;
		if (receiver == null && MenuController._currentMenu != null)
		{
			receiver = MenuController._currentMenu.gameObject;
		}
		if (receiver != null)
		{
			receiver.SendMessage(message, string.IsNullOrEmpty(Button_Name) ? name : Button_Name, SendMessageOptions.DontRequireReceiver);
		}
	}
}
