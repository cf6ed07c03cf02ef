/*
 * Flies the scene's CampCamera to a close-up of a target and back to its starting spot. Start
 * records the camera's start position and the sky dome rotation, which LateUpdate restores every
 * frame. CO_DoCloseUp and CO_EndCloseUp each disable CampCamera while they move it through
 * MoveCam, then hand it a target and re-enable it. Both watch inCloseUp, so starting one makes a
 * running other stop at its next frame.
 */
using UnityEngine;
using System.Collections;

public class TrophyCamera : MonoBehaviour {

	public Transform				camPivot;
	public Transform				skyDomeObj;
    
	private CampCamera		campCam;

	private Quaternion		skyDomeStartRot;
	
	private Vector3			sceneCamStartPos;

	private GameObject		closeUpTarget;	
	
	private const float		closeUpDistance = 1.75f;
	/// <summary>
	/// True from the start of a close-up until an end is started; DoCloseUp and EndCloseUp check it
	/// to ignore repeats.
	/// </summary>
	public  bool			inCloseUp { private set; get; }

	[HideInInspector]
	public float			stoppingDist = 1.75f;

    
    
	// Debugging
	public bool				running_CO_DoCloseUp = false;
	public bool				running_CO_EndCloseUp = false;
	public float			estTimeForCloseUp = 1.262866f;

	void Start (){
		if(skyDomeObj != null)
			skyDomeStartRot = skyDomeObj.rotation;
        
		campCam = FindObjectOfType(typeof(CampCamera)) as CampCamera;
		sceneCamStartPos = campCam.transform.position;
	}
	
	void LateUpdate (){
		if(skyDomeObj != null)
		{
			// Restored after other updates, so the dome keeps its world rotation even if a parent
			// turns.
			skyDomeObj.rotation = skyDomeStartRot;
		}
	}
	
	public void DoCloseUp(GameObject target){
		if(! inCloseUp)
			StartCoroutine(CO_DoCloseUp(target, null));
	}
	public void DoCloseUp(GameObject target, AnimalAi animal){
		if(! inCloseUp)
			StartCoroutine(CO_DoCloseUp(target, animal));
	}

	IEnumerator CO_DoCloseUp(GameObject target, AnimalAi animal){
		running_CO_DoCloseUp = true;
		inCloseUp = true;
		closeUpTarget = target;
		float timer = 0.0f;
		
		Vector3 fromPos = campCam.transform.position;
		Vector3 toPos = target.transform.position;
	
		Vector3 fromFwd = campCam.transform.forward;
		Vector3 toFwd = (toPos - fromPos).normalized;

		CalculateStoppingDistance(animal);

        // The loop ends once the camera is within stoppingDist or faces exactly toward the target,
        // whichever comes first.
        while (Vector3.Distance(campCam.transform.position, toPos) > stoppingDist && campCam.transform.forward != (toPos - campCam.transform.position).normalized)
        {
			
			if(! inCloseUp)
			{
				running_CO_DoCloseUp = false;
				yield break;
			}
			
			// CampCamera stays off during the move so its own control does not fight MoveCam.
			campCam.enabled = false;
			timer += Time.deltaTime;

			// Outside stoppingDist the camera moves and turns; inside it only turns.
			if(Vector3.Distance (campCam.transform.position, toPos) > stoppingDist)
			{
				MoveCam(fromPos,toPos,fromFwd,(toPos - campCam.transform.position).normalized ,timer);
			}
			else
			{
				Debug.Log("Done moving, just rotating now");
				MoveCam(campCam.transform.position, campCam.transform.position, fromFwd, ( toPos - campCam.transform.position).normalized ,timer);

			}

			yield return null;
		}

		closeUpTarget = target;
		campCam.SetTarget(closeUpTarget);
		campCam.enabled = true;
		running_CO_DoCloseUp = false;
	}
	
	/// <summary>
	/// stoppingDist is 1.1 times the length of the animal's bounds extents, or 1.75 without an
	/// animal. Example: the fixed Moose bounds have extents about (1.10, 1.57, 0.39), length about
	/// 1.96, so stoppingDist is about 2.15 and sideDistanceLimit is clamped to 2.0.
	/// </summary>
	public float CalculateStoppingDistance(AnimalAi animal){
		stoppingDist = closeUpDistance;
		if(animal != null)
		{
			Bounds animalBounds = animal.largestRenderer.bounds;
			if (animal.myData.animationBundleName.Contains("Moose-Anim")) 
			{
				animalBounds = new Bounds(new Vector3(   0.0f, 1.0f, 0.1f),
				                          new Vector3( 2.200385f, 3.1389542f, 0.7760334f));
			}
			stoppingDist = animalBounds.extents.magnitude * 1.1f; // add 10% buffer
		}
		campCam.sideDistanceLimit = Mathf.Clamp(stoppingDist, 0.1f,2.0f);
		return stoppingDist;
	}
	
	public void EndCloseUp(){
		if(inCloseUp)
			StartCoroutine(CO_EndCloseUp());
	}

	IEnumerator CO_EndCloseUp(){
		running_CO_EndCloseUp = true;
		inCloseUp = false;
        
		// Only a target named "CloseUpTarget" is destroyed; other targets are left in place.
		if(closeUpTarget != null && closeUpTarget.name == "CloseUpTarget"){
			Destroy(closeUpTarget);
		}
		float timer = 0.0f;
		
		Vector3 fromPos = campCam.transform.position;
		
		Vector3 toPos = sceneCamStartPos;
		
		Vector3 fromFwd = campCam.transform.forward;
		Vector3 toFwd = (camPivot.transform.position - toPos).normalized;
        
		// Stops within 0.04 units of the start position.
		while(Vector3.Distance (campCam.transform.position, toPos) > 0.04){
			
			if(inCloseUp)
			{
				running_CO_EndCloseUp = false;
				yield break;
			}
		
		
			campCam.enabled = false;
			timer += Time.deltaTime;
			
			MoveCam(fromPos,toPos,fromFwd,toFwd,timer);
			
			yield return null;
		}
		campCam.SetTarget(camPivot.gameObject);
		campCam.enabled = true;
		running_CO_EndCloseUp = false;
	}

	private void MoveCam(Vector3 fromPos, Vector3 toPos, Vector3 fromFwd, Vector3 toFwd, float t){

		// Each frame closes a Time.deltaTime fraction of the remaining gap, so the approach slows
		// near the end.
		campCam.transform.position = Vector3.Lerp(campCam.transform.position, toPos, Time.deltaTime );

		// Nudges the camera along its own up axis at 1.5 units per second while it is below
		// toPos.y or more than 1 above it.
		if(campCam.transform.position.y < toPos.y)
		{
			campCam.transform.Translate(Vector3.up * 1.5f*Time.deltaTime);
		}
		else
		if(campCam.transform.position.y > toPos.y + 1.0f)
		{
			campCam.transform.Translate((Vector3.down) * 1.5f*Time.deltaTime);
		}


		
		// t is elapsed seconds and Lerp clamps it to 1, so the turn completes one second after the
		// move starts.
		campCam.transform.forward = Vector3.Lerp(fromFwd, toFwd, t);
	}


	public void ResetCam(){
		// Unlike EndCloseUp, this starts the return even when no close-up is active.
		StartCoroutine(CO_EndCloseUp());
	}
    
    
}
