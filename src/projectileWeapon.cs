using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A gun of the hunt. It goes idle/aim, shoot (back to idle after shotTime), reload (refills the clip
/// after reloadTime, by itself when the clip is empty), swapDown then the other gun's swapUp. A shot hits
/// every live animal whose direction from the hunt camera lies within the spread cone around its aim.
/// </summary>
public class projectileWeapon : MonoBehaviour
{
	public enum weaponStates
	{
		idle,
		aim,
		shoot,
		reload,
		swapDown,
		swapUp
	}

	public enum weaponAbility
	{
		none,
		rainMaker
	}

	public weaponAbility ability;
	/// <summary>Ending of the gun's clip names, e.g. "aim_" + animNameType.</summary>
	public string animNameType = "shotgun";
	public int statClipSize = 2;
	/// <summary>Widens the spread cone.</summary>
	public float statSpreadAdjust = 1f;
	/// <summary>Steadier guns kick less (percent).</summary>
	public float statStability;
	public float maxZoom = 1f;
	/// <summary>Half angle, in degrees, of the spread cone at spread adjust 1.</summary>
	public float spreadAngle = 4f;
	public float recoil = 3f;
	public float shotTime = 0.35f;
	public float reloadTime = 1.5f;
	public float swapTime = 0.4f;
	[HideInInspector]
	public bool activeWeapon;
	[HideInInspector]
	public weaponStates state;

	int bulletsUsed;
	float stateTimer;

	int bulletsLeft
	{
		get { return statClipSize - bulletsUsed; }
	}

	public bool canShoot
	{
		get { return (state == weaponStates.idle || state == weaponStates.aim) && (bulletsLeft > 0 || HuntController.m.NoReloadBoostOn); }
	}

	public bool canZoom()
	{
		return maxZoom > 1f;
	}

	public void changeState(weaponStates newState)
	{
		switch (newState)
		{
			case weaponStates.shoot:
				if (!canShoot)
				{
					return;
				}
				Shoot();
				break;
			case weaponStates.reload:
				if (state == weaponStates.reload || bulletsUsed == 0)
				{
					return;
				}
				HuntController.m.WeaponReloadBegin();
				break;
		}
		state = newState;
		switch (newState)
		{
			case weaponStates.shoot:
				stateTimer = shotTime;
				break;
			case weaponStates.reload:
				stateTimer = reloadTime;
				break;
			case weaponStates.swapDown:
			case weaponStates.swapUp:
				stateTimer = swapTime;
				break;
			default:
				stateTimer = 0f;
				break;
		}
		string clip = newState + "_" + animNameType;
		if (animation != null && animation[clip] != null)
		{
			animation.Play(clip);
		}
	}

	void Update()
	{
		if (stateTimer <= 0f)
		{
			return;
		}
		stateTimer -= Time.deltaTime;
		if (stateTimer > 0f)
		{
			return;
		}
		switch (state)
		{
			case weaponStates.shoot:
				FinishShot();
				break;
			case weaponStates.reload:
				bulletsUsed = 0;
				changeState(weaponStates.idle);
				HuntController.m.RefreshBulletsGUI(bulletsLeft);
				HuntController.m.WeaponReloadEnd();
				break;
			case weaponStates.swapDown:
				SwapToOtherWeapon();
				break;
			case weaponStates.swapUp:
				changeState(weaponStates.idle);
				HuntController.m.RefreshBulletsGUI(bulletsLeft);
				HuntController.m.WeaponSwapEnded();
				break;
		}
	}

	void Shoot()
	{
		HuntController hunt = HuntController.m;
		if (!hunt.NoReloadBoostOn)
		{
			bulletsUsed++;
		}
		hunt.duckStatsShoot();
		hunt.RefreshBulletsGUI(bulletsLeft);

		Transform aim = HuntCamera.m.transform;
		List<AnimalAi> targets = new List<AnimalAi>(hunt.duckList);
		targets.AddRange(hunt.animalsAlive);
		bool hit = false;
		foreach (AnimalAi animal in targets)
		{
			if (animal != null && animal.ready && animal.health > 0f
				&& Vector3.Angle(aim.forward, animal.transform.position - aim.position) <= spreadAngle * statSpreadAdjust)
			{
				hit = true;
				animal.Shot();
			}
		}
		if (hit)
		{
			hunt.duckStatsShotHit();
		}
		else
		{
			if (KillStreakScript.m != null)
			{
				KillStreakScript.m.CurKillStreak = 0;
			}
			if (hunt.OnShotMissOrDuckLeftLevel != null)
			{
				hunt.OnShotMissOrDuckLeftLevel(false);
			}
			if (hunt.miniGame)
			{
				ShotgunBulletMissManager.m.ShotMissed();
			}
		}
		HuntCamera.m.doWeaponRecoil(recoil * 100f / (100f + statStability));
		hunt.QueueEvent(HuntController.events.gunShot, aim.position);
	}

	/// <summary>The shot is over: back to idle, reloading when the clip is empty.</summary>
	void FinishShot()
	{
		changeState(weaponStates.idle);
		if (bulletsLeft <= 0)
		{
			changeState(weaponStates.reload);
		}
	}

	void SwapToOtherWeapon()
	{
		HuntController hunt = HuntController.m;
		projectileWeapon other = hunt.otherWeapon;
		changeState(weaponStates.idle);
		activeWeapon = false;
		setWeaponRender(false);
		hunt.otherWeapon = this;
		hunt.currentWeapon = other;
		other.activeWeapon = true;
		other.setWeaponRender(true);
		other.changeState(weaponStates.swapUp);
	}

	/// <summary>A reload of a clip that still has shells is cut short so the gun can fire.</summary>
	public void CheckIfReloadIsStopable()
	{
		if (state == weaponStates.reload && bulletsLeft > 0)
		{
			changeState(weaponStates.idle);
			HuntController.m.WeaponReloadEnd();
		}
	}

	public void setWeaponRender(bool show)
	{
		foreach (Renderer rend in GetComponentsInChildren<Renderer>(true))
		{
			rend.enabled = show;
		}
	}

	/// <summary>Slow motion ended: a shot still running is over.</summary>
	public void SloMoStopped()
	{
		if (state == weaponStates.shoot)
		{
			FinishShot();
		}
	}
}
