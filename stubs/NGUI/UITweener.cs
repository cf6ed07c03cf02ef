// Stand-in for NGUI's UITweener: runs a tween from its start to its end over its duration, one frame at a time in Update; it stops itself at the end.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;

	float mFactor;
	bool mForward = true;

	/// <summary>Plays the tween from where it is, toward its end (forward) or back toward its start.</summary>
	public void Play(bool forward)
	{
		mForward = forward;
		enabled = true;
	}

	/// <summary>Rewinds the tween to the start of the way it plays.</summary>
	public void Reset()
	{
		mFactor = mForward ? 0f : 1f;
	}

	protected void Update()
	{
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		mFactor = Mathf.Clamp01(mFactor + (mForward ? step : -step));
		OnUpdate(mFactor);
		if (mForward ? mFactor >= 1f : mFactor <= 0f)
		{
			enabled = false;
		}
	}

	/// <summary>Sets the tweened value for a factor between 0 (from) and 1 (to).</summary>
	protected abstract void OnUpdate(float factor);
}
