// Stand-in for NGUI's UILabel: keeps the text it is given (and its color); nothing is drawn.
using UnityEngine;

public class UILabel : UIWidget
{
	public string text = "";
}
