/*
 * Holds a hair renderer, its HairBoneControl list and a lockSetup flag.
 */
using UnityEngine;

[AddComponentMenu("BlastBreaker/Pre Setup/Hair")]
public class PreSetupHair : MonoBehaviour {

	public bool				lockSetup;
	public SkinnedMeshRenderer hairRenderer;
	public HairBoneControl [] hairControl;
}
