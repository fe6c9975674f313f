/*
 * Creates and tracks visual effects on units. The nested Aura keeps five display slots, each
 * holding one live effect object and a list of abnormal states whose front entry is the one shown,
 * plus lists of active and charging skill effects. The static helpers spawn hit, break and miss
 * effects, pick positions for damage effects, build Catmull-Rom paths and spawn item effects.
 * Spawned effects are removed by sending them a "Clear" message and told where to attach by an
 * "Apply" message. Aura's add and clear methods map each state to a slot through
 * AbnormalState.effectStyle and swap the slot's effect whenever the front of its list changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class Effect {

	/// <summary>
	/// The head node carries the emoticon and overhead slots, the center node the aura slot, and
	/// the root node the on-ground and on-screen slots.
	/// </summary>
	[System.Serializable]
	public class Aura{

		/// <summary>
		/// The live effect for each slot, or null when none is shown. Each is replaced or cleared
		/// together with its matching _Stack list.
		/// </summary>
		public Transform abnEmoticon_Obj;
		public Transform abnOverhead_Obj;
		public Transform abnAura_Obj;
		public Transform abnOnground_Obj;
		public Transform abnOnscreen_Obj;
		
		private Transform rootNode;
		private Transform headNode;
		private Transform centerNode;

		public int skillActive_Id = -1;
		public List<SkillAura> skillActive_Objs = new List<SkillAura>();
		public int skillCharge_Id = -1;
		public List<SkillAura> skillCharge_Objs = new List<SkillAura>();

		/// <summary>
		/// Index 0 of each list is the state whose effect is live in the matching _Obj. A state
		/// appears at most once per list, because adding it removes its earlier entries.
		/// </summary>
		public List<AbnormalState> abnEmoticon_Stack = new List<AbnormalState>();
		public List<AbnormalState> abnOverhead_Stack = new List<AbnormalState>();
		public List<AbnormalState> abnAura_Stack = new List<AbnormalState>();
		public List<AbnormalState> abnOnground_Stack = new List<AbnormalState>();
		public List<AbnormalState> abnOnscreen_Stack = new List<AbnormalState>();


		public Aura(Transform newRootNode, Transform newHeadNode, Transform newCenterNode){
			rootNode = newRootNode;
			headNode = newHeadNode;
			centerNode = newCenterNode;
		}

		public void addSkillActive(SkillAura auraNode){
			skillActive_Objs.Add(auraNode);
		}

		public void addSkillCharge(SkillAura auraNode){
			skillCharge_Objs.Add(auraNode);
		}

		/// <summary>
		/// Sends Clear with 0f to every non-null entry and then empties the list. Looping over a
		/// copy keeps the loop valid even if a Clear receiver changes skillActive_Objs.
		/// </summary>
		public void clearSkillActive(){

			SkillAura[] skills = skillActive_Objs.ToArray();
			for(int i=0; i<skills.Length; i++){
				if(skills[i] != null){
					skills[i].transform.SendMessage("Clear", 0f, SendMessageOptions.DontRequireReceiver);
				}
			}

			skillActive_Objs.Clear();
			skillActive_Objs = new List<SkillAura>();
		}

		public void clearSkillCharge(){
			
			SkillAura[] skills = skillCharge_Objs.ToArray();
			for(int i=0; i<skills.Length; i++){
				if(skills[i] != null){
					skills[i].transform.SendMessage("Clear", 0f, SendMessageOptions.DontRequireReceiver);
				}
			}

			skillCharge_Objs.Clear();
			skillCharge_Objs = new List<SkillAura>();
		}

		public void clearSkill_ByDamage(){
			clearSkillActive();
			clearSkillCharge();
		}

		/// <summary>
		/// Routes the new state by its effectStyle to a slot and that slot's attach node. A style
		/// outside the five cases adds nothing.
		/// </summary>
		public void addAbnormal(AbnormalState.states newState, int newLevel, float newEndTimeStamp){
			
			AbnormalState auraAb = new AbnormalState(newState, newLevel, newEndTimeStamp , false, false);
			
			switch(auraAb.effectStyle){
				
			case AbnormalState.effectStyles.Emoticon:
				addAbnormal_Apply(auraAb, ref abnEmoticon_Stack, ref abnEmoticon_Obj, headNode);
				break;
				
			case AbnormalState.effectStyles.Overhead:
				addAbnormal_Apply(auraAb, ref abnOverhead_Stack, ref abnOverhead_Obj, headNode);
				break;
				
			case AbnormalState.effectStyles.Aura:
				addAbnormal_Apply(auraAb, ref abnAura_Stack, ref abnAura_Obj, centerNode);
				break;
				
			case AbnormalState.effectStyles.Onground:
				addAbnormal_Apply(auraAb, ref abnOnground_Stack, ref abnOnground_Obj, rootNode);
				break;
				
			case AbnormalState.effectStyles.Onscreen:
				addAbnormal_Apply(auraAb, ref abnOnscreen_Stack, ref abnOnscreen_Obj, rootNode);
				break;
				
			}
		}

		/// <summary>
		/// Input for chkExistAbnormal, because a RemoveAll predicate takes no extra argument. It
		/// must be set right before each RemoveAll that uses it.
		/// </summary>
		private AbnormalState.states findState;
		/// <summary>
		/// Removes earlier entries of the same state, puts the new one in front and swaps in its
		/// effect, so the newest state is always the one shown. For example, [A, B] plus a new B
		/// gives [B, A] with B's effect loaded. The slot fields come in by ref so the new effect is
		/// written back to the Aura field.
		/// </summary>
		private void addAbnormal_Apply(AbnormalState newAbnormalState, ref List<AbnormalState> refAbnX_Stack, ref Transform refAbnX_Obj, Transform parentNode){
			
			findState = newAbnormalState.state;
			
			refAbnX_Stack.RemoveAll(chkExistAbnormal);
			
			refAbnX_Stack.Insert(0, newAbnormalState);
			
			// The old effect is cleared before the new one loads, keeping one live effect per
			// slot.
			if(refAbnX_Obj != null){
				refAbnX_Obj.SendMessage("Clear", SendMessageOptions.DontRequireReceiver);
				refAbnX_Obj = null;
			}
			
			refAbnX_Obj = loadAuraEfx(parentNode, newAbnormalState.effect);
			
		}

		public void clearAbnormalAll(){
			if(abnEmoticon_Obj != null){
				abnEmoticon_Obj.SendMessage("Clear", SendMessageOptions.DontRequireReceiver);
				abnEmoticon_Obj = null;
			}
			
			if(abnOverhead_Obj != null){
				abnOverhead_Obj.SendMessage("Clear", SendMessageOptions.DontRequireReceiver);
				abnOverhead_Obj = null;
			}
			
			if(abnAura_Obj != null){
				abnAura_Obj.SendMessage("Clear", SendMessageOptions.DontRequireReceiver);
				abnAura_Obj = null;
			}
			
			if(abnOnground_Obj != null){
				abnOnground_Obj.SendMessage("Clear", SendMessageOptions.DontRequireReceiver);
				abnOnground_Obj = null;
			}
			
			if(abnOnscreen_Obj != null){
				abnOnscreen_Obj.SendMessage("Clear", SendMessageOptions.DontRequireReceiver);
				abnOnscreen_Obj = null;
			}

			abnEmoticon_Stack.Clear();
			abnEmoticon_Stack = new List<AbnormalState>();
			abnOverhead_Stack.Clear();
			abnOverhead_Stack = new List<AbnormalState>();
			abnAura_Stack.Clear();
			abnAura_Stack = new List<AbnormalState>();
			abnOnground_Stack.Clear();
			abnOnground_Stack = new List<AbnormalState>();
			abnOnscreen_Stack.Clear();
			abnOnscreen_Stack = new List<AbnormalState>();

		}

		/// <summary>
		/// Only the state matters here; level 0 and time 0 just let effectStyle be looked up.
		/// </summary>
		public void clearAbnormal(AbnormalState.states clearState){
			
			AbnormalState auraAb = new AbnormalState(clearState, 0, 0f , false, false);
			
			switch(auraAb.effectStyle){
				
			case AbnormalState.effectStyles.Emoticon:
				clearAbnormal_Apply(auraAb, ref abnEmoticon_Stack, ref abnEmoticon_Obj, headNode);
				break;
				
			case AbnormalState.effectStyles.Overhead:
				clearAbnormal_Apply(auraAb, ref abnOverhead_Stack, ref abnOverhead_Obj, headNode);
				break;
				
			case AbnormalState.effectStyles.Aura:
				clearAbnormal_Apply(auraAb, ref abnAura_Stack, ref abnAura_Obj, centerNode);
				break;
				
			case AbnormalState.effectStyles.Onground:
				clearAbnormal_Apply(auraAb, ref abnOnground_Stack, ref abnOnground_Obj, rootNode);
				break;
				
			case AbnormalState.effectStyles.Onscreen:
				clearAbnormal_Apply(auraAb, ref abnOnscreen_Stack, ref abnOnscreen_Obj, rootNode);
				break;
				
			}
		}
		
		/// <summary>
		/// Does nothing when the list is empty. If the cleared state is not the one shown, only its
		/// entries are removed and the live effect is left alone.
		/// </summary>
		private void clearAbnormal_Apply(AbnormalState clearAbnormalState, ref List<AbnormalState> refAbnX_Stack, ref Transform refAbnX_Obj, Transform parentNode){
			
			if(refAbnX_Stack.Count > 0){
				
				if(clearAbnormalState.state == refAbnX_Stack[0].state){
					
					findState = clearAbnormalState.state;
					refAbnX_Stack.RemoveAll(chkExistAbnormal);
					
					if(refAbnX_Stack.Count > 0){
						int	nextIdx = -1;
						// Promotes the first remaining entry whose end time is still after
						// Time.time or equals -100f. For example, clearing A from [A, B, C], where
						// B has expired and C has not, gives [C, B] and loads C's effect. If no
						// entry qualifies, the effect is cleared but the entries stay in the list.
						for(int idx = 0 ; idx < refAbnX_Stack.Count ; idx ++)
						{
							if( refAbnX_Stack[idx].endTimeStamp > Time.time )
							{
								nextIdx = idx;
								break;
							}
							if( refAbnX_Stack[idx].endTimeStamp == -100f )
							{
								nextIdx = idx;
								break;
							}
						}
						if( nextIdx != -1 )
						{
							AbnormalState tempAbnormalState = refAbnX_Stack[nextIdx];
							
							refAbnX_Stack.RemoveAt(nextIdx);
							refAbnX_Stack.Insert(0, tempAbnormalState);
							
							if(refAbnX_Obj != null){
								refAbnX_Obj.SendMessage("Clear", SendMessageOptions.DontRequireReceiver);
								refAbnX_Obj = null;
							}
							
							refAbnX_Obj = loadAuraEfx(parentNode, refAbnX_Stack[0].effect);
							
						}
						else
						{
							if(refAbnX_Obj != null){
								refAbnX_Obj.SendMessage("Clear", SendMessageOptions.DontRequireReceiver);
								refAbnX_Obj = null;
							}
						}
					}else{
						
						if(refAbnX_Obj != null){
							refAbnX_Obj.SendMessage("Clear", SendMessageOptions.DontRequireReceiver);
							refAbnX_Obj = null;
						}
						
					}
					
				}else{
					
					findState = clearAbnormalState.state;
					refAbnX_Stack.RemoveAll(chkExistAbnormal);

				}

			}

		}

		private bool chkExistAbnormal(AbnormalState abnState){
			return abnState.state == findState;
		}

		/// <summary>
		/// Spawns the resource at the origin under ClientManager.EffectRoot rather than under root.
		/// root is passed to the effect in an Apply message instead. efxPath must load a
		/// GameObject.
		/// </summary>
		private static Transform loadAuraEfx(Transform root, string efxPath){
			
			GameObject	effect = Object.Instantiate(Resources.Load(efxPath), Vector3.zero, Quaternion.identity) as GameObject;
			effect.transform.parent = ClientManager.EffectRoot;
			{
				effect.transform.SendMessage("Apply", root, SendMessageOptions.DontRequireReceiver);
			}
			return effect.transform;
		}
	}

	//monster control
	public static void loadEfxMonsterDamage(Vector3 damagePosition, Vector3 damageDirection, string damageObjPath, Element.types elementType, bool criticalFlag){
		
		// Spawns the prefab at the hit point facing damageDirection. A critical hit spawns a
		// second identical copy at the same spot.
		Object.Instantiate(Resources.Load(damageObjPath) as GameObject, damagePosition, Quaternion.LookRotation(damageDirection, Vector3.up));
		if( criticalFlag)
		{
			Object.Instantiate(Resources.Load(damageObjPath) as GameObject, damagePosition, Quaternion.LookRotation(damageDirection, Vector3.up));
		}
	}
	

	private static readonly Color[] damagePointColors = new Color[]{
		new Color(1f, 0.1f, 0f), 
		new Color(1f, 0.1f, 0f), 
		Color.white, 
		new Color(1f, 0.94f, 0.82f), 
		new Color(0.5f, 1f, 0f), 
		new Color(0.3f, 0.5f, 1f), 
		new Color(0.8f, 0.3f, 1f), 
	};

	public static readonly float[]	damagePointOffset = {0.09f, 0.05999f, 0.08666f, 0.09f, 0.09f, 0.08666f, 0.09f, 0.08666f, 0.09f, 0.09f,};

	public static void loadEfxDamagePoint(Transform parentNode, Vector3 damagePosition, Vector3 damageWorldDirection, int damagePoint, ClientManager.damagePointTypes damageType, bool criticalFlag){
	}



	/// <summary>
	/// The break and miss effects come from objects held on Unit rather than from Resources.
	/// </summary>
	public static void loadEfxDamageBreak(Vector3 damagePosition, Vector3 damageWorldDirection){

		Unit.damagePartBreak.UseObj(damagePosition, Quaternion.LookRotation(damageWorldDirection, Vector3.up), 1.2f );

	}

	public static void loadEfxDamageMiss(Vector3 damagePosition){
		Unit.damageMiss.UseObj(damagePosition, Quaternion.identity, 1.2f);
	}
	
	
	
	/// <summary>
	/// Picks a random point inside a sphere of radius unitControl.radius. The sphere is centred on
	/// the unit's position plus unitControl.center, and that offset is added in world axes without
	/// the unit's rotation.
	/// </summary>
	public static Vector3 getEfxCharacterDamagePos(ChaDirector chaDirector){
		
		return chaDirector.transform.position + chaDirector.unitControl.center + Random.insideUnitSphere*chaDirector.unitControl.radius;
	}

	public static Vector3 getEfxMonsterDamagePos(MonDirector monDirector, int damageOnPartIndex, Vector3 damageDirection){
		
		Vector3 damagePosition = monDirector.getDamagePosition(damageOnPartIndex);
		
		return damagePosition;
	}

	/// <summary>
	/// Moves horizontally in a random direction by a distance between RandomMin and RandomMax, and
	/// rises by nextHeight.
	/// </summary>
	static private Vector3 RandNextPos(Vector3 prevPos, float RandomMin, float RandomMax, float nextHeight)
	{
		Vector2 rPos = UnityEngine.Random.insideUnitCircle.normalized * UnityEngine.Random.Range( RandomMin, RandomMax );
		return new Vector3( prevPos.x+rPos.x, prevPos.y+nextHeight, prevPos.z+rPos.y );
	}

	/// <summary>
	/// Builds a rising, randomly wandering path. Each step moves sideways between half and all of
	/// RandomRange and climbs Height/Segment.
	/// </summary>
	public static Vector3[] CreateSpline(Vector3 OriginPos, float Height, int Segment, int Sampler, float RandomRange )
	{
		Vector3[] tempSeg = new Vector3[Segment+3];

		float nextHeight = (float)Height/Segment;

		// Control points 0 and Segment+2 are extra points that only shape the curve at the ends;
		// the path itself runs from point 1, the origin, to point Segment+1, Height above it.
		tempSeg[0] = OriginPos + Vector3.down*nextHeight;
		tempSeg[1] = OriginPos;

		for( int i = 2 ; i < tempSeg.Length ; i++)
		{
			tempSeg[i] = RandNextPos(tempSeg[i-1], RandomRange*0.5f, RandomRange, nextHeight);
		}

		// Each span starts with its control point, followed by Sampler-1 points at t = 1/Sampler
		// to (Sampler-1)/Sampler. With Segment 2 and Sampler 3 there are 7 points: indices 0 and 3
		// are control points, 1, 2, 4 and 5 are interpolated, and 6 is the top point.
		Vector3[] tempPos = new Vector3[Segment*Sampler+1];
		float invSampler = 1f/Sampler;
		for( int i = 1 ; i < tempSeg.Length-2 ; i ++)
		{
			tempPos[(i-1)*Sampler] = tempSeg[i];
			for( int j = 0 ; j < Sampler-1 ; j ++)
			{
				tempPos[(i-1)*Sampler+j+1] = MathX.CatmullRomSpline(tempSeg[i-1], tempSeg[i], tempSeg[i+1], tempSeg[i+2] , (j+1)*invSampler);
			}
		}
		tempPos[tempPos.Length-1] = tempSeg[tempSeg.Length-2];
		return tempPos;
	}
	
	/// <summary>
	/// Same as the overload above, except the sideways step range comes directly from RandomRange.x
	/// to RandomRange.y.
	/// </summary>
	public static Vector3[] CreateSpline(Vector3 OriginPos, float Height, int Segment, int Sampler, Vector2 RandomRange )
	{
		Vector3[] tempSeg = new Vector3[Segment+3];

		float nextHeight = (float)Height/Segment;

		
		tempSeg[0] = OriginPos + Vector3.down*nextHeight;
		tempSeg[1] = OriginPos;

		for( int i = 2 ; i < tempSeg.Length ; i++)
		{
			tempSeg[i] = RandNextPos(tempSeg[i-1], RandomRange.x, RandomRange.y, nextHeight);
		}
		
		Vector3[] tempPos = new Vector3[Segment*Sampler+1];
		float invSampler = 1f/Sampler;
		for( int i = 1 ; i < tempSeg.Length-2 ; i ++)
		{
			tempPos[(i-1)*Sampler] = tempSeg[i];
			for( int j = 0 ; j < Sampler-1 ; j ++)
			{
				tempPos[(i-1)*Sampler+j+1] = MathX.CatmullRomSpline(tempSeg[i-1], tempSeg[i], tempSeg[i+1], tempSeg[i+2] , (j+1)*invSampler);
			}
		}
		tempPos[tempPos.Length-1] = tempSeg[tempSeg.Length-2];
		
		return tempPos;
	}

	/// <summary>
	/// Treats the first and last points of Pos only as curve guides, so the output passes through
	/// Pos[1] to Pos[Length-2]. Between each pair it adds points at t = invSampler, 2*invSampler
	/// and so on while t stays below 1. With fewer than four points, only Pos[Length-2] is
	/// returned.
	/// </summary>
	public static Vector3[] CreateSpline(Vector3[] Pos, float invSampler )
	{
		List<Vector3> templist = new List<Vector3>();
		for( int i = 1 ; i < Pos.Length-2 ; i ++)
		{
			templist.Add(Pos[i]);
			for( float j = invSampler ; j < 1 ; j +=invSampler )
			{
				templist.Add(MathX.CatmullRomSpline( Pos[i-1], Pos[i], Pos[i+1], Pos[i+2], j ));
			}
		}
		templist.Add(Pos[Pos.Length-2]);
		return templist.ToArray();
	}

	/// <summary>
	/// Picks a prefab by id range: below 5 and from 20 to 98 use 000001, 5 to 9 use 000005, 10 to
	/// 13 use 000010, and 14 to 19 use 000014. From 99 up nothing spawns. The instance sits at the
	/// node's origin with world rotation reset to identity.
	/// </summary>
	public static void playItemEfx( int itemBaseId, Transform node )
	{
		GameObject efxGO = null;
		if(itemBaseId < 5 )
		{
			efxGO = Resources.Load("Efx/Item/objEfxItem_000001") as GameObject;
		}else if ( itemBaseId < 10 )
		{
			efxGO = Resources.Load("Efx/Item/objEfxItem_000005") as GameObject;
		}else if( itemBaseId < 14 )
		{
			efxGO = Resources.Load("Efx/Item/objEfxItem_000010") as GameObject;
		}else if( itemBaseId < 20 )
		{
			efxGO = Resources.Load("Efx/Item/objEfxItem_000014") as GameObject;
		}else if( itemBaseId < 99 )
		{
			efxGO = Resources.Load("Efx/Item/objEfxItem_000001") as GameObject;
		}
		if( efxGO != null )
		{
			GameObject tempItem = Object.Instantiate(efxGO) as GameObject;
			tempItem.transform.parent = node;
			tempItem.transform.localPosition = Vector2.zero;
			tempItem.transform.rotation = Quaternion.identity;
		}
	}
}
