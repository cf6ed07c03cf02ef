/*
 * Runs a timed micro-event that scatters creatures around the park, lets the player collect them
 * by tapping, and saves progress so an unfinished event can resume. Setup picks the count and
 * StartMicroZombieEvent sets the spawning status; the next Update spawns once and moves to
 * collecting. spawnZombies precomputes positions and schedules SpawnCreature calls, each taking
 * the next point through spawnID. Taps arrive in collectZombie, and both it and TimesUp burrow
 * creatures through zombieBurrow, which lowers remainingZombies; reaching zero gives the final
 * reward and saves the ending status.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class zombieEventManager : MicroEventBase {
	
	public enum EventStatus
	{
		idle,
		spawning,
		collecting,
		ending
	}
	
	/// <summary>
	/// Set in Awake so swarm creatures can report taps through zombieEventManager.m.
	/// </summary>
	public static zombieEventManager m;
			
	int collectedZombies = 0;
	
	public ddAnimData unburrowAnim;
	public ddAnimData burrowAnim;
	
	public AudioClip eventBeginSound;
	public List<GameObject> zombies = new List<GameObject>();

	public GameObject npcPrefabContainer;

	ViewableItem creatureData;
	
	public EventStatus eStatus;
		
	Vector3[] spawnPoints;	
	
	int spawnID;

	int remainingZombies = 5;
	
	public float removeShadowDelay = 0.85f;
	
	void Awake()
	{
		m = this;
	}

	// Use this to store data into the save dictionary
	// How many zombies uncollected, and how many collected (accumulative, not cleared)
	public void SaveAllMicroEventData() {
		// Values are stored as strings and the status as its enum integer; Setup reads
		// remainingZombies back.
		eventData.savedData["remainingZombies"] = remainingZombies.ToString();
		eventData.savedData["collectedZombies"] = collectedZombies.ToString();
		eventData.savedData["MicroEventStatus"] = ((int)eStatus).ToString();
	}
	
	public override void Setup (MicroEventData eventData, System.Action<GameObject, string> GiveSmallRewardCallback, System.Action GiveUltimateRewardCallback) 
	{
		base.Setup (eventData, GiveSmallRewardCallback, GiveUltimateRewardCallback);

		zombies = new List<GameObject>();
		
		creatureData = GenericEditor.GetItem(eventData.data["Character"]);
		
		int spawnCount = eventData.prefabParameters["SpawnCount"].Int();
		
		//-- here we are trying to resume previous saved event... if events didnt get completed prior to leaving park last time.
		int remainingZombiesFromLastTime = eventData.savedData["remainingZombies"].Int();

		// A save resumes only when strictly between zero and the full count: with SpawnCount 5, a
		// saved 3 spawns 3, while a saved 0 or 5 starts a fresh event of 5.
		if (remainingZombiesFromLastTime > 0 && remainingZombiesFromLastTime < spawnCount)
		{
			Debug.Log("continue in-progress micro swarm event, with however many swarmers remain uncollected=" + remainingZombiesFromLastTime);
			StartMicroZombieEvent(remainingZombiesFromLastTime, "", "");  // these empty string params are for the animation to use when everyone appears as a group
		}
		else {
			Debug.Log("start new micro swarm event, with full number of swarmers = " + spawnCount);
			StartMicroZombieEvent(spawnCount, "", "");  // these empty string params are for the animation to use when everyone appears as a group
		}
		
	} // Setup
	public void StartMicroZombieEvent(int numCreatures, string spawnAnimName, string dissapearAnimName)
	{
		if (eventBeginSound != null)
		{
			Sound.Play(eventBeginSound);
		}
		
		// The counters are set before the data check, so they hold these values even when the
		// start is refused.
		remainingZombies = numCreatures;
		collectedZombies = 0;

		if (creatureData == null ) 
		{
			Debug.LogError("cant start micro swarm...  ViewableItem 'creatureData' is null");
			return;
		}
		
		if (npcPrefabContainer != null)
		{
			// Spawning is deferred to Update, which calls spawnZombies on the next frame.
			eStatus =   EventStatus.spawning ;
		}
		else {
			Debug.LogError("cant start micro swarm...  npcPrefabContainer prefab is null");	
		}
	}
	
	public override void TimesUp ()
	{
		Debug.Log("END Micro Zombie Event  TimesUp() ");
		// Only a collecting event can time out; in any other status this returns before touching
		// the creatures.
		if (eStatus != EventStatus.collecting)
		{
			Debug.LogError("Error, trying to end a micro swarm event, that is not currently in progress!");
			return;
		}

		if (eventBeginSound != null)
		{
			Sound.Play(eventBeginSound);
		}

		// Each burrow lowers remainingZombies, and the list is replaced afterward rather than
		// edited while it is being enumerated.
		foreach(GameObject zombie in zombies)
		{
			zombieBurrow (zombie);
		}
		
		zombies = new List<GameObject>();	
		
		eStatus = EventStatus.ending ;
		remainingZombies = 0;
		SaveAllMicroEventData();
		base.TimesUp();
			
	} // TimesUp

	void zombieUnBurrow(ParkWalkerScript walker)
	{
		walker.StartCoroutine (zombieUnBurrowCR(walker));
	}
	
	IEnumerator zombieUnBurrowCR(ParkWalkerScript walker)
	{
		// The walker only begins wandering after the unburrow animation coroutine has finished.
		yield return walker.StartCoroutine(walker.PlayAnimCR(unburrowAnim));
		walker.SetState(ParkWalkerScript.WalkerState.Wander);

	} // zombieUnBurrowCR
	
	IEnumerator removeshadow(GameObject zombie, float t)
	{
		yield return new WaitForSeconds(t);
		removeShadowNow(zombie);
		yield break;
	}

	void removeShadowNow (GameObject zom)
	{
		Transform shadowTrans = GameUtil.FindChild(zom.transform,"Blob_Shadow");
		if (shadowTrans != null)
		{
			Destroy(shadowTrans.gameObject);
		}
		
	}
	
	void zombieBurrow(GameObject zom)
	{
		removeShadowNow(zom);
		// The shadow goes at once, but the object lives four more seconds so the burrow animation
		// can play.
		Destroy (zom,4);
		
		remainingZombies--;

		ParkWalkerScript walker = zom.GetComponentInChildren< ParkWalkerScript >();
		if (walker == null) {
			Debug.LogError("walker is NULL!!!");
		}
		
		walker.StartCoroutine (walker.PlayAnimCR (burrowAnim));
		walker.state = ParkWalkerScript.WalkerState.Static;
	}
	
	void spawnZombies()
	{
		Debug.Log("SPAWN MICRO SWARM !!! num="+remainingZombies);
		
		// Positions come from the fixed default area, and one SpawnCreature call is scheduled per
		// creature.
		spawnPoints = new Vector3[remainingZombies];
		for (int i = 0; i < remainingZombies; i++) {
			Vector3 spawnPos = getASpawnPos (true);
			spawnPoints [i] = spawnPos;
		}
		spawnID = 0;
		for (int i = 0; i < remainingZombies; i++) {
			// Each call fires after its own random 0.2 to 5 second delay, so creatures appear
			// staggered; spawnID hands them the points in order.
			Invoke ("SpawnCreature", Random.Range (0.2f, 5.0f));
		}
	}
	
	Vector3 getASpawnPos (bool safePos)
	{
		// A safe position uses this fixed center with a 15 unit range; otherwise the object named
		// "A Star" becomes the center with a 35 unit range, when it exists.
		Vector3 spawnCenter = new Vector3 (506, 0, 530);
		float spawnRange = 15.0f;
		if (!safePos)
		{
			GameObject aStar = GameObject.Find ("A Star");
			if ( aStar != null ) {
				spawnCenter = aStar.transform.position;
				spawnRange = 35.0f;
			}
		}

		Vector3 dropSpot = new Vector3 (504, 0.0f, 504);
		dropSpot.x = spawnCenter.x + Random.Range (-spawnRange, spawnRange);
		dropSpot.z = spawnCenter.z + Random.Range (-spawnRange, spawnRange);
		return dropSpot;
	}

	void checkSpawnPos(GameObject zom,ParkWalkerScript walker) 
	{
		const int maxit = 20;
		Vector3 closestNodePos = zom.transform.position;
		float dis = 1000.0f;
		int cnt = 0;
		// Tries up to 20 random points, snapping each to the nearest pathfinding node and
		// accepting when the flat gap is at most 8; sampling (510, 0, 520) with nearest node (514,
		// 0, 523) gives a gap of 5 and is accepted.
		while (dis > 8.0f && cnt < maxit) {
				Vector3 newSpawnpos  = getASpawnPos(false);
				closestNodePos = walker.AstarScript.GetClosestNodePos (newSpawnpos);
				// A zero node position is taken as a failed lookup, and the creature stays where
				// it was placed.
				if (closestNodePos.sqrMagnitude == 0) { // Something Wrong.	
					Debug.LogWarning ("checkSpawnPos something went wrong...");
					return;
				}
				Vector3 diff = newSpawnpos - closestNodePos;
				diff.y = 0.0f;
				dis = diff.magnitude;
				cnt++;
		}
		if (cnt < maxit) {
			zom.transform.position = closestNodePos;
		} else {
			Debug.LogError ("checkSpawnPos() failed, tries=" + cnt + " re-try with a safer node Pos");
			// The fallback is a point in the default area, snapped to a node only when the lookup
			// returns a nonzero position.
			Vector3 safeSpawn = getASpawnPos(true);
			zom.transform.position = safeSpawn;
			closestNodePos = walker.AstarScript.GetClosestNodePos (safeSpawn);
			if(closestNodePos.sqrMagnitude > 0.0f) {
				zom.transform.position  = closestNodePos;
				Debug.LogError ("checkSpawnPos() failed,safe spot=" + closestNodePos);
			} 
		}
	}
	
	void SpawnCreature ()
	{
		GameObject spawnObject = (GameObject) Object.Instantiate (npcPrefabContainer);
		if (spawnObject != null) {
			spawnObject.transform.position = spawnPoints[spawnID];
			spawnObject.SendMessage ("Setup", creatureData);
			zombies.Add (spawnObject);
			
			Vector3 vec = Vector3.forward;
			spawnObject.transform.RotateAround (Vector3.up, Random.Range (0, 360f));
			
			ParkWalkerScript walker = spawnObject.GetComponent<ParkWalkerScript>();
			if (walker != null) {
				// Kept static during placement; zombieUnBurrow switches it to Wander once the
				// animation ends.
				walker.SetState(ParkWalkerScript.WalkerState.Static);
				// check for zombies stuck under terrain - so we can replace them.
				checkSpawnPos(spawnObject,walker);
			}
		
			zombieUnBurrow (walker);

			spawnID++;
		}		

	} // SpawnCreature
	
	void UpdateZombies()
	{

	}
	public void collectZombie(GameObject tappedOn)
	{
		bool zombieFound = false;
		// A tap counts only for a creature still in the list, so one already collected or burrowed
		// is ignored.
		foreach (GameObject zo in this.zombies) {
			if (zo == tappedOn) {
				zombieFound = true;
			}
		}
		if (!zombieFound) {
			Debug.LogWarning("clicked Swarmer is not in list  UH OH!!");
			return;
		}
		zombieBurrow(tappedOn);

		zombies.Remove(tappedOn);
		collectedZombies++;

		
		// Give the player a small reward
		if(GiveSmallRewardCallback != null)
		{
			// The reward callback receives the running collected count as text, such as "3" for
			// the third creature.
			GiveSmallRewardCallback(tappedOn, collectedZombies.ToString());						
		}
		
		// remainingZombies was already lowered by zombieBurrow, so this is true once the last
		// creature is collected.
		if ( remainingZombies <= 0 ) {
			Debug.Log("Micro Swarm Event ended, all collected !! WINNER !!!");
			eStatus =   EventStatus.ending ;
			remainingZombies = 0;
			SaveAllMicroEventData();
						
			if (eventBeginSound != null)
			{
				Sound.Play(eventBeginSound);
			}

			// Give the player their ultimate reward
			if(GiveUltimateRewardCallback != null)
			{
				GiveUltimateRewardCallback();
			}
			
			// Destroy the microevent
			Destroy(this.gameObject, 7.0f);
		} else {
			SaveAllMicroEventData();
		}
				
	}
	
	void Update ()
	{
		switch (eStatus)
		{
			case EventStatus.spawning:
				spawnZombies();
				// Moving straight to collecting makes spawnZombies run only once per start.
				eStatus =  EventStatus.collecting ;
			break;
			
			case EventStatus.collecting:
				if (remainingZombies == 0) {
					Debug.Log ("Zombie Swarm WINNER !!!!");
					
					eStatus = EventStatus.idle;
					
				} else {
					UpdateZombies();
				}
			break;
			
			case EventStatus.ending:
				if (remainingZombies == 0) {
					eStatus = EventStatus.idle;
				}
			break;
			
			case EventStatus.idle:
			break;
		}
	}
}
