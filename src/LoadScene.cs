/*
 * Loads the scene named in _SceneName as soon as this object starts.
 */
using UnityEngine;

public class LoadScene : MonoBehaviour 
{
	public string _SceneName = "0LoadFirst";

	void Start () 
	{
		Application.LoadLevel(_SceneName);
	}
}
