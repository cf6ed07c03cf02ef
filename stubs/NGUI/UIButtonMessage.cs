// Stand-in for NGUI's UIButtonMessage: on a click, sends its function name to its target.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
