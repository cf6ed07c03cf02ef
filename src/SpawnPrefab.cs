using UnityEngine;
using System.Linq;

/// <summary>
/// Instantiates prefab after delay seconds and places it under this transform with the configured
/// local offsets.
/// </summary>
public class SpawnPrefab : MonoBehaviour {
	public GameObject 	prefab;
	public float 		delay;
	public bool 		destroyAlongWithParent = true;
	public bool 		detachFromParent;
	public bool 		applyPrefabScale = true;
	public Vector3 		localPosition;
	public Vector3 		localEuler;
	public Vector3 		localScale = Vector3.one;
	
	internal GameObject 	spawned;
	/// <summary>
	/// A spawn that happens while renderers are off comes in hidden, so the later spawn does not
	/// show them again.
	/// </summary>
	internal bool 			rendererEnabled = true; //use this to keep spawned children from being enabled out of order if the spawn prefab is disabled while we have delayed spawns




	/// <summary>
	/// Recurses into spawned objects, because a spawn may be detached and not be found among the
	/// children.
	/// </summary>
	public static void ResetPositions(GameObject go) {
		if(go == null) return;

		var spawns = go.GetComponentsInChildren<SpawnPrefab>(true);
		for(int i=0; i<spawns.Length; ++i) {
			var p = spawns[i];
			p.ResetPosition();
			ResetPositions(p.spawned);
		}
	}

	public static void SetChildrenRenderersEnabled(GameObject go, bool enabled) {
		if(go == null) return;

		var spawns = go.GetComponentsInChildren<SpawnPrefab>(true);
		for(int i=0; i<spawns.Length; ++i) {
			var p = spawns[i];
			p.rendererEnabled = enabled;
			if(p.spawned) {
				//set children 
				var rends = p.spawned.GetComponentsInChildren<Renderer>(true);
				foreach(var rend in rends) {
					rend.enabled = enabled;
				}

				//set direct renderers on spawned
				SetChildrenRenderersEnabled(p.spawned, enabled);
			}
		}
		//set direct renderers
		var localRends = go.GetComponentsInChildren<Renderer>(true);
		foreach(var rend in localRends) {
			rend.enabled = enabled;
		}
	}


	/// <summary>
	/// The spawned objects are destroyed on their own because detached spawns are not children of
	/// go.
	/// </summary>
	public static void Destroy(GameObject go) {
		if(go == null) return;

		var spawns = go.GetComponentsInChildren<SpawnPrefab>(true);
		for(int i=0; i<spawns.Length; ++i) {
			var p = spawns[i];
			if(p.destroyAlongWithParent) {
				if(p.gameObject != go) Destroy(p.gameObject, 0.05f);
				Destroy(p.spawned); //delete spawn gameobjects here since they may not be children of our data container
			}
		}

		var thisPrefabs = go.GetComponents<SpawnPrefab>();
		// go itself survives if any SpawnPrefab on it opts out of destroyAlongWithParent.
		if(thisPrefabs == null || thisPrefabs.Length == 0 || thisPrefabs.All(entry => entry.destroyAlongWithParent)) {
			Destroy(go, 0.05f);
		}
	}




	public GameObject SpawnedPrefab { get { return spawned; } }

	protected virtual void Awake() {
		// Also runs with zero delay, through the same deferred call.
		this.InvokeGPC(delay, ()=> { SpawnNow(); });
	}

	protected virtual GameObject SpawnNow() {
		spawned = GameObject.Instantiate(prefab, transform.position, transform.rotation) as GameObject;
		if(!rendererEnabled) {
			SetChildrenRenderersEnabled(spawned, false);
		}
		ResetPosition();

		// Make sure that the hanging object is added to the hung object, preventing it staying shown when the hanging object
		// might be switched off
		if ( gameObject != null && gameObject.GetComponent<DecorationScript>() != null ) {
	    	gameObject.GetComponent<DecorationScript>().AnimReady();
		}

		return spawned;
	}

	protected virtual Vector3 GetSpawnLocalPosition() { return localPosition; }
	protected virtual Vector3 GetSpawnLocalEuler() { return localEuler; }

	public void ResetPosition() {
		if(spawned == null)
			return;

		var trans 		= spawned.transform;
		trans.parent 	= transform;
		trans.localPosition = GetSpawnLocalPosition();
		trans.localEulerAngles = GetSpawnLocalEuler();

		if(applyPrefabScale)
			trans.localScale = localScale;
		
		if(detachFromParent) {
			// Detaches one deferred step later, so the spawn keeps the world placement it got
			// while parented.
			this.InvokeGPC(0, ()=> { if(trans) { trans.parent = null; } });
		}
	}
}
