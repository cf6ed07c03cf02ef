using UnityEngine;

/// <summary>
/// A task's scene part where the character first walks to the vehicle this prefab stands for.
/// TasksMenuScript sends it PreSetup instead of Setup.
/// </summary>
public class CharacterTask_GoToVehicleThenMoveAroundTown : MonoBehaviour
{
	internal TaskData taskData;

	void PreSetup(TaskData data)
	{
		taskData = data;
		ddCharacter character = data.ddChar;
		if (character)
		{
			character.npcWalkScript.SetState(ParkWalkerScript.WalkerState.GoToBuilding, new SerializableSortedStrings("Destination", transform.position.Serialize()));
		}
	}

	/// <summary>
	/// Sent when the task is collected or taken away: the task's scene part goes.
	/// </summary>
	void FinishTaskAnimsAndDestroy()
	{
		Destroy(gameObject);
	}
}
