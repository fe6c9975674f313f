/*
 * Data for a bullet: its grab type plus its mesh and trail renderers.
 */
using UnityEngine;

public class ChaWeaponBullet : MonoBehaviour {
	public Weapon.grabTypes bulletGrabType;
	public MeshRenderer[] bulletMeshRenderers=new MeshRenderer[0];
	public TrailRenderer[] bulletTrailRenderers=new TrailRenderer[0];
}
