/*
 * Picks which dirt-path model a path decoration shows, and how it is turned, from the path
 * decorations one grid step away on each side. UpdateModel looks up this object's decoration
 * through LayoutScript and probes the four neighbouring positions. It packs the hits into a
 * four-bit mask, maps the mask to a child model and a quarter-turn rotation, and writes that
 * rotation back into the decoration. JustCreated and LayoutDestroyObject then have the other path
 * nodes re-run the same check so neighbours gain or lose the connection. A node being removed sets
 * its destroying flag first, so those neighbours already treat it as gone.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// requires a clickcontroller and box collider
public class PathNode : MonoBehaviour
{
    /// <summary>
    /// Grid distance between adjacent path pieces: a neighbour is looked for exactly 3 units away
    /// along x or y, not anywhere in between.
    /// </summary>
    public const int pathNodeSize = 3;
    public ClickControllerScript ccs;

    void Start()
    {
        // The model is chosen first; the collider and click checking are then switched off, so the
        // path piece is not picked by clicks after placement.
        UpdateModel(false);
        ccs = GetComponent<ClickControllerScript>();
        ccs.check = false;
        collider.enabled = false;
    }

    /// <summary>
    /// Runs when the decoration is removed from the layout: any pending CheckCR is stopped, and the
    /// node is flagged as destroying before the other nodes re-check, so they stop counting it as a
    /// neighbour.
    /// </summary>
    public void LayoutDestroyObject()
    {
        StopAllCoroutines();
        if (debugPathing)
        {
            Debug.Log("LayoutDestroyObject");
        }
        Decoration dec = LayoutScript.Ref.getDecoration(gameObject);
        if (dec == null)
        {
            // Without a decoration record there is nothing the neighbours could have connected to,
            // so no refresh is triggered.
            return;
        }
        destroying = true;
        CheckAllOtherNodes();
    }

    /// <summary>
    /// Set while the node is being removed; read by other nodes through IsBeingDestroyed.
    /// </summary>
    private bool debugPathing = false;
    private bool destroying = false;

    /// <summary>
    /// A path decoration whose scene object is missing, or has no PathNode, counts as not being
    /// destroyed and still forms a connection.
    /// </summary>
    private static bool IsBeingDestroyed(Decoration d)
    {
        if (d.sceneObject == null)
            return false;
        PathNode node = d.sceneObject.GetComponent<PathNode>();
        return node != null && node.destroying;
    }

    /// <summary>
    /// Rebuilds this node's look from its neighbours; with updateOthers true it also makes every
    /// other path node rebuild, which JustCreated uses so the neighbours connect to a new piece.
    /// </summary>
    private void UpdateModel(bool updateOthers)
    {
        Decoration dec = LayoutScript.Ref.getDecoration(gameObject);

        var entries = new List<Decoration>();

        int direction = 0; // lower 4 bits will indicate connection to right, left, up, down
        if (dec == null)
        {
            if(debugPathing)
                Debug.LogError("dec does not exist for object " + gameObject.GetInstanceID(), this);
            return;
        }

        // Bit 1 is a path to the right (+x), 2 to the left (-x), 4 above (+y), 8 below (-y); for
        // example, paths right and above give 1 | 4 = 5, a corner at orientation 1.
        if (LayoutScript.Ref.getDecorationsAtPos(dec.pos.x + pathNodeSize, dec.pos.y, MainControlScript.Instance.decorations, entries)
            && ContainsPath(entries))
        {
            direction |= 1;
        }
        // The list is cleared between probes because getDecorationsAtPos fills the caller's list
        // and ContainsPath also reduces it to the match.
        entries.Clear();
        if (LayoutScript.Ref.getDecorationsAtPos(dec.pos.x - pathNodeSize, dec.pos.y, MainControlScript.Instance.decorations, entries)
            && ContainsPath(entries))
        {
            direction |= 2;
        }
        entries.Clear();
        if (LayoutScript.Ref.getDecorationsAtPos(dec.pos.x, dec.pos.y + pathNodeSize, MainControlScript.Instance.decorations, entries)
            && ContainsPath(entries))
        {
            direction |= 4;
        }
        entries.Clear();
        if (LayoutScript.Ref.getDecorationsAtPos(dec.pos.x, dec.pos.y - pathNodeSize, MainControlScript.Instance.decorations, entries)
            && ContainsPath(entries))
        {
            direction |= 8;
        }

        // Indexed by selection; the strings must match the child object names exactly, or no model
        // is shown.
        string[] options = { "dirtPath Spot", "dirtPath End", "dirtPath Straight", "dirtPath Corner", "dirtPath 3way", "dirtPath 4way" };
        int selection = 0;
        int orientation = 0; // 0 .. 3 cw angle of rotation

        // direction 
        // 4 = up
        // 8 = down
        // 12 = up down

        // pathnode 0 degrees - pointing north

        switch (direction)
        {
            case 0:
                if (debugPathing)
                    Debug.Log("no connecting paths", this);
                selection = 0;
                orientation = 0;
                break;
            case 1:
                if (debugPathing)
                    Debug.Log("path to the right", this);
                selection = 1;
                orientation = 1;
                break;
            case 2:
                if (debugPathing)
                    Debug.Log("path to the left", this);
                selection = 1;
                orientation = 3;
                break;
            case 4:
                if (debugPathing)
                    Debug.Log("path above", this);
                selection = 1;
                orientation = 0;
                break;
            case 8:
                if (debugPathing)
                    Debug.Log("path below", this);
                selection = 1;
                orientation = 2;
                break;
            case 3:
                if (debugPathing)
                    Debug.Log("paths right and left", this);
                selection = 2;
                orientation = 1;
                break;
            case 12:
                if (debugPathing)
                    Debug.Log("paths above and below", this);
                selection = 2;
                orientation = 0;
                break;
            // corners
            case 6:
                if (debugPathing)
                    Debug.Log("paths above and left", this);
                selection = 3;
                orientation = 0;
                break;
            case 5:
                if (debugPathing)
                    Debug.Log("paths above and right", this);
                selection = 3;
                orientation = 1;
                break;
            case 9:
                if (debugPathing)
                    Debug.Log("paths below and right", this);
                selection = 3;
                orientation = 2;
                break;
            case 10:
                if (debugPathing)
                    Debug.Log("paths below and left", this);
                selection = 3;
                orientation = 3;
                break;
            // three way intersections
            case 7:
                if (debugPathing)
                    Debug.Log("paths above, left and right", this);
                selection = 4;
                orientation = 0;
                break;
            case 13:
                if (debugPathing)
                    Debug.Log("paths above, below and right", this);
                selection = 4;
                orientation = 1;
                break;
            case 11:
                if (debugPathing)
                    Debug.Log("paths below, left and right", this);
                selection = 4;
                orientation = 2;
                break;
            case 14:
                if (debugPathing)
                    Debug.Log("paths above, below and left", this);
                selection = 4;
                orientation = 3;
                break;
            // connections on all four sides
            case 15:
            // Only the four probe bits can be set, so the default branch catches nothing beyond 15
            // and acts as a fallback.
            default:
                if (debugPathing)
                    Debug.Log("paths every which way", this);
                selection = 5;
                orientation = 0;
                break;
        }

        // Orientation becomes a yaw of 0, 90, 180 or 270 degrees; for example, orientation 3 turns
        // the piece 270 degrees. Storing it in dec.rot keeps the layout data in step with the
        // scene.
        transform.localRotation = Quaternion.Euler(0, 90 * orientation, 0);
        dec.rot = orientation;

        foreach (Transform t in transform)
        {
            // Placement-guide children are left as they are; every other child is active only when
            // its name equals the chosen model name.
            if (!t.name.Contains("Grid Placement Guide"))
                t.SetActive(t.name == options[selection]);
        }

        if (updateOthers)
        {
            CheckAllOtherNodes();
        }
    }

    /// <summary>
    /// On a match, the list is reduced to just the path decoration found; the caller clears it
    /// before the next probe anyway.
    /// </summary>
    private bool ContainsPath(List<Decoration> decs)
    {
        foreach (Decoration d in decs)
        {
            if (d.toolData.type == DecorationInfo.DecorationType.Path && !IsBeingDestroyed(d))
            {
                decs.Clear();
                decs.Add(d);
                return true;
            }
        }
        return false;
    }

	public void Check()
	{
		UpdateModel(false);
	}
	
	/// <summary>
	/// Refreshes every path decoration that has a scene object, including this one if it is placed;
	/// unlike CheckAllOtherNodes it is static and needs no instance.
	/// </summary>
	public static void CheckAllNodes()
	{
		var otherPathNodes = MainControlScript.Instance.decorations.Where(entry => entry.toolData.type == DecorationInfo.DecorationType.Path
	       && entry.sceneObject != null).Select(entry => entry.sceneObject.GetComponent<PathNode>());
		foreach (PathNode path in otherPathNodes)
		{
			path.Check();
		}
	}
	
	public void CheckAllOtherNodes()
	{
		// This node's own object is excluded so a caller that has just updated itself does not do
		// it twice.
		var otherPathNodes = MainControlScript.Instance.decorations.Where(entry => entry.toolData.type == DecorationInfo.DecorationType.Path
		           && entry.sceneObject != null && entry.sceneObject != gameObject).Select(entry => entry.sceneObject.GetComponent<PathNode>());
		foreach (PathNode path in otherPathNodes)
		{
			path.Check();
		}
	}

	/// <summary>
	/// Must be run as a coroutine: the model update happens one frame after it starts.
	/// </summary>
	public IEnumerator CheckCR()
	{
		yield return 0;
		UpdateModel(false);
	}

	/// <summary>
	/// Updates this node and then all the others, so both sides of each new connection change their
	/// model.
	/// </summary>
	public void JustCreated()
	{
		UpdateModel(true);		
	}
}
