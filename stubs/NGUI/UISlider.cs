// Stand-in for NGUI's UISlider: keeps its value between 0 and 1 and tells its receiver when a finger moves it; nothing is drawn.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public delegate void OnValueChange(float val);

	/// <summary>The slider whose change is being reported.</summary>
	public static UISlider current;

	/// <summary>The object that hears of a change, by functionName with the new value.</summary>
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	public OnValueChange onValueChange;

	float mValue = 1f;

	public float sliderValue
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			current = this;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, mValue, SendMessageOptions.DontRequireReceiver);
			if (onValueChange != null) onValueChange(mValue);
			current = null;
		}
	}
}
