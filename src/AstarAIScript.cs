using System;
using Pathfinding;
using UnityEngine;

/// <summary>
/// Walks its object along an A* path to a destination at speed, turning toward where it goes (or,
/// standing, toward a forward it was given) at rotateSpeed degrees a second. Raises
/// OnReachedDestination on arrival, or when it stops making progress while allowUpdateStuck is set.
/// </summary>
public class AstarAIScript : MonoBehaviour
{
	/// <summary>Seconds without progress after which a walker counts as stuck.</summary>
	const float stuckSeconds = 3f;

	public float speed = 5f;
	public float rotateSpeed = 360f;

	public Action<AstarAIScript> OnReachedDestination;

	internal bool movementEnabled = true;
	internal bool rotationEnabled = true;
	internal bool allowUpdateStuck = true;
	internal float currentSpeed;
	internal float currentSpeedSmooth;
	internal Vector3 oldPos;
	internal Path path;
	internal Node targetNode;
	internal Vector3 targetForward;
	internal bool facingTargetForward;
	/// <summary>True while a path has been asked for and not found yet.</summary>
	internal bool waitingOnPathCompleteCallback;

	Transform cacheTransform;
	int pathIndex;
	float stuckTime;

	public Transform CacheTransform
	{
		get
		{
			if (cacheTransform == null)
				cacheTransform = transform;
			return cacheTransform;
		}
	}

	public Node GetClosestNode(Vector3 position)
	{
		return (Node)AstarPath.active.GetNearest(position).node;
	}

	public Vector3 GetClosestNodePos(Vector3 position)
	{
		return (Vector3)GetClosestNode(position).position;
	}

	/// <summary>
	/// Finds the path from here to the node nearest destination and starts following it.
	/// </summary>
	public Path SetTargetDestination(Vector3 destination)
	{
		waitingOnPathCompleteCallback = true;
		targetNode = GetClosestNode(destination);
		path = new Path(CacheTransform.position, (Vector3)targetNode.position);
		pathIndex = 1;
		stuckTime = 0f;
		waitingOnPathCompleteCallback = false;
		return path;
	}

	public void SetTargetForward(Vector3 forward)
	{
		targetForward = forward;
		facingTargetForward = false;
	}

	void Update()
	{
		float dt = Time.deltaTime;
		Vector3 moveDir = Vector3.zero;

		if (movementEnabled && path != null && !path.error)
		{
			Vector3 pos = CacheTransform.position;
			Vector3 target = path.vectorPath[pathIndex];
			target.y = pos.y;
			Vector3 toTarget = target - pos;
			float step = speed * dt;
			if (toTarget.magnitude <= step)
			{
				CacheTransform.position = target;
				if (++pathIndex >= path.vectorPath.Length)
				{
					ReachedDestination();
				}
			}
			else
			{
				moveDir = toTarget.normalized;
				CacheTransform.position = pos + moveDir * step;
			}
		}

		currentSpeed = dt > 0f ? (CacheTransform.position - oldPos).magnitude / dt : 0f;
		currentSpeedSmooth = Mathf.Lerp(currentSpeedSmooth, currentSpeed, dt * 10f);
		oldPos = CacheTransform.position;

		if (allowUpdateStuck && movementEnabled && path != null)
		{
			stuckTime = currentSpeed < speed * 0.1f ? stuckTime + dt : 0f;
			if (stuckTime > stuckSeconds)
			{
				ReachedDestination();
			}
		}

		Vector3 face = moveDir != Vector3.zero ? moveDir : targetForward;
		if (rotationEnabled && face != Vector3.zero)
		{
			CacheTransform.rotation = Quaternion.RotateTowards(CacheTransform.rotation, Quaternion.LookRotation(face), rotateSpeed * dt);
		}
		facingTargetForward = targetForward != Vector3.zero && Vector3.Angle(CacheTransform.forward, targetForward) < 5f;
	}

	void ReachedDestination()
	{
		path = null;
		stuckTime = 0f;
		if (OnReachedDestination != null)
		{
			OnReachedDestination(this);
		}
	}
}
