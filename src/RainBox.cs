/*
 * Scrolls one rain mesh downward at the parent RainManager's speed and wraps it back up, updating
 * only while it is visible. Start gives it the manager's shared mesh with doubled bounds.
 */
using UnityEngine;

public class RainBox : MonoBehaviour
{
	
	MeshFilter mf;
	RainManager manager;
	Transform cachedTransform;

	void Start()
	{
		manager = transform.parent.GetComponent<RainManager>();
		
		mf = GetComponent<MeshFilter>();
		mf.sharedMesh = manager.GetPreGennedMesh();
		cachedTransform = transform;
		
		/// Make sure the bounds are set correctly by scaling them up
		mf.sharedMesh.RecalculateBounds();
		Bounds b = mf.sharedMesh.bounds;
		// The shared mesh is edited, so every box using it gets the doubled bounds.
		b.size = b.size * 2;
		mf.sharedMesh.bounds = b;
		
		// Starts disabled; OnBecameVisible turns Update on only while a camera renders it.
		enabled = false;
		
	}
	
	void OnBecameVisible ()
	{
		enabled = true;
	}
	
	void OnBecameInvisible ()
	{
		enabled = false;
	}
	
	void Update()
	{
		cachedTransform.position -= Vector3.up * Time.deltaTime * manager.fallingSpeed;
		
		// Example with areaHeight 10 and minYPosition 0: at y = -10.1 the sum is -0.1, so the box
		// jumps up 20 to y = 9.9.
		if (cachedTransform.position.y + manager.areaHeight < manager.minYPosition)
			cachedTransform.position = cachedTransform.position + Vector3.up * manager.areaHeight * 2;
	}
	
	void OnDrawGizmos()
	{
		if (transform.parent)
		{
			Gizmos.color = new Color(0.2f, 0.3f, 3, 0.35f);
			RainManager manager = transform.parent.GetComponent<RainManager>();
			if (manager)
			{
				Gizmos.DrawWireCube(transform.position + transform.up * manager.areaHeight * 0.5f,
				                    new Vector3(manager.areaSize, manager.areaHeight, manager.areaSize));
			}
		}
	}
}
