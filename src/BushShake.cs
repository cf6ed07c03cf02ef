using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bush (tagged "spawnbush") that animals can hide in, up to MaxAnimals of them.
/// </summary>
public class BushShake : MonoBehaviour
{
	public int MaxAnimals = 1;

	List<GameObject> animals = new List<GameObject>();

	/// <summary>Animals given to this bush so far.</summary>
	public int NumberToSpawn
	{
		get { return animals.Count; }
	}

	/// <summary>Takes the animal in when there is room for it.</summary>
	public bool addSpawnAnimal(GameObject animal)
	{
		if (animals.Count >= MaxAnimals)
		{
			return false;
		}
		animals.Add(animal);
		return true;
	}
}
