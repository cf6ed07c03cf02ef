using UnityEngine;

/// <summary>
/// Dresses a character model from a design.
/// </summary>
public static class CharacterDesigner
{
	/// <summary>
	/// Shows each named part of the model and hides the other parts beside it, its alternatives.
	/// </summary>
	public static void UpdateParts(Transform model, string[] partValues)
	{
		foreach (string partName in partValues)
		{
			Transform part = model.FindRecursive(partName);
			if (part == null || part.parent == null)
				continue;

			foreach (Transform alternative in part.parent)
			{
				alternative.SetActive(alternative == part);
			}
		}
	}
}
