using UnityEngine;

/// <summary>
/// Extension methods for NGUI widgets: copying a template row, showing an icon texture and
/// setting a label's text.
/// </summary>
public static class OBMELIA_NGUI_Extender
{
	/// <summary>
	/// Copies a template beside itself (same parent, name and local position, rotation and
	/// scale) and returns the copy.
	/// </summary>
	public static Transform CopyNGUI(this Transform template)
	{
		Transform copy = ((GameObject)Object.Instantiate(template.gameObject)).transform;
		copy.parent = template.parent;
		copy.localPosition = template.localPosition;
		copy.localRotation = template.localRotation;
		copy.localScale = template.localScale;
		copy.name = template.name;
		return copy;
	}

	/// <summary>
	/// Shows the texture at Resources/iconPath on the UITexture of ui. The widget keeps its size
	/// (its larger side) and takes the texture's aspect ratio. With show set, ui is activated too.
	/// Returns false, changing nothing, when ui has no UITexture or there is no such texture.
	/// </summary>
	public static bool SetIconKeepSizePreserveRatio(this Transform ui, string iconPath, bool show = false)
	{
		UITexture widget = ui.GetComponent<UITexture>();
		Texture2D texture = Resources.Load(iconPath, typeof(Texture2D)) as Texture2D;
		if (widget == null || texture == null)
		{
			return false;
		}

		widget.mainTexture = texture;
		Vector3 scale = ui.localScale;
		float size = Mathf.Max(scale.x, scale.y);
		float aspect = (float)texture.width / texture.height;
		ui.localScale = aspect >= 1f ? new Vector3(size, size / aspect, scale.z) : new Vector3(size * aspect, size, scale.z);

		if (show)
		{
			ui.gameObject.SetActive(true);
		}
		return true;
	}

	/// <summary>
	/// Sets the text of the first label on or below target (an NGUI UILabel, else a tk2d text
	/// mesh, which is committed). Numbers are written with ToString, e.g. 5f gives "5".
	/// </summary>
	public static void SetText(this Component target, object text)
	{
		string value = text == null ? string.Empty : text.ToString();
		UILabel[] labels = target.GetComponentsInChildren<UILabel>(true);
		if (labels.Length > 0)
		{
			labels[0].text = value;
			return;
		}
		tk2dTextMesh[] meshes = target.GetComponentsInChildren<tk2dTextMesh>(true);
		if (meshes.Length > 0)
		{
			meshes[0].text = value;
			meshes[0].Commit();
		}
	}
}
