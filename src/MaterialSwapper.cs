using UnityEngine;

/// <summary>
/// A character's skin: the material its model is drawn with.
/// </summary>
public class MaterialSwapper : MonoBehaviour
{
	public Material skin;

	public void SetSkin(GameObject model)
	{
		foreach (Renderer r in model.GetComponentsInChildren<Renderer>(true))
		{
			r.material = skin;
		}
	}
}
