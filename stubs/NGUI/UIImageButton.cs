// Stand-in for NGUI's UIImageButton: a button that holds the sprite it shows (target); nothing is drawn.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
}
