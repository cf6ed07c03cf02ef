/// <summary>
/// The animator states a character model plays; the names match the animator controller's states.
/// unset comes first, so a new model starts unset and picks Idle on its first update.
/// </summary>
public enum ddCharAnims
{
	unset,
	Idle,
	Walk,
	Run,
	Emote,
	Static
}
