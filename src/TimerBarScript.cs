/*
 * Drives a countdown label and fill bar from one of three sources set by SetupTimer: a finish
 * time, seconds remaining (turned into a finish time counted from now), or a delegate that returns
 * the time left. Each frame, Update recomputes the remaining time, clamps secondsLeft at zero,
 * updates the label and passes fillAmount to whichever bars are assigned.
 */
using System;
using UnityEngine;

public class TimerBarScript : MonoBehaviour
{
	public UIFilledSprite	bar;
	public UISprite			uiSptBar;
	
	public UILabel			time;
	
	public string	labelPrefix;
	public bool 	inverseFillDirection;

	public float	secondsLeft;

	float			totalSeconds;

	DateTimeWrapper	finishTime;

	float fillAmount;

	TimeSpan	timeLeft;

	Func<TimeSpan>	OverrideTimeLeft;
	
	void Update()
	{
		if(finishTime != null || OverrideTimeLeft != null)
		{
			if(OverrideTimeLeft == null)
				timeLeft = (DateTime)finishTime - InternetChecker.dateTimeNow;
			else
				timeLeft = OverrideTimeLeft();
			
			secondsLeft = Mathf.Clamp((float)timeLeft.TotalSeconds, 0.0f, float.MaxValue);
			
			if(time)
				time.text = labelPrefix + GameUtil.FormatTimeSpan(timeLeft);

			if(!inverseFillDirection)
				fillAmount = Mathf.Clamp01( 1.0f - (float)timeLeft.TotalSeconds / totalSeconds);
			else
				fillAmount = Mathf.Clamp01( 1.0f - (totalSeconds - (float)timeLeft.TotalSeconds) / totalSeconds);
		}
		
		// This runs even when no timer is set, so the bars keep the last fillAmount, which is 0
		// before any setup.
		if(bar)
			bar.fillAmount = fillAmount;
		
		if(uiSptBar)
			uiSptBar.fillAmount = fillAmount;
	}
	
	public void SetupTimer(TimeSpan timeSpan, Func<TimeSpan> GetOverrideTimeLeft)
	{
		totalSeconds = (float)timeSpan.TotalSeconds;
		OverrideTimeLeft = GetOverrideTimeLeft;
		// The delegate is called right away, so it must not be null.
		timeLeft = OverrideTimeLeft();
		secondsLeft = Mathf.Clamp((float)timeLeft.TotalSeconds, 0.0f, float.MaxValue);
		finishTime = null;
	}
	
	public void SetupTimer(float secondsLeft, float totalSeconds)
	{
		this.secondsLeft = secondsLeft;
		this.totalSeconds = totalSeconds;
		finishTime = new DateTimeWrapper(InternetChecker.dateTimeNow.AddSeconds(secondsLeft));
		OverrideTimeLeft = null;
	}

	public void SetupTimer(DateTime FinishTime, TimeSpan timeSpan)
	{
		SetupTimer(new DateTimeWrapper(FinishTime), (float)timeSpan.TotalSeconds);
	}

	public void SetupTimer(DateTimeWrapper FinishTime, TimeSpan timeSpan)
	{
		SetupTimer(FinishTime, (float)timeSpan.TotalSeconds);
	}

	public void SetupTimer(DateTimeWrapper FinishTime, double totalSeconds)
	{
		SetupTimer(FinishTime, (float)totalSeconds);
	}

	public void SetupTimer(DateTimeWrapper FinishTime, float totalSeconds)
	{
		finishTime = FinishTime;
		secondsLeft = (float)((DateTime)finishTime - InternetChecker.dateTimeNow).TotalSeconds;
		this.totalSeconds = totalSeconds;
		OverrideTimeLeft = null;
	}
}
