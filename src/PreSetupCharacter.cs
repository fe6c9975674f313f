/*
 * Setup data for a character, filled in the inspector. It holds part renderers, a combine
 * renderer, bones and bind poses, attack animation names with chain and effect trigger times,
 * animation motion curves, hit sounds, and head and center nodes. Clear destroys only this
 * component.
 */
using UnityEngine;

[AddComponentMenu("BlastBreaker/Pre Setup/Character")]
public class PreSetupCharacter : MonoBehaviour {

	public bool				lockSetup;
	public float			unitScale = 1;

	public SkinnedMeshRenderer [] partsRenderer;
	public SkinnedMeshRenderer combineRenderer;
	public Transform [] bones;
	public Matrix4x4 [] bindPoses;

	public string [] atkAnimationName;
	public float [] atkAnimationChainTriggerTime;
	public float [] atkAnimationEfxTriggerTime;
	public bool changeAtkSpeed;
	public float atkSpeed = 1;

	public string [] animationName;
	public UnitMotionCurve [] animationMontionCurve;
	public AudioClip [] sfxAttackHit;
	public Transform nodeHead;
	public Transform nodeCenter;

	public void Clear() {
		Destroy(this);
	}
}
