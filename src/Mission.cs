using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A hunt mission: the animals to spawn, the objectives, the score and the records of its modes.
/// </summary>
public class Mission
{
	/// <summary>A rare animal that may join the hunt: amountToSpawn of it, with the given chance (0 to 1).</summary>
	public class RareAnimalSpawn
	{
		public AnimalData animal;
		public int amountToSpawn = 1;
		public float chance;
	}

	public MissionType missionType;
	/// <summary>Name of the "Shaking Bush Group n" kept for this mission.</summary>
	public string shakingBushGroup;
	/// <summary>The animals of the mission by name.</summary>
	public Dictionary<string, AnimalData> animals = new Dictionary<string, AnimalData>();
	public Dictionary<AnimalData, int> amountToSpawn = new Dictionary<AnimalData, int>();
	public RareAnimalSpawn rareAnimal;
	public List<MissionObjective> objectives = new List<MissionObjective>();
	public bool showControlTips = true;
	public int currentScore;
	/// <summary>Animals outlived so far in survival mode: each kill brings the next one.</summary>
	public int survival_currentWave;
	public int survival_highScore;
	public int timeTrial_highScore;

	/// <summary>The rare animal when its chance comes up, else null.</summary>
	public RareAnimalSpawn TryGetRareAnimalSpawn()
	{
		if (rareAnimal != null && Random.value < rareAnimal.chance)
		{
			return rareAnimal;
		}
		return null;
	}

	public void AnimalKilled(AnimalData animal, Weapon weapon, AnimalHitLocations hitLocation)
	{
		currentScore += animal.myAI.killScore;
		if (missionType == MissionType.survival)
		{
			survival_currentWave++;
		}
		foreach (MissionObjective objective in objectives)
		{
			objective.AnimalKilled(animal);
		}
	}
}
