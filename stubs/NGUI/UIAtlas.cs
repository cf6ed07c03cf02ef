// Stand-in for NGUI's UIAtlas: a plain component that stands for a sprite atlas; it holds no sprites.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
