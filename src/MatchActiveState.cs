/*
 * Every LateUpdate sets this object's children active from a rule on other objects: all of
 * andState active in the hierarchy, or any of orState active. A non-empty orState replaces the
 * andState result, and with both arrays empty the children are active. Children are changed only
 * on the first frame or when the result changes.
 */
using UnityEngine;
using System.Linq;

public class MatchActiveState : MonoBehaviour
{
    public GameObject[] andState;
    public GameObject[] orState;

    bool inited = false;
    bool myActive = true;

    void LateUpdate()
    {
        var newState = true;
        if (andState.Length > 0)
        {
            if (andState.Select(go => go.activeInHierarchy).All(Bool => Bool == true))
            {
                newState = true;
            }
            else
            {
                newState = false;
            }
        }

        if (orState.Length > 0)
        {
            if (orState.Select(go => go.activeInHierarchy).Any(Bool => Bool == true))
            {
                newState = true;
            }
            else
            {
                newState = false;
            }
        }

        // inited forces the first frame to apply the state, even when it already equals the
        // initial true.
        if (newState != myActive || !inited)
        {
            inited = true;
            myActive = newState;
            GameUtil.SetChildrenActive(transform, myActive);
        }
    }
}
