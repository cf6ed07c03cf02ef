/*
 * Shows one centered text box near the top of the screen for a set time, fading it out over the
 * last half second. The static Ref property creates a host GameObject and loads its skin on first
 * access. ShowGuiMessage stores the text, the timer and an estimated box width, and each new call
 * replaces the current message. Update counts the timer down in real time, so it is unaffected by
 * Time.timeScale, and OnGUI draws the box only while the timer is positive.
 */
using UnityEngine;

public class PopupToast : MonoBehaviour
{
    private static PopupToast RefPtr;
    public static PopupToast Ref
    {
        get
        {
            if (RefPtr == null)
            {
                RefPtr = new GameObject("PopupToast").AddComponent<PopupToast>();
                RefPtr.guiSkin = Resources.Load<GUISkin>("PopupToastGuiSkin");
            }
            return RefPtr;
        }
    }

    private GUISkin guiSkin;

    private string guiMessage;
    private float guiMessageTimer;
    private float guiMessageAlpha;
    private float guiMessageWidth;

    private float lastUpdateRealTime;
    private float realDeltaTime;

    private int guiMessageFontSize
    {
        get
        {
            // Font size is 4% of screen height, truncated to an int; for example, a height of 1080
            // gives 43.
            return (int)(Screen.height * 0.04f);
        }
    }

    void Start()
    {
        this.lastUpdateRealTime = Time.realtimeSinceStartup;
    }

    void Update()
    {
        this.realDeltaTime = Time.realtimeSinceStartup - this.lastUpdateRealTime;
        this.lastUpdateRealTime = Time.realtimeSinceStartup;

        if (this.guiMessageTimer > 0.0f)
        {
            this.guiMessageTimer -= this.realDeltaTime;
        }
    }

    void OnGUI()
    {
        if (guiMessageTimer > 0.0f)
        {
            GUI.depth = 1;

            // Alpha stays at 1 until the last 0.5 s of the timer; a timer of 0.25 gives alpha 0.5.
            this.guiMessageAlpha = Mathf.Clamp01(this.guiMessageTimer / 0.5f);

            Color color = Color.white;
            color.a = this.guiMessageAlpha;
            GUI.color = color;

            // The box is centered horizontally, its top sits at 7% of screen height, and it is
            // twice the font size tall.
            Rect rect = new Rect((Screen.width / 2.0f) - (this.guiMessageWidth / 2.0f), Screen.height * 0.07f, this.guiMessageWidth, this.guiMessageFontSize * 2);
            GUI.Box(rect, this.guiMessage, this.guiSkin.box);
        }
    }

    public void ShowGuiMessageBackBtnDisabled()
    {
        string message = "Back button is disabled right now.";
        this.ShowGuiMessage(message, 3.0f);
    }

    public void ShowGuiMessage(string message, float duration)
    {
        this.guiMessage = message;
        this.guiMessageTimer = duration;
        this.guiMessageWidth = 0.0f;

        // Adjust the GUI skin font sizes.
        foreach (GUIStyle style in this.guiSkin)
        {
            // The width is then estimated as half a font size per character: a 40 px font and a
            // 34-character message give 680 px.
            style.fontSize = this.guiMessageFontSize;
        }

        // Width of the message box.
        this.guiMessageWidth = this.guiMessage.Length * this.guiMessageFontSize * 0.5f;
    }
}
