// Stand-in for NGUI's UIDraggablePanel: moves its own transform over its content when dragged, reset or scrolled by its scroll bar; nothing is clipped or drawn.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public UIScrollBar horizontalScrollBar;
	/// <summary>Set to put the panel back at its start on the next Update.</summary>
	public bool repositionClipping;

	Vector3 mStartPosition;
	float mAppliedScroll;

	void Awake()
	{
		mStartPosition = transform.localPosition;
	}

	void Update()
	{
		if (repositionClipping)
		{
			repositionClipping = false;
			ResetPosition();
		}
		// A scroll value set on the bar moves the panel, as dragging the bar would.
		if (horizontalScrollBar != null && horizontalScrollBar.scrollValue != mAppliedScroll)
		{
			SetDragAmount(horizontalScrollBar.scrollValue, DragAmount().y, true);
		}
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
	}

	public void ResetPosition()
	{
		SetDragAmount(0f, 0f, true);
	}

	/// <summary>Scrolls to x (0 left edge, 1 right edge) and y (0 top, 1 bottom) of the content.</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Vector2 reach = Reach();
		transform.localPosition = new Vector3(mStartPosition.x - x * reach.x, mStartPosition.y + y * reach.y, transform.localPosition.z);
		if (updateScrollbars)
		{
			UpdateScrollbars(false);
		}
	}

	/// <summary>Sets the scroll bar's value and size from where the panel is over its content.</summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (horizontalScrollBar == null)
		{
			return;
		}
		float reach = Reach().x;
		float clip = ClipSize().x;
		horizontalScrollBar.scrollValue = DragAmount().x;
		horizontalScrollBar.barSize = clip + reach > 0f ? clip / (clip + reach) : 1f;
		mAppliedScroll = horizontalScrollBar.scrollValue;
	}

	Vector2 DragAmount()
	{
		Vector2 reach = Reach();
		Vector3 pos = transform.localPosition;
		return new Vector2(reach.x > 0f ? (mStartPosition.x - pos.x) / reach.x : 0f,
			reach.y > 0f ? (pos.y - mStartPosition.y) / reach.y : 0f);
	}

	Vector2 ClipSize()
	{
		UIPanel panel = GetComponent<UIPanel>();
		return panel != null ? new Vector2(panel.clipRange.z, panel.clipRange.w) : Vector2.zero;
	}

	/// <summary>How far the content (where the panel's children sit) reaches past the clip area.</summary>
	Vector2 Reach()
	{
		Vector2 min = Vector2.zero;
		Vector2 max = Vector2.zero;
		bool any = false;
		foreach (Transform t in GetComponentsInChildren<Transform>())
		{
			if (t == transform)
			{
				continue;
			}
			Vector3 p = transform.InverseTransformPoint(t.position);
			min = any ? Vector2.Min(min, p) : (Vector2)p;
			max = any ? Vector2.Max(max, p) : (Vector2)p;
			any = true;
		}
		Vector2 clip = ClipSize();
		return new Vector2(Mathf.Max(0f, max.x - min.x - clip.x), Mathf.Max(0f, max.y - min.y - clip.y));
	}
}
