// Stand-in for tk2d's tk2dTextMesh: keeps its text; Commit makes it the text the mesh shows. Nothing is drawn.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";

	/// <summary>The text the mesh shows, as of the last Commit.</summary>
	public string committedText { get; private set; }

	public void Commit()
	{
		committedText = text;
	}
}
