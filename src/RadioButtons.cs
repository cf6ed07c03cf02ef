using UnityEngine;

/// <summary>
/// A group of buttons of which one is on: tapping a child GpcBtn selects it. Every button's child
/// "Selected" is shown only on the selected one.
/// </summary>
public class RadioButtons : MonoBehaviour
{
	GpcBtn _selected;
	internal GpcBtn selected
	{
		get { return _selected; }
		set
		{
			_selected = value;
			foreach (GpcBtn btn in GetComponentsInChildren<GpcBtn>(true))
			{
				Transform mark = btn.transform.FindChild("Selected");
				if (mark != null)
					mark.SetActive(btn == _selected);
			}
		}
	}

	void Start()
	{
		foreach (GpcBtn btn in GetComponentsInChildren<GpcBtn>(true))
			btn.OnClickCallback += OnClickedButton;
	}

	void OnClickedButton(GpcBtn btn)
	{
		selected = btn;
	}
}
