/*
 * Serializable camera preset: a name, transition time, camera position and look-at point, with
 * default values.
 */
using UnityEngine;

[System.Serializable]
public class NpcCameraSetting
{
	public string name;
	public float transitionTime = 1.5f;
	public Vector3 position = new Vector3(-0.2f, 1.05f, 1.1f);
	public Vector3 lookAtPoint = new Vector3(-0.45f, 1.1f, 0.0f);
}
