using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Boost effects on the ducks. An effect turned on is carried by every duck of the hunt (its FX prefab
/// rides on the duck) until turned off; AllDucksInView fires an effect once on the ducks in view.
/// </summary>
public class DuckFX : MonoBehaviour
{
	public static DuckFX m;

	List<DuckBoostFXType> fxOn = new List<DuckBoostFXType>();

	void Awake()
	{
		m = this;
	}

	void Update()
	{
		// ducks spawned while an effect is on get it too
		foreach (DuckBoostFXType fx in fxOn)
		{
			GameObject prefab = Prefab(fx);
			foreach (AnimalAi duck in HuntController.m.duckList)
			{
				if (prefab != null && duck != null && duck.transform.Find(FXName(fx)) == null)
				{
					GameObject effect = (GameObject)Instantiate(prefab, duck.transform.position, duck.transform.rotation);
					effect.name = FXName(fx);
					effect.transform.parent = duck.transform;
				}
			}
		}
	}

	public bool IsOn(DuckBoostFXType fx)
	{
		return fxOn.Contains(fx);
	}

	public void TurnOnFX(DuckBoostFXType fx)
	{
		if (!fxOn.Contains(fx))
		{
			fxOn.Add(fx);
		}
	}

	public void TurnOffFX(DuckBoostFXType fx)
	{
		fxOn.Remove(fx);
		foreach (AnimalAi duck in HuntController.m.duckList)
		{
			Transform effect = duck != null ? duck.transform.Find(FXName(fx)) : null;
			if (effect != null)
			{
				Destroy(effect.gameObject);
			}
		}
	}

	/// <summary>Fires the effect on every live duck the hunt camera sees; an explosion kills them.</summary>
	public void AllDucksInView(DuckBoostFXType fx)
	{
		Camera cam = HuntCamera.m.camera;
		GameObject prefab = Prefab(fx);
		foreach (AnimalAi duck in new List<AnimalAi>(HuntController.m.duckList))
		{
			if (duck == null || duck.health <= 0f)
			{
				continue;
			}
			Vector3 view = cam.WorldToViewportPoint(duck.transform.position);
			if (view.z <= 0f || view.x < 0f || view.x > 1f || view.y < 0f || view.y > 1f)
			{
				continue;
			}
			if (prefab != null)
			{
				Destroy(Instantiate(prefab, duck.transform.position, Quaternion.identity), 2f);
			}
			if (fx == DuckBoostFXType.Explosion)
			{
				duck.Shot();
			}
		}
	}

	static string FXName(DuckBoostFXType fx)
	{
		return fx + " FX";
	}

	static GameObject Prefab(DuckBoostFXType fx)
	{
		switch (fx)
		{
			case DuckBoostFXType.ChainLightning:
				return HuntController.m.BoostChainLightningDuckBoostFXPrefab;
			case DuckBoostFXType.Explosion:
				return HuntController.m.BoostExplosionDuckBoostFXPrefab;
			case DuckBoostFXType.FreezeTime:
				return HuntController.m.BoostFreezeDuckBoostFXPrefab;
			case DuckBoostFXType.IceShot:
				return HuntController.m.BoostIceShotDuckBoostFXPrefab;
		}
		return null;
	}
}
