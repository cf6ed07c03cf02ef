/*
 * Spawns the prefab up to spawnCount times instead of once, each copy at a randomly offset
 * position and rotation. The base Awake starts the first spawn, and each SpawnNow schedules the
 * next one until the list holds spawnCount objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnPrefabRandomizer : SpawnPrefab {
	public Vector3 localPositionRandomOffset;
	public Vector3 localEulerRandomOffset;
	public int spawnCount = 3;
	public float[] delayBetweenSpawns = { 0.25f, 1f };

	List<GameObject> spawnedPrefabs = new List<GameObject>();

	
	protected override void Awake() {
		base.Awake();
	}

	protected override GameObject SpawnNow() {
		var spawnedObject = base.SpawnNow();
		// Appends the spawn index, so copies are named with suffixes 0, 1, 2 and so on.
		spawnedObject.name = spawnedObject.name + " " + spawnedPrefabs.Count;
		spawnedPrefabs.Add(spawnedObject);
		if(spawnedPrefabs.Count < spawnCount) {
			// The next delay is uniform between the two array entries, for example 0.25 to 1
			// second.
			this.InvokeGPC(UnityEngine.Random.Range(delayBetweenSpawns[0], delayBetweenSpawns[1]), ()=> { SpawnNow(); });
		}
		return spawnedObject;
	}

	protected override Vector3 GetSpawnLocalEuler() {
		return base.GetSpawnLocalEuler() + RandomizeVector(localEulerRandomOffset);
	}

	protected override Vector3 GetSpawnLocalPosition() {
		return base.GetSpawnLocalPosition() + RandomizeVector(localPositionRandomOffset);
	}

	/// <summary>
	/// Each axis is drawn within plus or minus its range; a range of (0.5, 0, 0) varies only x.
	/// </summary>
	Vector3 RandomizeVector(Vector3 range) {
		return new Vector3(
			UnityEngine.Random.Range(-range.x, range.x),
			UnityEngine.Random.Range(-range.y, range.y),
			UnityEngine.Random.Range(-range.z, range.z)
			);
	}
}
