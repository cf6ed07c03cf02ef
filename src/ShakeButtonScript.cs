/*
 * Shakes a UI element sideways while MainControlScript flags a new job, and puts it back when the
 * flag clears. Update polls the flag every frame, then runs five left-right shakes, pauses five
 * seconds, and repeats.
 */
using UnityEngine;

public class ShakeButtonScript : MonoBehaviour {
    bool ON = false;
    bool Shake = true;
    bool ShakeLeft = true;
    float Timer = 0;
    float ShakeAmount = 3;
    int NumberOfShakes = 5;
    int CurShakes = 0;
    /// <summary>
    /// Each sweep lasts 1/ShakeScalor seconds: at 10, Timer reaches 1 after 0.1 s, at a 3-unit
    /// offset.
    /// </summary>
    float ShakeScalor = 10;
    float TimeToWaitBetweenShakes = 5;
    Vector3 OrgLocalPos;
    // Use this for initialization
	void Start () {
        // The rest position is recorded once here, and TurnOff restores it.
        OrgLocalPos = transform.localPosition;
	}
    public void TurnOn()
    {
        ON = true;
    }
    public void TurnOff()
    {
        ON = false;
        transform.localPosition = OrgLocalPos;
        Timer = 0;
        ShakeLeft = true;
        Shake = true;
    }
	// Update is called once per frame
	void Update () {

        if (MainControlScript.RefPtr == null) { return; }
        if (!ON && MainControlScript.RefPtr.NewJob)
        {
            TurnOn();
        }
        if (ON && !MainControlScript.RefPtr.NewJob)
        {
            TurnOff();
        }
        if (ON)
        {
            if (Shake)
            {
                Timer += Time.deltaTime * ShakeScalor;
                // Clamping to exactly 1 lets the equality checks below detect the end of a sweep.
                if (Timer > 1)
                    Timer = 1;
                if (ShakeLeft)
                {
                    transform.localPosition = new Vector3(OrgLocalPos.x - (ShakeAmount * Timer),OrgLocalPos.y, OrgLocalPos.z);
                    if (Timer == 1)
                    {
                        ShakeLeft = false;
                        Timer = 0;
                    }
                }
                else
                {
                    transform.localPosition = new Vector3(OrgLocalPos.x + (ShakeAmount * Timer), OrgLocalPos.y, OrgLocalPos.z);
                    if (Timer == 1)
                    {
                        ShakeLeft = true;
                        Timer = 0;
                        CurShakes++;
                        // A shake counts only after a left and a right sweep, so five shakes take
                        // about one second.
                        if (CurShakes == NumberOfShakes)
                        {
                            Shake = false;
                            CurShakes = 0;
                        }
                    }

                }
            }
            else
            {
                Timer += Time.deltaTime;
                if (Timer >= TimeToWaitBetweenShakes) 
                {
                    Timer = 0;
                    Shake = true;
                }
            }
        }
	}
}
