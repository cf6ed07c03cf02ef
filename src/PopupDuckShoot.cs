using UnityEngine;

/// <summary>
/// A popup shown over a hunt menu.
/// </summary>
public class PopupDuckShoot : MonoBehaviour
{
}
