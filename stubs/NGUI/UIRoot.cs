// Stand-in for NGUI's UIRoot: the root of the UI, with the height of the screen in UI units.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int activeHeight = 640;
}
