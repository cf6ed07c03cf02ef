using System.Collections;
using UnityEngine;

/// <summary>
/// An animal of the hunt: a duck or a varmint. It flies or runs from where it spawned to an exit point
/// and leaves the hunt there, or pops up from a hole for a while (varmints). A shot kills it: it falls,
/// HuntController scores it, and in the mini game it is removed.
/// </summary>
public class AnimalAi : MonoBehaviour
{
	public enum animalStates
	{
		idle,
		fly,
		run,
		varmintShootPopup,
		attack,
		dying,
		dead
	}

	public AnimalData myData;
	public bool canFly;
	/// <summary>Metres per second at the hardest difficulty.</summary>
	public float speed = 4f;
	public float fallSpeed = 6f;
	public float health = 1f;
	/// <summary>Score of a kill; HuntController counts 100 when 0.</summary>
	public int killScore;
	/// <summary>How close to the hunter it likes to be (spawn zone = (proximity - 5) / 10).</summary>
	public float statProximity;
	/// <summary>A prize duck: shooting it sends a boost to the boost buttons.</summary>
	public bool boostDuck;
	public Renderer largestRenderer;
	public MaterialSwapper skinBundle;
	public Transform transBrain;
	public Transform transHeart;
	public Transform transLung;

	[HideInInspector]
	public animalStates state;
	[HideInInspector]
	public Vector3 currentTargetPos;
	[HideInInspector]
	public AnimalSpawnPoint spawnPoint;
	[HideInInspector]
	public bool popup;
	[HideInInspector]
	public bool ready;
	[HideInInspector]
	public bool inXrayMode;
	[HideInInspector]
	public Material[] mats = new Material[0];
	[HideInInspector]
	public bool storedMats;

	/// <summary>True while heading for an exit, false while coming to an animal call.</summary>
	bool leaving;
	float popupTimer;

	void Start()
	{
		ready = true;
		if (state == animalStates.idle)
		{
			HeadForExit();
		}
	}

	void Update()
	{
		HuntController hunt = HuntController.m;
		switch (state)
		{
			case animalStates.fly:
			case animalStates.run:
				// the freeze-time boost holds every animal still
				if (hunt.freezeTimer > 0f)
				{
					break;
				}
				Vector3 toTarget = currentTargetPos - transform.position;
				float step = speed * Mathf.Lerp(hunt.duckStartSpeedMult, 1f, hunt.lerpHard) * Time.deltaTime;
				if (toTarget.magnitude > step)
				{
					transform.position += toTarget.normalized * step;
				}
				else if (leaving)
				{
					LeaveHunt();
				}
				else
				{
					changeState(animalStates.idle);
				}
				break;
			case animalStates.varmintShootPopup:
				if (hunt.freezeTimer > 0f)
				{
					break;
				}
				popupTimer -= Time.deltaTime;
				if (popupTimer <= 0f)
				{
					LeaveHunt();
				}
				break;
			case animalStates.dying:
				Vector3 pos = transform.position;
				pos.y -= fallSpeed * Time.deltaTime;
				if (pos.y <= hunt.FloorHeight)
				{
					pos.y = hunt.FloorHeight;
					changeState(animalStates.dead);
					if (hunt.miniGame)
					{
						Destroy(gameObject, 1f);
					}
				}
				transform.position = pos;
				break;
		}
	}

	public void changeState(animalStates newState)
	{
		state = newState;
		if (newState == animalStates.varmintShootPopup)
		{
			popupTimer = HuntController.m.varmintPopupWaitTime;
		}
	}

	void HeadForExit()
	{
		leaving = true;
		currentTargetPos = HuntController.m.GetExitPos();
		changeState(canFly ? animalStates.fly : animalStates.run);
	}

	/// <summary>The animal call boost: the animal comes toward the hunter, to its liked distance.</summary>
	public void AnimalCallBoostSetUpStates()
	{
		if (health <= 0f)
		{
			return;
		}
		Vector3 hunter = HuntCamera.m.transform.position;
		Vector3 fromHunter = transform.position - hunter;
		fromHunter.y = 0f;
		leaving = false;
		currentTargetPos = hunter + fromHunter.normalized * Mathf.Min(statProximity, fromHunter.magnitude);
		currentTargetPos.y = canFly ? transform.position.y : HuntController.m.FloorHeight;
		changeState(canFly ? animalStates.fly : animalStates.run);
	}

	/// <summary>A call draws the animal in; a shot, a sound or a death scares it away.</summary>
	public void OnGotEvent(HuntController.events evt, Vector3 pos)
	{
		if (health <= 0f)
		{
			return;
		}
		if (evt == HuntController.events.animalCall)
		{
			AnimalCallBoostSetUpStates();
		}
		else
		{
			HeadForExit();
		}
	}

	/// <summary>Hit by a shot: it dies, and passes on the chain lightning when that boost is on.</summary>
	public void Shot()
	{
		if (health <= 0f)
		{
			return;
		}
		Die();
		if (DuckFX.m != null && DuckFX.m.IsOn(DuckBoostFXType.ChainLightning))
		{
			gameObject.AddComponent<ChainLightning>().StartItUp(this);
		}
	}

	/// <summary>Struck by chain lightning from another duck: burnt and dead.</summary>
	public void OnGotShocked()
	{
		if (health <= 0f)
		{
			return;
		}
		SwapForBurntDuckModel();
		Die();
	}

	void Die()
	{
		health = 0f;
		changeState(animalStates.dying);
		if (spawnPoint != null)
		{
			spawnPoint.used = false;
		}
		HuntController hunt = HuntController.m;
		if (hunt.miniGame)
		{
			hunt.duckStatsKilled();
			if (boostDuck)
			{
				DropBoost();
			}
			hunt.updateDuckSpawns(gameObject, true);
			// the streak bonus of a kill counts the kills before it
			if (KillStreakScript.m != null)
			{
				KillStreakScript.m.CurKillStreak++;
			}
		}
		else
		{
			hunt.AnimalKilled(this, null);
		}
	}

	/// <summary>Sends one boost, picked by HuntController's pickup chances, flying to its button.</summary>
	void DropBoost()
	{
		HuntController hunt = HuntController.m;
		DuckBoostFXType[] types = { DuckBoostFXType.Explosion, DuckBoostFXType.ChainLightning, DuckBoostFXType.NoReload, DuckBoostFXType.FreezeTime, DuckBoostFXType.ScoreX2 };
		float[] chances = { hunt.chanceExplodePickup, hunt.chanceLightningPickup, hunt.chanceNoReloadPickup, hunt.chanceFreezeTimePickup, hunt.chanceScoreX2Pickup };
		float roll = 0f;
		foreach (float chance in chances)
		{
			roll += chance;
		}
		roll *= Random.value;
		int pick = 0;
		while (pick < chances.Length - 1 && roll >= chances[pick])
		{
			roll -= chances[pick];
			pick++;
		}
		GameObject boost = new GameObject("Boost " + types[pick]);
		boost.transform.position = transform.position;
		boost.AddComponent<BoostParticleScript>().StartMovement(types[pick]);
		hunt.wonBoosts++;
	}

	/// <summary>Reached an exit or hid again: the animal is out of the hunt.</summary>
	void LeaveHunt()
	{
		if (spawnPoint != null)
		{
			spawnPoint.used = false;
		}
		HuntController hunt = HuntController.m;
		if (hunt.miniGame)
		{
			hunt.updateDuckSpawns(gameObject, false);
			if (hunt.OnShotMissOrDuckLeftLevel != null)
			{
				hunt.OnShotMissOrDuckLeftLevel(true);
			}
			ShotgunBulletMissManager.m.DuckFlewAway();
		}
		else
		{
			hunt.animalsAlive.Remove(this);
		}
		Destroy(gameObject);
	}

	public void setMyBush(BushShake bush, bool hideInBush)
	{
		if (hideInBush)
		{
			transform.position = bush.transform.position;
		}
	}

	/// <summary>X-ray shows (or hides) the brain, heart and lungs.</summary>
	public void DisplayVitalOrgans(bool show)
	{
		transBrain.gameObject.SetActive(show);
		transHeart.gameObject.SetActive(show);
		transLung.gameObject.SetActive(show);
	}

	public void SwapForBurntDuckModel()
	{
		foreach (Renderer rend in GetComponentsInChildren<Renderer>())
		{
			rend.enabled = false;
		}
		GameObject burnt = (GameObject)Instantiate(HuntController.m.BurntDuckModel, transform.position, transform.rotation);
		burnt.transform.parent = transform;
	}

	/// <summary>Sinks the corpse below the ground, then removes it.</summary>
	public void MoveOffScreenAndDestroy()
	{
		StartCoroutine(CO_MoveOffScreenAndDestroy());
	}

	IEnumerator CO_MoveOffScreenAndDestroy()
	{
		float timer = 1f;
		while ((timer -= Time.deltaTime) > 0f)
		{
			transform.position += Vector3.down * fallSpeed * Time.deltaTime;
			yield return null;
		}
		Destroy(gameObject);
	}
}
