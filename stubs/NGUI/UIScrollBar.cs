// Stand-in for NGUI's UIScrollBar: keeps its scroll value, bar size and alpha; a UIDraggablePanel follows its value. Nothing is drawn.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	float mValue;
	float mSize = 1f;

	public float alpha = 1f;

	public float scrollValue
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}

	public float barSize
	{
		get { return mSize; }
		set { mSize = Mathf.Clamp01(value); }
	}
}
