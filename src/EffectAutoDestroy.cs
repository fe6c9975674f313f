/*
 * Destroys the object after lifeTime seconds unless an ObjectPoolMember manages it.
 */
using UnityEngine;

[AddComponentMenu("BlastBreaker/Effect/Auto Destroy")]
public class EffectAutoDestroy : MonoBehaviour {
	public float lifeTime = 1;
	void Start () {
		if (GetComponent<ObjectPoolMember>())
			return;
		Destroy(gameObject, lifeTime);
	}
}
