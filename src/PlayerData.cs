using UnityEngine;

/// <summary>
/// The hunter: health, the mission being hunted and the guns. In the mini game the gun in hand is
/// HuntController's currentWeapon, spawned from the "Prefab" of MiniGameManager's currentWeaponData.
/// </summary>
public class PlayerData : MonoBehaviour
{
	public static PlayerData m;

	public Mission currentMission = new Mission();
	public Weapon currentWeapon;
	public Weapon otherWeapon;
	public float health = 100f;
	/// <summary>True once the player's bundles are spawned.</summary>
	[HideInInspector]
	public bool ready;

	void Awake()
	{
		m = this;
	}

	/// <summary>Spawns what the player brings to the hunt (the chosen gun) and reports it to DATA.</summary>
	public void SpawnAllBundles()
	{
		SpawnWeapons(false);
		ready = true;
		DATA.m.CheckForAllBundlesLoaded();
	}

	/// <summary>
	/// Puts the gun of MiniGameManager's currentWeaponData in HuntController's hand, loading its prefab
	/// when the gun in hand is another one; position attaches it to the hunt camera's hands.
	/// </summary>
	public void SpawnWeapons(bool position)
	{
		HuntController hunt = HuntController.m;
		string prefabName = MiniGameManager.m.currentWeaponData["Prefab"];
		if (hunt.currentWeapon == null || hunt.currentWeapon.name != prefabName)
		{
			GameObject prefab = (GameObject)Resources.Load(prefabName, typeof(GameObject));
			if (prefab != null && prefab.GetComponent<projectileWeapon>() != null)
			{
				GameObject gun = (GameObject)Instantiate(prefab);
				gun.name = prefabName;
				if (hunt.currentWeapon != null)
				{
					Destroy(hunt.currentWeapon.gameObject);
				}
				hunt.currentWeapon = gun.GetComponent<projectileWeapon>();
			}
			else
			{
				Debug.LogWarning("PlayerData.SpawnWeapons: no gun prefab '" + prefabName + "', keeping " + (hunt.currentWeapon != null ? hunt.currentWeapon.name : "none"));
			}
		}
		if (position && hunt.currentWeapon != null)
		{
			Transform gunTransform = hunt.currentWeapon.transform;
			gunTransform.parent = HuntCamera.m.hands.transform;
			gunTransform.localPosition = Vector3.zero;
			gunTransform.localRotation = Quaternion.identity;
		}
	}
}
