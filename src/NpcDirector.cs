/*
 * Holds an NPC's ids, timing and display state and drives its behaviour. recCreate stores the ids
 * and asks NpcCustom to build the model; Talk and Relax play their animation only while the NPC is
 * idle; recDisappear removes it from Unit.npcs and destroys it. In LateUpdate, while the timeline
 * actor is inactive, the head bone turns toward the main character when that character is within
 * 45 degrees ahead and the NPC is idle.
 */
using UnityEngine;

public class NpcDirector : MonoBehaviour
{
	public NpcCustom npcCustom;
	public NpcAnimation npcAnimation;
	public TimelineActorControl actor;

	public float RelaxTime = 5f;
	public float TalkTime = 1.5f;
	
	public int npcId = -1;
	public int UniqueId = -1;
	
	public bool isIdel;
	public bool isTalking;
	public bool isReady;
	public string Name;
	public int renderQueue;
	
	public bool reactLookAt_Enabled;
	public Transform reactLookAt_NodeHead;
	public Quaternion reactLookAt_Quaternion = Quaternion.identity;
	private Vector2 reactLookAt_Weight = Vector2.zero;
	/// <summary>
	/// Largest horizontal angle, in degrees, between the NPC's facing and the main character at
	/// which the head still turns.
	/// </summary>
	private static readonly float reactLookAt_AngleLimit = 45f;
	
	public bool isVisibleOnScreen;
	public bool unitTag_Enabled;
	public bool[] unitTag_ShowFlags = new bool[1];
	public Rect unitTag_GroupRect = new Rect(0,0,280,120);
	public GUIContent unitTag_NameContent = GUIContent.none;
	public Rect unitTag_NameContent_Rect = new Rect(0,12,280,22);
	
	public Dialog testDialog;
	
	// Use this for initialization
	void Start () {
		actor = GetComponent<TimelineActorControl>();
		
		npcCustom = GetComponent( typeof(NpcCustom) ) as NpcCustom;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if (!actor.isActive) {
			if (reactLookAt_Enabled && ChaDirector.main) {
				reactLookAt_Weight = MathX.Fade01(reactLookAt_Weight, 3.2f);
				// Both vectors are flattened onto the horizontal plane, so height differences
				// don't affect the angle check.
				var forward = transform.forward; forward.y = 0;
				var direction = ChaDirector.main.transform.position - transform.position; direction.y = 0;
				if ( Vector3.Angle(forward, direction) < reactLookAt_AngleLimit && npcAnimation.state == NpcAnimation.State.Idel ) {
					reactLookAt_Weight.y = 1;
					// The look direction is the cross product of the to-character vector with up,
					// a horizontal direction at right angles to it, with the NPC's forward used as
					// the up hint.
					reactLookAt_Quaternion = Quaternion.LookRotation(Vector3.Cross(ChaDirector.main.transform.position-transform.position, Vector3.up), transform.forward);
				}
				else {
					reactLookAt_Weight.y = 0;
				}
				// Running in LateUpdate lets this override the animated head pose each frame; with
				// weight x at 0 the Slerp leaves the head rotation unchanged.
				reactLookAt_NodeHead.rotation = Quaternion.Slerp( reactLookAt_NodeHead.rotation, reactLookAt_Quaternion, reactLookAt_Weight.x );
			}
		}
	}
	
	public void recStartTalk ()
	{
	}
	
	public void recEndTalk ()
	{
	}
	
	void Talk () {
		if ( (int) npcAnimation.state == (int) NpcAnimation.State.Idel ) {
			npcAnimation.actTalk();
		}
	}
	
	public void recCreate (int nUniqueId, int nId)
	{
		npcId = nId;
		UniqueId = nUniqueId;
		
		npcCustom = GetComponent( typeof(NpcCustom) ) as NpcCustom;
		npcCustom.CreateNpc();
	}
	
	public void Relax () {
		if ( (int) npcAnimation.state == (int) NpcAnimation.State.Idel ) {
			npcAnimation.actRelax();
		}
	}
	
	void getMonAnimation (NpcAnimation newNpcAnimation) {
		npcAnimation = newNpcAnimation;
	}
	
	public enum DisappearMethods{None=0,Warp=1}
	public void recDisappear (DisappearMethods newDisappearMethod) {
		switch(newDisappearMethod) {
			// Only Warp spawns the appear effect at the NPC's position; None goes straight to
			// removal.
			case DisappearMethods.Warp: {
				Instantiate( Resources.Load("Efx/Appear/Prefabs/objEfxAppear_ChaField") as GameObject, transform.position, Quaternion.identity );
			}
			break;
		}
		Unit.npcs.Remove(UniqueId);
		// The NPC leaves Unit.npcs at once, while its GameObject is destroyed 0.1 seconds later.
		Destroy( gameObject, 0.1f );
	}
}
