/*
 * Draws editor gizmos for a NavMesh agent: a cube and upward line at its position, plus a line and
 * marker at its current destination.
 */
using UnityEngine;

public class navBot : MonoBehaviour {
	
	NavMeshAgent navAgent;
	

	
	// Use this for initialization
	void Start () {
	
		navAgent = GetComponent<NavMeshAgent>();
		
	}
	
	void OnDrawGizmos(){
		
		Gizmos.color = Color.blue;
		Gizmos.DrawCube(transform.position,new Vector3(0.2f,0.2f,0.2f));
		
		Gizmos.color = Color.cyan;
		Gizmos.DrawLine(transform.position,transform.position+Vector3.up);
		
		Gizmos.color = Color.black;
		// Relies on Start having already assigned navAgent.
		Gizmos.DrawLine(transform.position,navAgent.destination);
		
		Gizmos.color = Color.green;
		Gizmos.DrawCube(navAgent.destination,new Vector3(0.1f,0.35f,0.1f));
	}

}
