using UnityEngine;

/// <summary>
/// Marks a collider that blocks units. With flyThrough, a monster's MonIgnorCollider lets it pass
/// through while it is inside the blocker's trigger.
/// </summary>
public class Blocker : MonoBehaviour
{
	public bool flyThrough;
}
