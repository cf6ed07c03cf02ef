using UnityEngine;

/// <summary>
/// What kind of animal a prefab is; sits on the animal prefab beside its AnimalAi (myAI).
/// </summary>
public class AnimalData : MonoBehaviour
{
	public AnimalAi myAI;
	/// <summary>Attacks per second of an angry animal.</summary>
	public float attackSpeed = 1f;
	/// <summary>Icon shown when this animal joins a hunt as the rare one; empty for none.</summary>
	public string rarePopupIcon;
	public string animationBundleName = "";

	/// <summary>A copy of the animal at position; the copy's AnimalAi keeps original as its kind.</summary>
	public static AnimalData Instantiate(AnimalData original, Vector3 position, Quaternion rotation)
	{
		AnimalData clone = Object.Instantiate<AnimalData>(original, position, rotation);
		clone.myAI.myData = original;
		return clone;
	}
}
