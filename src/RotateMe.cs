using UnityEngine;

public class RotateMe : MonoBehaviour {
    public Vector3 rotateSpeed;
    public bool rotateEnabled=true;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Skips the call when speed is zero; rotation is in degrees per second about local axes,
        // so it stays frame-rate independent.
        if (rotateEnabled&&rotateSpeed.sqrMagnitude>0) this.transform.Rotate(rotateSpeed*Time.deltaTime,Space.Self);
	}
}
