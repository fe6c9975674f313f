/*
 * Spins this RectTransform about its Z axis by rotateSpeed degrees per second, using scaled or
 * unscaled time.
 */
using UnityEngine;

public class UIRotationAnimator : MonoBehaviour
{
	
	private RectTransform node;
	public bool useUnscaledTime = false;
	public float rotateSpeed = 1f;

	void Start() 
	{
		node = GetComponent<RectTransform>();
	}

	void Update() 
	{
		node.localRotation = node.localRotation * Quaternion.Euler(0f, 0f, rotateSpeed * (useUnscaledTime? Time.unscaledDeltaTime : Time.deltaTime));
	}
}
