using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class CharacterTaskHelper
{
    /// <summary>
    /// Finds and returns a decoration, and attach point where a character can begin a task. This method will setup the relationship between a task and its destination (via task attach point). If every matching attach point is taken, the decoration's "TaskLocation-AttachPointsFull" transform is used.
    /// </summary>
    /// <param name="destinationID">destination decoration ID</param>
    /// <param name="attachPoint">attach point name (do not include "TaskLocation-")</param>
    /// <param name="taskData">the task that gets attached to the destination</param>
    /// <param name="destinationDec">the decoration this task will get attached to</param>
    /// <param name="destinationTrans">the transform this task attaches to. The "TaskLocation-AttachPointsFull" transform if no free attach point was found.</param>
    public static bool GetDestinationAndAttachPoint(string destinationID, string attachPoint, TaskData taskData, out Decoration destinationDec, out Transform destinationTrans)
    {
        destinationDec = null;
        destinationTrans = null;
        Decoration decoration = null;
        IEnumerable<Decoration> enumerable = Enumerable.Select(Enumerable.Where(Enumerable.Select(MainControlScript.Instance.decorations, (Decoration decor) => new DecorationAndComponent<Decoration, ConcessionScript>(decor, decor.sceneObject ? decor.sceneObject.GetComponent<ConcessionScript>() : null)), (DecorationAndComponent<Decoration, ConcessionScript> a) => (a.decor.toolId == destinationID && (a.cd == null || !a.cd.concessionData.underConstruction))), (DecorationAndComponent<Decoration, ConcessionScript> a) => a.decor);
        List<Decoration> list = enumerable.ToList();
        // The comparer returns a random result for each pair, so it is not a consistent ordering;
        // it only serves to shuffle which matching decoration gets tried first.
        list.Sort((Decoration x, Decoration y) => {
            float value = UnityEngine.Random.value;
            if (value < 0.33f)
            {
                return -1;
            }
            if (value < 0.66f)
            {
                return 1;
            }
            return 0;
        });
        foreach (Decoration decoration2 in list)
        {
            if (decoration2 == null || decoration2.sceneObject == null)
            {
                continue;
            }
            // Remembers the last decoration that has a scene object, so the "AttachPointsFull"
            // fallback has a target even when every matching attach point is occupied.
            decoration = decoration2;
            // A task spot counts as free only when no ddCharacter sits anywhere beneath it,
            // inactive children included.
            List<Transform> list2 = Enumerable.Where(decoration2.sceneObject.GetComponentsInChildren<Transform>(true), (Transform child) => (child.name == "TaskLocation-" + attachPoint) && child.GetComponentsInChildren<ddCharacter>(true).Length == 0).ToList();
            if (list2 != null && list2.Count > 0)
            {
                destinationDec = decoration2;
                destinationTrans = list2[UnityEngine.Random.Range(0, list2.Count)];
                if (destinationTrans.name != "TaskLocation-AttachPointsFull")
                {
                    // The "*" prefix renames the chosen spot so later lookups for "TaskLocation-"
                    // + attachPoint no longer match it, and IsObjectInUse skips it.
                    destinationTrans.name = "*" + destinationTrans.name;
                }
                break;
            }
        }
        // Fails only when no matching, finished decoration has a scene object; full attach points
        // alone still succeed through the fallback.
        if (destinationDec == null && decoration == null)
        {
			if (TasksMenuScript.debugTasks)
            UnityEngine.Debug.LogError(String.Format("Could not find a valid location for task {0}. destinationID = {1}, attachPoint = {2}", taskData.data.Name, destinationID, attachPoint, taskData.data));
            return false;
        }
        if (destinationDec == null)
        {
            destinationDec = decoration;
            destinationTrans = destinationDec.sceneObject.FindRecursive("TaskLocation-AttachPointsFull");
            if (destinationTrans == null)
            {
                // When the decoration has no "AttachPointsFull" child, an inactive one is created
                // at its origin so the caller always gets a transform.
                destinationTrans = new GameObject("TaskLocation-AttachPointsFull").transform;
                destinationTrans.parent = destinationDec.sceneObject.transform;
                destinationTrans.localPosition = Vector3.zero;
                destinationTrans.SetActive(false);
            }
        }
        taskData.attachedToDecoration = destinationDec;
        return true;
    }

    public static bool IsObjectInUse(GameObject gameObject)
    {
        // A task under test through CheatsUI marks its decoration as busy even when that task is
        // not in progress.
        if (CheatsUI.m && CheatsUI.m.taskDataGettingTested != null && CheatsUI.m.taskDataGettingTested.attachedToDecoration == LayoutScript.Ref.getDecoration(gameObject))
        {
            return true;
        }

        foreach(TaskData taskData in MainControlScript.Instance.taskDatas)
        {
            if (taskData.inProgress && taskData.attachedToDecoration != null && taskData.attachedToDecoration.sceneObject == gameObject)
            {
                return true;
            }
        }

        // Any "TaskLocation-" spot that still holds children and lacks the "*" prefix counts as
        // occupied.
        List<Transform> list2 = Enumerable.Where(gameObject.GetComponentsInChildren<Transform>(true), 
            (Transform child) => child.name.Contains("TaskLocation-") && child.childCount != 0 && !child.name.StartsWith("*")
        ).ToList();

        if (list2 != null && list2.Count > 0)
        {
            return true;
        }

        return false;
    }
}
