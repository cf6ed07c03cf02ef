/*
 * Plays a random idle clip, at a random speed, on the legacy Animation component, then after a
 * random delay cross-fades into a random fidget clip. When the fidget ends and an idle clip is
 * playing again, it goes back to idling and schedules the next fidget. If nothing is playing, a
 * fresh idle is started.
 */
using UnityEngine;

public class FidgetScript : MonoBehaviour {

    string curAnim = string.Empty;
    public string[] idles = new string[] { "_idle1" };
    public string[] fidgets = new string[] { "_fidget1", "_fidget2" };
    public float idleMinSpeed = 0.5f;
    public float idleMaxSpeed = 1.5f;
    public float fidgetMinSpeed = 0.7f;
    public float fidgetMaxSpeed = 1.3f;
    public float MinDelayTime = 10;
    public float MaxDelayTime = 30;
    float nextFidgetTime;
    bool idling;

    void Update()
    {
        if (animation.isPlaying )
        {
            // When the tracked clip has stopped, the first idle found playing becomes current, and
            // a new delay between MinDelayTime and MaxDelayTime starts.
            if (!animation.IsPlaying(curAnim))
            {
                //downshift and set idling
                foreach (string anim in idles)
                {
                    if (animation.IsPlaying(anim))
                    {
                        idling = true;
                        curAnim = anim;
                        nextFidgetTime = Time.realtimeSinceStartup + Random.Range(MinDelayTime, MaxDelayTime);
                        break;
                    }
                }
            }
            else
            {
                if (idling)
                {
                    // If the scheduled time is more than a second past, for example after a pause,
                    // it is redrawn within 0 to MaxDelayTime instead of fidgeting at once.
                    if (Time.realtimeSinceStartup > nextFidgetTime + 1)
                    {
                        nextFidgetTime = Time.realtimeSinceStartup + Random.Range(0, MaxDelayTime);
                    }

                    if (Time.realtimeSinceStartup > nextFidgetTime)
                    {
                        curAnim = fidgets[Random.Range(0, fidgets.Length)];
                        animation[curAnim].speed = Random.Range(fidgetMinSpeed, fidgetMaxSpeed);
                        animation.CrossFade(curAnim, 0.3f);
                        idling = false;
                    }
                }

            }
        }
        else
        {
            curAnim = idles[Random.Range(0, idles.Length)];
            animation[curAnim].speed = Random.Range(idleMinSpeed, idleMaxSpeed);
            animation.CrossFade(curAnim, 0.3f);
            idling = true;
            nextFidgetTime = Time.realtimeSinceStartup + Random.Range(MinDelayTime, MaxDelayTime);
        }
    }
	
}
