/*
 * When a duck is hit, finds other ready ducks that are not dying or dead within a radius, sorts
 * them nearest first and sends a lightning effect from the hit duck to each one that still has
 * health, marking it shocked. A one-time skip flag on KillStreakScript can suppress the chain and
 * is cleared when it is used. StartItUp must be called first because it sets MyAIScript, which the
 * search uses; the hit duck then switches to its burnt model.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChainLightning : MonoBehaviour
{
    public AnimalAi MyAIScript;

    /// <summary>
    /// Chain reach, measured as the straight-line world distance from this duck.
    /// </summary>
    float maxRadiusForChain = 6f;

    struct DuckInfo
    {
        public float DistanceAway;
        public AnimalAi myAi;
    }


    public void StartItUp(AnimalAi script)
    {
        MyAIScript = script;
        FindDucksToChainTo();
        MyAIScript.SwapForBurntDuckModel();
    }


    void FindDucksToChainTo()
    {
        // When the flag is set, this hit produces no chain, and the flag is reset so that only one
        // hit is skipped.
        if (KillStreakScript.m.SkipThisOneForExtraChainLighting)
        {
            KillStreakScript.m.SkipThisOneForExtraChainLighting = false;
        }
        else
        {
            List<DuckInfo> nearbyDucksFacingUsOrderdClosest;
            nearbyDucksFacingUsOrderdClosest = new List<DuckInfo>();

            //finding and sorting ducks from closest to furthest away from this one
            foreach (AnimalAi duckScript in HuntController.m.duckList)
            {
                if (duckScript.ready && duckScript.state != AnimalAi.animalStates.dying && duckScript.state != AnimalAi.animalStates.dead)
                {
                    float distAway = (transform.position - duckScript.transform.position).magnitude;
                    if (distAway <= maxRadiusForChain)
                    {
                        bool addedIt = false;
                        // Insertion sort: each duck goes in before the first entry that is farther
                        // away, and ties go after existing equal entries. For example, distances
                        // 2, 5 and 3 end up ordered 2, 3, 5.
                        for (int i = 0; i < nearbyDucksFacingUsOrderdClosest.Count; i++)
                        {
                            if (distAway < nearbyDucksFacingUsOrderdClosest[i].DistanceAway)
                            {
                                addedIt = true;
                                DuckInfo tempInfo;
                                tempInfo = new DuckInfo();
                                tempInfo.myAi = duckScript;
                                tempInfo.DistanceAway = distAway;
                                nearbyDucksFacingUsOrderdClosest.Insert(i, tempInfo);
                                break;
                            }
                        }
                        if (!addedIt)
                        {
                            DuckInfo tempInfo;
                            tempInfo = new DuckInfo();
                            tempInfo.myAi = duckScript;
                            tempInfo.DistanceAway = distAway;
                            nearbyDucksFacingUsOrderdClosest.Insert(nearbyDucksFacingUsOrderdClosest.Count, tempInfo);
                        }
                    }
                }
            }

            for (int i = 0; i < nearbyDucksFacingUsOrderdClosest.Count; i++)
            {
                // Health is checked at firing time, so ducks with no health left get no bolt even
                // if they passed the state filter.
                if (nearbyDucksFacingUsOrderdClosest[i].myAi.health > 0f)
                {
                    GameObject Target = nearbyDucksFacingUsOrderdClosest[i].myAi.gameObject;
                    HuntController.m.chainLightning(Target, MyAIScript.gameObject);
                    nearbyDucksFacingUsOrderdClosest[i].myAi.OnGotShocked();
                }
            }
        }
    }
}
