/// <summary>
/// A pair of a decoration and the component found on its scene object, built while filtering the
/// decorations in CharacterTaskHelper.
/// </summary>
public class DecorationAndComponent<T1, T2>
{
	public T1 decor;
	public T2 cd;

	public DecorationAndComponent(T1 decor, T2 cd)
	{
		this.decor = decor;
		this.cd = cd;
	}
}
