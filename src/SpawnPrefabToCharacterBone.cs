/*
 * Attaches a copy of a SpawnPrefab to a named bone under a character root. This object is parented
 * to the bone at unit scale, and the copy is parented under it.
 */
using UnityEngine;

public class SpawnPrefabToCharacterBone : MonoBehaviour {
	public SpawnPrefab prefabData;
	public string boneName = "PROP_NODE 1";
	private SpawnPrefab spawnedPrefabData;
	
	public void Setup(Transform root) {
		if(prefabData == null) {
			Debug.LogError(string.Format("prefabData is null, cannoot spawn anything to bone {0} on {1}", boneName, root.name));
		}

		Transform bone = root.FindRecursive(boneName);
		if(bone) {
			// Cloning the component copies its whole object, and that copy's Awake schedules the
			// actual prefab spawn.
			spawnedPrefabData = Instantiate(prefabData) as SpawnPrefab;
			transform.ParentTo(bone);
			transform.localScale = Vector3.one;
			
			spawnedPrefabData.transform.ParentTo(this);
			spawnedPrefabData.transform.localScale = Vector3.one;
		}
		else {
			Debug.LogError(string.Format("Could not find child named {0} on {1}", boneName, root.name));
		}
	}
}
