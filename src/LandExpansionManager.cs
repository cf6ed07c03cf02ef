/// <summary>
/// Marks which land expansion plots can be bought: those next to land that is already open.
/// </summary>
public class LandExpansionManager
{
	public void ShowAvailableExpansions()
	{
		foreach (ExpansionScript expansion in LayoutScript.Ref.ParentOfAllPlaceableObjects.GetComponentsInChildren<ExpansionScript>(true))
		{
			if (expansion.dec != null && expansion.ConnectedToUnlockedArea())
			{
				expansion.ShowHighlight();
			}
		}
	}
}
