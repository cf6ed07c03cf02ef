using UnityEngine;

/// <summary>
/// Rain: its RainBox children fall through an area areaSize wide and areaHeight high and loop back up
/// below minYPosition. They all share one mesh of drops, made here once.
/// </summary>
public class RainManager : MonoBehaviour
{
	public float areaSize = 40f;
	public float areaHeight = 15f;
	public float fallingSpeed = 23f;
	public float minYPosition = -10f;
	public int numberOfDrops = 400;
	public float dropWidth = 0.05f;
	public float dropLength = 0.5f;

	Mesh preGennedMesh;

	/// <summary>The shared mesh: numberOfDrops upright quads scattered through the area.</summary>
	public Mesh GetPreGennedMesh()
	{
		if (preGennedMesh != null)
		{
			return preGennedMesh;
		}
		Vector3[] vertices = new Vector3[numberOfDrops * 4];
		Vector2[] uv = new Vector2[numberOfDrops * 4];
		int[] triangles = new int[numberOfDrops * 6];
		for (int i = 0; i < numberOfDrops; i++)
		{
			Vector3 drop = new Vector3(Random.Range(-0.5f, 0.5f) * areaSize, Random.Range(0f, areaHeight), Random.Range(-0.5f, 0.5f) * areaSize);
			int v = i * 4;
			vertices[v] = drop + new Vector3(-dropWidth, 0f, 0f);
			vertices[v + 1] = drop + new Vector3(dropWidth, 0f, 0f);
			vertices[v + 2] = drop + new Vector3(dropWidth, dropLength, 0f);
			vertices[v + 3] = drop + new Vector3(-dropWidth, dropLength, 0f);
			uv[v] = new Vector2(0f, 0f);
			uv[v + 1] = new Vector2(1f, 0f);
			uv[v + 2] = new Vector2(1f, 1f);
			uv[v + 3] = new Vector2(0f, 1f);
			int t = i * 6;
			triangles[t] = v;
			triangles[t + 1] = v + 2;
			triangles[t + 2] = v + 1;
			triangles[t + 3] = v;
			triangles[t + 4] = v + 3;
			triangles[t + 5] = v + 2;
		}
		preGennedMesh = new Mesh();
		preGennedMesh.vertices = vertices;
		preGennedMesh.uv = uv;
		preGennedMesh.triangles = triangles;
		return preGennedMesh;
	}
}
