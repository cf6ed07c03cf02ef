/// <summary>
/// The sound a button makes when pressed.
/// </summary>
public enum AudioClips
{
	Select,
	NotActive
}
