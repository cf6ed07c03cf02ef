/// <summary>
/// How a character picks its emote while doing a task; set on the character prefab.
/// </summary>
public enum TaskEmoteSelectionType
{
}
