using UnityEngine;

/// <summary>
/// Shows the average frame rate over each updateInterval.
/// </summary>
public class FPSScript : MonoBehaviour
{
    public UILabel Text;
    public float updateInterval = 0.5F;

    private float accum = 0;   // FPS accumulated over the interval
    private int frames = 0; // Frames drawn over the interval
    private float timeleft; // Left time for current interval
    private string format = "Starting";

    void Start()
    {
        timeleft = updateInterval;
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        // Dividing timeScale by frame time gives each frame's rate at normal speed, e.g. 1 / 0.02
        // s = 50.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            // display two fractional digits (f2 format)
            float fps = accum / frames;
            format = System.String.Format("{0:F2} FPS", fps);
            Text.text = format;

            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }
}
