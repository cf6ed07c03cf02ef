using System;

/// <summary>
/// A quest's state. The values are bits, so a set of states can be asked for at once, e.g.
/// accepted | completed.
/// </summary>
[Flags]
public enum QuestState
{
	hidden = 1,
	accepted = 2,
	completed = 4
}
