/*
 * Setup data for a right and left weapon pair. Each side has its own object, an optional trail
 * effect with material, and an optional bullet with mesh, material and trail material.
 */
using UnityEngine;

[AddComponentMenu("BlastBreaker/Pre Setup/Weapon")]
public class PreSetupWeapon : MonoBehaviour {
	public GameObject		rightWeapon;
	public GameObject		leftWeapon;

	public bool				rightTrailEffect;
	public bool				leftTrailEffect;

	public Material			rightTrailMaterial;
	public Material			leftTrailMaterial;

	public bool				rightBullet;
	public bool				leftBullet;
	public Mesh				rightBulletMesh;
	public Mesh				leftBulletMesh;
	public Material			rightBulletMaterial;
	public Material			leftBulletMaterial;
	public Material			rightBulletTrailMaterial;
	public Material			leftBulletTrailMaterial;
}
