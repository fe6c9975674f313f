/*
 * NPC setup data: renderers and materials, a no-model flag, relax and talk times with hidden
 * animation counts, and a lookAtPlayer flag.
 */
using UnityEngine;

[AddComponentMenu("BlastBreaker/Pre Setup/NPC")]
public class PreSetupNPC : MonoBehaviour
{
	public Renderer[] Renderer;
	public Material[] Material;
	public bool noneModelNPC;
	[HideInInspector]public int RelaxAnimCount=1;
		
	[HideInInspector]public int TalkAnimCount=1;
	
	public float RelaxTime=5;
	public float TalkTime=5;
	
	public bool lookAtPlayer = true;
}
