/// <summary>
/// What a park character is busy with.
/// </summary>
public enum ddCharState
{
	Idle,
	DoingTask
}
