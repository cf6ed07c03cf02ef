using UnityEngine;
using System;

/// <summary>
/// A UI button that hands a tap to whoever set OnClickCallback, carrying two free data slots for
/// the caller. A tap is ignored while the button is not clickable or the component is disabled,
/// which is how tutorials keep every button but one from reacting.
/// </summary>
public class GpcBtn : MonoBehaviour
{
	public bool clickable = true;
	public UIImageButton imageBtn;

	internal object data;
	internal object data2;

	public Action<GpcBtn> OnClickCallback;

	void OnClick()
	{
		if( !clickable || !enabled )
			return;

		if( OnClickCallback != null )
			OnClickCallback( this );
	}
}
