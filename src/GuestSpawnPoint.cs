/*
 * Picks one random spawn position per instance, shifted sideways from the transform and placed at
 * one of two depths, shared by the character and its label.
 */
using UnityEngine;

public class GuestSpawnPoint : MonoBehaviour
{
	public float xOffset;

	private bool randomPositionInitialize;

	public Vector2 depthSet = Vector2.zero;

	private Vector3 randomPosition = Vector3.zero;

	public Vector3 getChaPosition()
	{
		randomPos();
		return randomPosition;
	}

	public Vector3 getLabelPosition()
	{
		randomPos();
		return new Vector3(randomPosition.x, 1.5f, randomPosition.z - 0.4f);
	}

	private void randomPos()
	{
		if (!randomPositionInitialize)
		{
			randomPosition = base.transform.position;
			randomPosition.x = base.transform.position.x + Random.Range(0f - xOffset, xOffset);
			// Integer Random.Range excludes the max, so this picks depthSet.x or depthSet.y.
			randomPosition.z = depthSet[Random.Range(0, 2)];
			randomPositionInitialize = true;
		}
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawIcon(base.transform.position, "gizmoStartPoint.png");
	}
}
