/*
 * At Start casts one ray of length snapRange along snapDirection, or straight down when that is
 * zero, and moves the object to the first snapLayer hit.
 */
using UnityEngine;

public class EffectSnapGroundOnStart : MonoBehaviour
{
    public float snapRange = 1;
    public LayerMask snapLayer = LayerMaskX.land();
	public Vector3 snapDirection;
	RaycastHit hit;
	Ray ray;
	Vector3 dir;

    void Start()
    {
		dir = (snapDirection == Vector3.zero) ? Vector3.down : snapDirection;

		ray = new Ray(transform.position,dir);
		if (Physics.Raycast(ray, out hit, snapRange, (int)snapLayer))
		{
			this.transform.position = hit.point;
		}

	}
}
