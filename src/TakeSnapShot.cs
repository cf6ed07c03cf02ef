using UnityEngine;

/// <summary>
/// The park's screenshot taker.
/// </summary>
public class TakeSnapShot : MonoBehaviour
{
}
