// Stand-in for NGUI's TweenColor: tweens the color of the widget on the same object from 'from' to 'to'.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float factor)
	{
		GetComponent<UIWidget>().color = Color.Lerp(from, to, factor);
	}
}
