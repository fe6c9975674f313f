/*
 * Holds an opaque and a transparent shader; Start and Update are empty.
 */
using UnityEngine;

public class ChaWeaponEffect : MonoBehaviour {
	public Shader shaderOpaque,shaderTransparent;

	void Start () {
		
	}

	void Update () {
		
	}
}
