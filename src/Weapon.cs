/*
 * Declares grab slots: Empty is -1, RightHand is 0 and LeftHand is 1.
 */
using UnityEngine;

public class Weapon {
	public enum grabTypes {Empty = -1, RightHand, LeftHand};
}
