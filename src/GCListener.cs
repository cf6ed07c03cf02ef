/// <summary>
/// An empty MonoBehaviour with no members, so attaching it adds no behaviour.
/// </summary>
public class GCListener: UnityEngine.MonoBehaviour
{
}
