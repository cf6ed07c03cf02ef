/*
 * A MenuScript subclass that adds no members and keeps the inherited behaviour unchanged.
 */
using UnityEngine;

public class GiveUpMenuScript : MenuScript {
}
