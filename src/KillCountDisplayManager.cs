using UnityEngine;

/// <summary>
/// Counts the animals killed in a hunt and shows the count.
/// </summary>
public class KillCountDisplayManager : MonoBehaviour
{
	int kills;

	public void AnimalKilled(AnimalData animal)
	{
		kills++;
		Debug.Log("Killed " + animal.name + ", " + kills + " in all");
		tk2dTextMesh text = GetComponentInChildren<tk2dTextMesh>();
		if (text != null)
		{
			text.text = kills.ToString();
			text.Commit();
		}
	}
}
