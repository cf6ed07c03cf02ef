/*
 * A ScriptableObject asset holding one serializable sorted table of items.
 */
using UnityEngine;

public class GenericGroup : ScriptableObject {
	public SerializableSortedTable Items;
}
