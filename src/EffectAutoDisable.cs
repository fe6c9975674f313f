/*
 * Deactivates its GameObject lifeTime seconds after Start, and again after each re-enable, through
 * Invoke.
 */
using UnityEngine;

public class EffectAutoDisable : MonoBehaviour {
	public float lifeTime = 1f;
		
	void Start() {
		gameObject.SetActive(true);
        Invoke("DisableObj", lifeTime);
	}

	void OnEnable() {
		gameObject.SetActive(true);
        Invoke("DisableObj", lifeTime);
	}
	
	void DisableObj() {
		gameObject.SetActive(false);
	}
}
