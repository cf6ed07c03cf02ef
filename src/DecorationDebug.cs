/// <summary>
/// An entry of MainControlScript's debug list of decorations, shown in the inspector only.
/// </summary>
[System.Serializable]
public class DecorationDebug
{
}
