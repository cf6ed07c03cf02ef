using UnityEngine;

/// <summary>
/// A card of the weapon select screen: the gun's name, picture and stats; the selected one is highlighted.
/// </summary>
public class WeaponCard : MonoBehaviour
{
	/// <summary>Index of the gun in MiniGameManager's validMiniGameWeapons.</summary>
	[HideInInspector]
	public int weaponId;
	public tk2dTextMesh weaponName;
	public tk2dSprite weaponSprite;
	public tk2dTextMesh weaponStats;
	/// <summary>Shown while the card is the selected one.</summary>
	public GameObject selectedHighlight;

	public void SetSelection(bool selected)
	{
		selectedHighlight.SetActive(selected);
	}
}
