using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Places, moves and removes the park's decorations (MainControlScript.decorations). Each one gets a
/// scene object under ParentOfAllPlaceableObjects, loaded with Res from the folder of its kind, at
/// local (posX, 0, posY). Obstructions claim the grid cells under their footprint, so that two
/// objects can't overlap; cells are layoutGridSize world units wide and positions snap to them.
/// </summary>
public class LayoutScript : MonoBehaviour
{
	/// <summary>Step between the spots tried for a new object: the width of a path tile.</summary>
	const float placementStep = 3f;

	public static LayoutScript Ref;
	/// <summary>True once the saved decorations have their scene objects.</summary>
	public static bool initialized;
	/// <summary>Every placeable tool by ID, from LoadToolData.</summary>
	public static Dictionary<string, DecorationInfo> toolData = new Dictionary<string, DecorationInfo>();
	static bool gridGuidesOn;

	public GameObject ParentOfAllPlaceableObjects;
	/// <summary>Width of a collision cell, in world units.</summary>
	public int layoutGridSize = 1;
	/// <summary>x of the river bank, relative to this object: only water items may reach past it.</summary>
	public float riverXForPaths;
	/// <summary>The land, in local coordinates of ParentOfAllPlaceableObjects; grows to hold every expansion plot.</summary>
	public Rect layoutBounds = new Rect(0f, 0f, 150f, 150f);

	internal Decoration lastDecorationPurchased;
	internal bool running_reCalcPathsCR;
	internal LandExpansionManager LandExpansionManager = new LandExpansionManager();

	HashSet<long> blockedCells = new HashSet<long>();

	/// <summary>
	/// Builds toolData from the game data: buildings, decorations and land expansions, each with its
	/// "Width" and "Height" (default 3) and "Prefab", and the built-in path tile.
	/// </summary>
	public static void LoadToolData()
	{
		toolData.Clear();
		AddToolData("Group_Buildings", DecorationInfo.DecorationType.Concession, ToolHelper.dirBuildings);
		AddToolData("Group_Decorations", DecorationInfo.DecorationType.Decoration, ToolHelper.dirDecorations);
		AddToolData("Group_ExpansionData", DecorationInfo.DecorationType.Expansion, ToolHelper.dirExpansions);
		toolData["path"] = new DecorationInfo { id = "path", type = DecorationInfo.DecorationType.Path, prefabFolder = ToolHelper.dirDecorations, prefab = "path" };
	}

	static void AddToolData(string group, DecorationInfo.DecorationType type, string folder)
	{
		List<ViewableItem> items = GenericEditor.GetGroup(group);
		if (items == null)
			return;

		foreach (ViewableItem item in items)
		{
			toolData[item.ID] = new DecorationInfo {
				id = item.ID,
				type = type,
				data = item,
				width = string.IsNullOrEmpty(item["Width"]) ? 3f : item["Width"].Float(),
				height = string.IsNullOrEmpty(item["Height"]) ? 3f : item["Height"].Float(),
				prefabFolder = folder,
				prefab = item["Prefab"]
			};
		}
	}

	void Awake()
	{
		Ref = this;
		initialized = false;
	}

	/// <summary>
	/// Adds a plot for every land expansion not cleared yet (at its "Position X", "Position Z"), makes
	/// the scene objects of all saved decorations and fences the plots off.
	/// </summary>
	void Start()
	{
		List<Decoration> decorations = MainControlScript.Instance.decorations;

		// The land reaches over every expansion plot, cleared or not.
		List<ViewableItem> expansions = GenericEditor.GetGroup("Group_ExpansionData");
		if (expansions != null)
		{
			foreach (ViewableItem item in expansions)
			{
				Decoration plot = new Decoration { toolId = item.ID, uniqueId = item.ID, posX = item["Position X"].Float(), posY = item["Position Z"].Float() };
				Rect r = getDecorationRect(plot);
				float xMin = Mathf.Min(layoutBounds.xMin, r.xMin);
				float yMin = Mathf.Min(layoutBounds.yMin, r.yMin);
				layoutBounds = new Rect(xMin, yMin, Mathf.Max(layoutBounds.xMax, r.xMax) - xMin, Mathf.Max(layoutBounds.yMax, r.yMax) - yMin);

				if (Inventory.GetItemQuantity(item.ID) <= 0 && !decorations.Exists(d => d != null && d.uniqueId == item.ID))
				{
					decorations.Add(plot);
				}
			}
		}

		decorations.RemoveAll(d => d == null || d.toolData == null);
		foreach (Decoration dec in decorations)
		{
			SpawnSceneObject(dec);
			setCollisions(dec, true);
		}

		initialized = true;
		ParkSceneScript.m.SetupFence();
		LandExpansionManager.ShowAvailableExpansions();
		reCalcPaths();
	}

	void OnDestroy()
	{
		if (Ref == this)
		{
			initialized = false;
		}
	}

	/// <summary>
	/// Adds a decoration of the tool at worldPos (snapped to the grid) to the park and returns its
	/// scene object. With addToDecorations false it is not saved.
	/// </summary>
	public GameObject CreateDecoration(string toolId, Vector3 worldPos, bool addToDecorations)
	{
		Vector3 local = worldPos - ParentOfAllPlaceableObjects.transform.position;
		Decoration dec = new Decoration {
			toolId = toolId,
			uniqueId = System.Guid.NewGuid().ToString(),
			posX = Snap(local.x),
			posY = Snap(local.z)
		};
		if (addToDecorations)
		{
			MainControlScript.Instance.decorations.Add(dec);
		}

		GameObject obj = SpawnSceneObject(dec);
		setCollisions(dec, true);
		obj.SendMessage("JustCreated", SendMessageOptions.DontRequireReceiver);
		return obj;
	}

	/// <summary>
	/// Places a bought (or stored) tool on the first free spot around the camera and returns its scene
	/// object, or null when there is no room. A new building starts under construction for its
	/// "Minutes to Complete"; one coming back from storage is built.
	/// </summary>
	public GameObject PurchaseDecoration(string toolId, string uniqueId)
	{
		DecorationInfo info = DecorationInfo.Get(toolData, toolId);
		if (info == null)
		{
			Debug.LogError("[LayoutScript.PurchaseDecoration] unknown tool " + toolId);
			return null;
		}

		Vector3 spot;
		if (!FindFreeSpot(info, out spot))
		{
			return null;
		}

		GameObject obj = CreateDecoration(toolId, spot, true);
		Decoration dec = getDecoration(obj);
		if (!string.IsNullOrEmpty(uniqueId))
		{
			dec.uniqueId = uniqueId;
		}

		if (info.type == DecorationInfo.DecorationType.Concession)
		{
			ConcessionData cd = obj.GetComponent<ConcessionScript>().concessionData;
			cd.uniqueId = dec.uniqueId;
			cd.underConstruction = Inventory.GetItemRedeemableQuantity(toolId) <= 0;
			cd.constructionFinishTime = new DateTimeWrapper(InternetChecker.dateTimeNow.AddMinutes(info.data["Minutes to Complete"].Float()));
		}

		lastDecorationPurchased = dec;
		return obj;
	}

	/// <summary>
	/// Snaps a dragged object to the grid, stores its new position and shows whether it fits there.
	/// </summary>
	public void checkObjectMove(GameObject obj)
	{
		Decoration dec = getDecoration(obj);
		if (dec == null)
			return;

		Vector3 local = obj.transform.localPosition;
		dec.posX = Snap(local.x);
		dec.posY = Snap(local.z);
		obj.transform.localPosition = new Vector3(dec.posX, 0f, dec.posY);

		ParkSceneScript.m.UpdateCheckRedHighlight(dec, Vector2.zero, true, null);
	}

	/// <summary>
	/// True when the decoration at its current position lies on the land, on the right side of the
	/// river and on free cells.
	/// </summary>
	public bool CanPlace(Decoration dec)
	{
		Rect r = getDecorationRect(dec);
		if (r.xMin < layoutBounds.xMin || r.yMin < layoutBounds.yMin || r.xMax > layoutBounds.xMax || r.yMax > layoutBounds.yMax)
			return false;

		float riverX = transform.position.x + riverXForPaths - ParentOfAllPlaceableObjects.transform.position.x;
		bool water = dec.data && dec.data["Placement Restriction"] == "Water";
		if (water ? r.xMin > riverX : r.xMin < riverX)
			return false;

		return setCollisions(dec, true, true);
	}

	/// <summary>
	/// Claims (set) or frees the cells under an obstruction. Returns whether they were all free; with
	/// checkOnly nothing changes.
	/// </summary>
	public bool setCollisions(Decoration dec, bool set, bool checkOnly = false)
	{
		if (!dec.toolData.obstruction)
			return true;

		List<long> cells = Cells(getDecorationRect(dec));
		bool free = !cells.Any(c => blockedCells.Contains(c));
		if (checkOnly)
			return free;

		foreach (long cell in cells)
		{
			if (set)
				blockedCells.Add(cell);
			else
				blockedCells.Remove(cell);
		}
		return free;
	}

	/// <summary>
	/// The footprint in local coordinates; an odd number of quarter turns swaps width and height.
	/// </summary>
	public Rect getDecorationRect(Decoration dec)
	{
		float w = dec.toolData.width;
		float h = dec.toolData.height;
		if (dec.rot % 2 != 0)
		{
			float t = w;
			w = h;
			h = t;
		}
		return new Rect(dec.posX - w / 2f, dec.posY - h / 2f, w, h);
	}

	public Decoration getDecoration(GameObject obj)
	{
		return MainControlScript.Instance.decorations.Find(d => d != null && d.sceneObject == obj);
	}

	/// <summary>
	/// Adds the decorations of list whose footprint holds the world point to result; false when the
	/// point is off the land.
	/// </summary>
	public bool getDecorationsAtPos(Vector3 worldPos, List<Decoration> list, List<Decoration> result)
	{
		Vector3 local = worldPos - ParentOfAllPlaceableObjects.transform.position;
		return getDecorationsAtPos(local.x, local.z, list, result);
	}

	/// <summary>
	/// Adds the decorations of list whose footprint holds the local point (x, y) to result; false when
	/// the point is off the land.
	/// </summary>
	public bool getDecorationsAtPos(float x, float y, List<Decoration> list, List<Decoration> result)
	{
		Vector2 point = new Vector2(x, y);
		if (!layoutBounds.Contains(point))
			return false;

		foreach (Decoration dec in list)
		{
			if (dec != null && dec.toolData != null && getDecorationRect(dec).Contains(point))
				result.Add(dec);
		}
		return true;
	}

	/// <summary>
	/// The placed decorations of a type; with activeOnly, only those whose scene object is shown.
	/// </summary>
	public List<Decoration> GetDecorationsOfType(DecorationInfo.DecorationType type, bool activeOnly = true)
	{
		return MainControlScript.Instance.decorations.Where(d => d != null && d.toolData != null && d.toolData.type == type
			&& (!activeOnly || (d.sceneObject && d.sceneObject.activeInHierarchy))).ToList();
	}

	/// <summary>
	/// Tells the scene object it is going away and frees its cells, unless it is being edited and
	/// they are free already.
	/// </summary>
	public void cleanUpSceneObject(Decoration dec)
	{
		if (dec.sceneObject)
			dec.sceneObject.SendMessage("LayoutDestroyObject", SendMessageOptions.DontRequireReceiver);

		if (!dec.hackFixDoNotUnsetCollisionsOnDestroy)
			setCollisions(dec, false);

		if (dec.gridGuide)
			Destroy(dec.gridGuide);
	}

	/// <summary>
	/// Takes the decoration out of the saved list; its scene object stays.
	/// </summary>
	public void destroyDecoration(Decoration dec)
	{
		MainControlScript.Instance.decorations.Remove(dec);
	}

	/// <summary>
	/// Removes a placed object with its decoration and building data; false when it is not one.
	/// </summary>
	public bool destroyObject(GameObject obj)
	{
		Decoration dec = getDecoration(obj);
		if (dec == null)
			return false;

		cleanUpSceneObject(dec);
		destroyDecoration(dec);
		MainControlScript.Instance.concessionDatas.RemoveAll(cd => cd.uniqueId == dec.uniqueId);
		Destroy(obj);
		return true;
	}

	/// <summary>
	/// Gives the decoration's scene object its "Grid Placement Guide" child, the footprint shown in
	/// edit mode.
	/// </summary>
	public void AddGridGuidPlacement(Decoration dec)
	{
		if (dec.gridGuide || !dec.sceneObject)
			return;

		GameObject guide = Res.Load("Grid Placement Guide", ToolHelper.dirDecorations);
		guide.name = "Grid Placement Guide";
		guide.transform.parent = dec.sceneObject.transform;
		guide.transform.localPosition = new Vector3(0f, 0.01f, 0f);
		guide.transform.localRotation = Quaternion.identity;
		guide.transform.localScale = new Vector3(dec.toolData.width, 1f, dec.toolData.height);
		dec.gridGuide = guide;
	}

	/// <summary>
	/// Colours the grid guide of a placed object; a renderQueue of 0 or more is set as well.
	/// </summary>
	public static void TintGridGuide(GameObject sceneObject, Color color, int renderQueue)
	{
		Transform guide = sceneObject.transform.Find("Grid Placement Guide");
		if (guide == null)
			return;

		foreach (Renderer r in guide.GetComponentsInChildren<Renderer>(true))
		{
			r.material.color = color;
			if (renderQueue >= 0)
				r.material.renderQueue = renderQueue;
		}
	}

	public static void TurnOnGridGuides()
	{
		gridGuidesOn = true;
		foreach (Decoration dec in MainControlScript.Instance.decorations)
		{
			if (dec.toolData.type != DecorationInfo.DecorationType.Expansion)
				Ref.AddGridGuidPlacement(dec);
		}
	}

	public static void TurnOffGridGuides()
	{
		gridGuidesOn = false;
		foreach (Decoration dec in MainControlScript.Instance.decorations)
		{
			if (dec.gridGuide)
				Destroy(dec.gridGuide);
			dec.gridGuide = null;
		}
	}

	/// <summary>
	/// Rebuilds the walkers' navigation graph after the layout changed, once per frame at most.
	/// </summary>
	public void reCalcPaths()
	{
		if (!running_reCalcPathsCR)
			StartCoroutine(reCalcPathsCR());
	}

	IEnumerator reCalcPathsCR()
	{
		running_reCalcPathsCR = true;
		// Objects destroyed this frame are gone on the next one.
		yield return 0;
		if (AstarPath.active != null)
			AstarPath.active.Scan();
		running_reCalcPathsCR = false;
	}

	GameObject SpawnSceneObject(Decoration dec)
	{
		DecorationInfo info = dec.toolData;
		GameObject obj = Res.Load(info.prefab, info.prefabFolder);
		obj.name = info.data ? info.data["Display Name"] : info.id;
		obj.transform.parent = ParentOfAllPlaceableObjects.transform;
		obj.transform.localPosition = new Vector3(dec.posX, 0f, dec.posY);
		obj.transform.localEulerAngles = new Vector3(0f, 90f * dec.rot, 0f);
		dec.sceneObject = obj;

		// The script of the object's kind, and for everything but land plots what it takes to be
		// touched and moved in edit mode.
		switch (info.type)
		{
		case DecorationInfo.DecorationType.Concession:
			Need<ConcessionScript>(obj);
			LinkConcession(dec);
			break;
		case DecorationInfo.DecorationType.Decoration:
			Need<DecorationScript>(obj).data = info.data;
			break;
		case DecorationInfo.DecorationType.Path:
			Need<PathNode>(obj);
			break;
		case DecorationInfo.DecorationType.Expansion:
			Need<ExpansionScript>(obj).dec = dec;
			break;
		}
		if (info.type != DecorationInfo.DecorationType.Expansion)
		{
			Need<BoxCollider>(obj);
			Need<ClickControllerScript>(obj);
			if (info.type != DecorationInfo.DecorationType.Path)
				Need<EditModeScript>(obj);
			if (gridGuidesOn)
				AddGridGuidPlacement(dec);
		}
		return obj;
	}

	/// <summary>
	/// Joins a building to its ConcessionData; one without data (new, or lost from the save) gets a
	/// built one.
	/// </summary>
	void LinkConcession(Decoration dec)
	{
		ConcessionData cd = MainControlScript.Instance.concessionDatas.Find(c => c.uniqueId == dec.uniqueId);
		if (cd == null)
		{
			cd = new ConcessionData { uniqueId = dec.uniqueId, toolId = dec.toolId, lastCollectTime = InternetChecker.dateTimeNow };
			MainControlScript.Instance.concessionDatas.Add(cd);
		}
		cd.sceneObject = dec.sceneObject.GetComponent<ConcessionScript>();
		cd.sceneObject.concessionData = cd;
	}

	/// <summary>
	/// Looks for a free spot for the tool in growing squares around the point the camera looks at
	/// (kept on the land).
	/// </summary>
	bool FindFreeSpot(DecorationInfo info, out Vector3 worldPos)
	{
		Vector3 parent = ParentOfAllPlaceableObjects.transform.position;
		Vector3 look = MainControlScript.Instance.GetCameraLookPos() - parent;
		Decoration probe = new Decoration { toolId = info.id, toolData = info };
		float cx = Snap(Mathf.Clamp(look.x, layoutBounds.xMin, layoutBounds.xMax));
		float cz = Snap(Mathf.Clamp(look.z, layoutBounds.yMin, layoutBounds.yMax));
		int maxRing = Mathf.CeilToInt(Mathf.Max(layoutBounds.width, layoutBounds.height) / placementStep);

		for (int ring = 0; ring <= maxRing; ring++)
		{
			for (int dx = -ring; dx <= ring; dx++)
			{
				for (int dz = -ring; dz <= ring; dz++)
				{
					if (Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dz)) != ring)
						continue;

					probe.posX = cx + dx * placementStep;
					probe.posY = cz + dz * placementStep;
					if (CanPlace(probe))
					{
						worldPos = parent + new Vector3(probe.posX, 0f, probe.posY);
						return true;
					}
				}
			}
		}

		worldPos = Vector3.zero;
		return false;
	}

	/// <summary>
	/// The cells whose centres lie in the rect.
	/// </summary>
	List<long> Cells(Rect r)
	{
		float size = layoutGridSize;
		List<long> cells = new List<long>();
		for (int x = Mathf.CeilToInt(r.xMin / size - 0.5f); x < Mathf.CeilToInt(r.xMax / size - 0.5f); x++)
		{
			for (int z = Mathf.CeilToInt(r.yMin / size - 0.5f); z < Mathf.CeilToInt(r.yMax / size - 0.5f); z++)
			{
				cells.Add(((long)x << 32) | (uint)z);
			}
		}
		return cells;
	}

	float Snap(float value)
	{
		return Mathf.Round(value / layoutGridSize) * layoutGridSize;
	}

	static T Need<T>(GameObject obj) where T : Component
	{
		T component = obj.GetComponent<T>();
		if (component == null)
			component = obj.AddComponent<T>();
		return component;
	}
}
