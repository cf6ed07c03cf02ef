using UnityEngine;

/// <summary>
/// A place animals run or fly to when they leave the hunt.
/// </summary>
public class AnimalExitPoint : MonoBehaviour
{
}
