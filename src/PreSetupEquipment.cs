/*
 * Setup data for one equipment part: base and effect textures, emission, shininess and specular
 * power, and an optional shared prefab target.
 */
using UnityEngine;

[AddComponentMenu("BlastBreaker/Pre Setup/Equipment")]
public class PreSetupEquipment : MonoBehaviour {
	public DataBaseCharacter.parts	part;
	public Texture2D		textureBase;
	public Texture2D		textureEffect;

	public float			Emission=1;
	public float			Shininess=.25f;
	public float			SpecularPower=4f;

	public bool				sharedPrefab;
	public GameObject		sharedPrefabTarget;
}
