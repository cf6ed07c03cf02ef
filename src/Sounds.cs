/// <summary>
/// The standard sound effects; Sound.StandardSounds holds their clips in this order.
/// </summary>
public enum Sounds
{
	Purchase,
	Disabled,
	NoSound
}
