using UnityEngine;

/// <summary>
/// One objective of a mission: hunt amount of an animal (any animal when null), within a time limit
/// when there is one.
/// </summary>
public class MissionObjective
{
	public enum State
	{
		inProgress,
		success,
		failed
	}

	public State state;
	public bool isUnlocked = true;
	public string description;
	public AnimalData animal;
	public int amount = 1;
	public int killed;
	/// <summary>Seconds from the level's start; 0 for no limit.</summary>
	public float timeLimit;

	/// <summary>Seconds left; never runs out without a limit.</summary>
	public float timeLeft
	{
		get { return timeLimit > 0f ? timeLimit - Time.timeSinceLevelLoad : float.MaxValue; }
	}

	/// <summary>The objective's text, with the kills so far and the time left when asked.</summary>
	public string GetObjText(bool showProgress, bool showTimeLeft)
	{
		string text = description;
		if (showProgress)
		{
			text += " (" + Mathf.Min(killed, amount) + "/" + amount + ")";
		}
		if (showTimeLeft && timeLimit > 0f)
		{
			text += " " + Mathf.CeilToInt(Mathf.Max(timeLeft, 0f)) + "s";
		}
		return text;
	}

	public void AnimalKilled(AnimalData killedAnimal)
	{
		if (state != State.inProgress || (animal != null && animal != killedAnimal))
		{
			return;
		}
		killed++;
		if (killed >= amount)
		{
			state = State.success;
		}
	}
}
