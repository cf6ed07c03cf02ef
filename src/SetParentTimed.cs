/*
 * Moves this object under the given parent timer seconds after Start.
 */
using UnityEngine;

public class SetParentTimed : MonoBehaviour {
    public float timer;
    public Transform parent;

	// Use this for initialization
	void Start () {
        this.InvokeGPC(timer, new System.Action(()=> 
        {
            this.transform.parent = parent;
        }));
	}
}
