/*
 * Drives a character's visual feedback: weapon trails, a shake of the animation node, a tint
 * written to every character material, appearance flashes, and footstep and landing dust. Update
 * turns weapon trails on and off from the director's action state and the animation clip triggers.
 * FixedUpdate advances the shake and tint blends that other components start through the public
 * efx methods. The trail methods affect nothing until efxWeaponTrailSetup has created a trail, and
 * the animation reference comes only from getChaAnimation. In Play mode the tint is rebuilt from
 * the base color on each step and sent to the materials only when it changes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//---------------------------------------------------------------------

[AddComponentMenu ("BlastBreaker/Unit/Character/Effect")]
public class ChaEffect:MonoBehaviour{
	public ChaDirector chaDirector;
	public ChaCustom chaCustom;
	/// <summary>
	/// Set only through getChaAnimation; efxWeaponTrail() and the dust methods read it, so that
	/// call has to come first.
	/// </summary>
	ChaAnimation chaAnimation;
	//Tint color setting
	static readonly Color efxAuraTint_ColorBase=new Color(0.5f,0.5f,0.5f,0.5f);
	/// <summary>
	/// Mixed into the tint while the director's iframeEndTime is still ahead of Time.time.
	/// </summary>
	static readonly Color efxDodgeTintColor=new Color(0.75f,0.75f,0.8f,0.5f);
	/// <summary>
	/// overallTintColor is the tint computed on this step; overallTintColor_Current is the last one
	/// written to the materials, and the two are compared so the materials are only touched on a
	/// change.
	/// </summary>
	Color overallTintColor=new Color(0.5f,0.5f,0.5f,0.5f);
	Color overallTintColor_Current=new Color(0.5f,0.5f,0.5f,0.5f);
	bool efxLobbySSAppear_Enabled=false;
	/// <summary>
	/// Blend vectors here are reset to (0,1): x advances each fixed step and the effect switches
	/// off once x reaches 1.
	/// </summary>
	Vector2 efxLobbySSAppear_Blend=Vector2.zero;
	bool efxAuraTint_Enabled=false;
	Vector2 efxAuraTint_Blend=Vector2.zero;
	/// <summary>
	/// Default rate, replaced by each aura tint's own tintSpeed.
	/// </summary>
	float efxAuraTint_Speed=2.6f;
	Color efxAuraTint_ColorTarget=Color.white;
	public enum weaponTrailTypes{None,Right,Left};
	/// <summary>
	/// Set by efxWeaponTrailSetup and cleared by efxWeaponTrailClear; every trail method checks
	/// these before touching wprTrail or wplTrail.
	/// </summary>
	bool wprTrailAvailable=false,
		wplTrailAvailable=false;
	EffectWeaponTrail wprTrail,wplTrail;
	/// <summary>
	/// Per-character copies of the setup material, kept as the defaults that
	/// efxWeaponTrailClearOverride restores; the override code never destroys them.
	/// </summary>
	Material wprTrailMaterial,wplTrailMaterial;
	//Move dust setting
	IntervalX efxMoveRunDustMinInterval=new IntervalX(0.36f),
		efxMoveRunDustMaxInterval=new IntervalX(0.28f);
	public Effect.Aura efxAura;
	bool efxShakeEnabled=false;
	Vector2 efxShake=Vector2.zero;
	/// <summary>
	/// Rest offset and a raised offset 0.2 units up for the animation node; efxShake.x blends
	/// between them.
	/// </summary>
	Vector3[] efxShakeOfs={Vector3.zero,new Vector3(0f,0.2f,0f)};
	
	//-----------------------------------------
	void Update(){
		// Trails are driven only outside the lobby and once the director is ready.
		if(chaDirector.isReady&&!ClientManager.stayInLobby){
			if(chaDirector.isActing){
				// While isActingExceed is set the method returns early, so both trails keep their
				// last state.
				if(chaDirector.isActingExceed){return;}
				// Actions flagged with trail let the animation triggers switch the trails; any
				// other action forces both trails off.
				if(chaDirector.actCurrentData.trail){
					efxWeaponTrail();
				}else{
					efxWeaponTrail(false);
				}
			}else{
				//For Ready, when character idle
				efxWeaponTrail();
			}
		}
	}
	//-----------------------------------------
	void FixedUpdate(){
		// Play mode handles shake, aura tint and dodge tint; Lobby mode handles only the
		// appearance flash.
		if(chaDirector.mode==ChaDirector.modes.Play){
			if(chaDirector.isReady){
				//Shake
				if(efxShakeEnabled){
					efxShake=MathX.FadeOne(efxShake,15f);
					chaDirector.chaAnimation.transform.localPosition=VectorX.LerpV3(efxShakeOfs[0],efxShakeOfs[1],efxShake.x);
					if(efxShake.x<=0){
						efxShakeEnabled=false;
					}
				}
				//Tint
				overallTintColor=efxAuraTint_ColorBase;
				if(efxAuraTint_Enabled){
					efxAuraTint_Blend=MathX.Fade01(efxAuraTint_Blend,efxAuraTint_Speed);
					overallTintColor=ColorX.LerpRGB(efxAuraTint_ColorBase,efxAuraTint_ColorTarget,MathX.SinPi(efxAuraTint_Blend.x));
					if(efxAuraTint_Blend.x>=1.0f){
						efxAuraTint_Enabled=false;
					}
				}
				// During the iframe window the tint is mixed toward the dodge color using
				// Time.time*12. This sits on top of any aura tint, so it keeps changing for as
				// long as the window lasts.
				if(chaDirector.iframeEndTime>Time.time){
					overallTintColor=ColorX.LerpRGB(overallTintColor,efxDodgeTintColor,MathX.SinPi(Time.time*12f));
				}
				// Skips the per-renderer writes when the color has not changed.
				if(overallTintColor!=overallTintColor_Current){
					setOverallMaterialColor(GameManager.shaPropId_TintColor,overallTintColor);
					overallTintColor_Current=overallTintColor;
				}
			}
		}else if(chaDirector.mode==ChaDirector.modes.Lobby){
			// The lobby flash writes every step while it is active and does not update
			// overallTintColor_Current.
			if(efxLobbySSAppear_Enabled){
				efxLobbySSAppear_Blend=MathX.Fade01(efxLobbySSAppear_Blend,2.4f);
				Color auroColor=ColorX.LerpRGB(efxAuraTint_ColorBase,new Color(0.50f,0.55f,0.55f,0.5f),MathX.SinPi(efxLobbySSAppear_Blend.x));
				setOverallMaterialColor(GameManager.shaPropId_TintColor,auroColor);
				if(efxLobbySSAppear_Blend.x>=1.0f){
					efxLobbySSAppear_Enabled=false;
				}
			}
		}
	}
	//-----------------------------------------
	public void efxLobbySSAppear(){
		// Shares its blend with efxFieldAppear, and a second call restarts it.
		efxLobbySSAppear_Blend=new Vector2(0,1);
		efxLobbySSAppear_Enabled=true;
		// The prefab is loaded by path from Resources, spawned at the character's position and
		// parented under ClientManager.EffectRoot.
		GameObject efx=Instantiate(Resources.Load("Efx/Appear/Prefabs/objEfxAppear_ChaSelectStage"),transform.position,Quaternion.identity)as GameObject;
		efx.transform.parent=ClientManager.EffectRoot;
	}
	//-----------------------------------------
	public void efxFieldAppear(){
		efxLobbySSAppear_Blend=new Vector2(0,1);
		efxLobbySSAppear_Enabled=true;
		// Same flash as efxLobbySSAppear with a different prefab; FixedUpdate advances this blend
		// only in Lobby mode.
		GameObject efx=Instantiate(Resources.Load("Efx/Appear/Prefabs/objEfxAppear_ChaField"),transform.position,Quaternion.identity)as GameObject;
		efx.transform.parent=ClientManager.EffectRoot;
	}
	//-----------------------------------------
	public void efxAuraTint(EffectAuraTint.Data data){StartCoroutine(efxAuraTintStart(data));}
	IEnumerator efxAuraTintStart(EffectAuraTint.Data data){
		yield return new WaitForSeconds(data.delay);
		efxAuraTint_ColorTarget=data.tintColor;
		efxAuraTint_Speed=data.tintSpeed;
		// Resetting the blend here makes a new aura replace one still in progress instead of
		// stacking.
		efxAuraTint_Blend=new Vector2(0,1);
		efxAuraTint_Enabled=true;
	}
	//-----------------------------------------
	public void efxWeaponTrailSetup(Transform wpnNode,weaponTrailTypes trailType,Material sourceMaterial){
		// None matches no case and does nothing.
		switch(trailType){
			case weaponTrailTypes.Right:efxWeaponTrailSetupApply(ref wprTrail,wpnNode,ref wprTrailAvailable,ref wprTrailMaterial,sourceMaterial);break;
			case weaponTrailTypes.Left:efxWeaponTrailSetupApply(ref wplTrail,wpnNode,ref wplTrailAvailable,ref wplTrailMaterial,sourceMaterial);break;
		}
	}
	//-----------------------------------------
	public void efxWeaponTrailSetupApply(ref EffectWeaponTrail wpnTrail,Transform wpnNode,ref bool wpnTrailAvailable,ref Material wpnTrailMaterial,Material sourceMaterial){
		// Adds a new EffectWeaponTrail to the weapon node on each call; its two trail points are
		// the node's Wpn/T_A and Wpn/T_B children, which Find returns as null if they are absent.
		wpnTrail=wpnNode.gameObject.AddComponent(typeof(EffectWeaponTrail))as EffectWeaponTrail;
		wpnTrail.rootNode=transform;
		wpnTrail.trailNodes=new Transform[2];
		wpnTrail.trailNodes[0]=wpnNode.Find("Wpn/T_A");
		wpnTrail.trailNodes[1]=wpnNode.Find("Wpn/T_B");
		// Copies the source material so this character's trail has its own instance rather than
		// the shared one.
		wpnTrailMaterial=new Material(sourceMaterial);
		wpnTrail.trailMaterial=wpnTrailMaterial;
		wpnTrailAvailable=true;
	}
	//-----------------------------------------
	public void efxWeaponTrailClear(weaponTrailTypes trailType){
		// Only drops the references and the flag; the EffectWeaponTrail component stays on the
		// weapon node.
		switch(trailType){
			case weaponTrailTypes.Right:
				wprTrailAvailable=false;
				wprTrail=null;
				wprTrailMaterial=null;
				break;
			case weaponTrailTypes.Left:
				wplTrailAvailable=false;
				wplTrail=null;
				wplTrailMaterial=null;
				break;
		}
	}
	//-----------------------------------------
	public void efxWeaponTrailOverride(DataBaseCharacter.ActionData newActionData){
		// Actions without efxTrailFlag leave the current trail materials as they are.
		if(newActionData.efxTrailFlag){
			Material oldMaterial=Resources.Load(newActionData.efxTrail)as Material;
			// newMaterial is a temporary copy: each trail gets its own further copy, and the
			// temporary is destroyed at the end.
			Material newMaterial=new Material(oldMaterial);
			if(wprTrailAvailable){
				// Destroys the previous override copy but never the base material from setup,
				// because efxWeaponTrailClearOverride still needs it.
				if(wprTrail.trailMaterial!=null&&wprTrail.trailMaterial!=wprTrailMaterial){Destroy(wprTrail.trailMaterial);}
				wprTrail.trailMaterial=new Material(newMaterial);
			}
			if(wplTrailAvailable){
				if(wplTrail.trailMaterial!=null&&wplTrail.trailMaterial!=wplTrailMaterial){Destroy(wplTrail.trailMaterial);}
				wplTrail.trailMaterial=new Material(newMaterial);
			}
			Destroy(newMaterial);
		}
	}
	//-----------------------------------------
	public void efxWeaponTrailClearOverride(){
		// Undoes efxWeaponTrailOverride: destroys any override copy and puts the base material
		// back.
		if(wprTrailAvailable){
			if(wprTrail.trailMaterial!=null&&wprTrail.trailMaterial!=wprTrailMaterial){Destroy(wprTrail.trailMaterial);}
			wprTrail.trailMaterial=wprTrailMaterial;
		}
		if(wplTrailAvailable){
			if(wplTrail.trailMaterial!=null&&wplTrail.trailMaterial!=wplTrailMaterial){Destroy(wplTrail.trailMaterial);}
			wplTrail.trailMaterial=wplTrailMaterial;
		}
	}
	//-----------------------------------------
	public void efxWeaponTrail(){
		// A trail shows only while the weapon's first renderer is enabled and the clip's trail
		// trigger is on; element 0 is read, so the renderer arrays must not be empty.
		if(wprTrailAvailable){wprTrail.trailEnabled=chaCustom.wprRenderers[0].enabled&&chaAnimation.getClipRWeaponTrailTrigger();}
		if(wplTrailAvailable){wplTrail.trailEnabled=chaCustom.wplRenderers[0].enabled&&chaAnimation.getClipLWeaponTrailTrigger();}
	}
	//-----------------------------------------
	void getChaAnimation(ChaAnimation newChaAnimation){
		chaAnimation=newChaAnimation;
	}
	//-----------------------------------------
	public void efxWeaponTrail(bool state){
		// Sets both sides directly without consulting the animation.
		if(wprTrailAvailable){wprTrail.trailEnabled=state;}
		if(wplTrailAvailable){wplTrail.trailEnabled=state;}
	}
	//-----------------------------------------
	public void efxMoveDust(){
		// Spawns 0.05 units above the character, facing the move direction multiplied by
		// moveScrollDirectionLast.
		efxMoveDust(transform.position+Vector3.up*0.05f,Quaternion.LookRotation(chaDirector.moveWorldDirection*chaDirector.moveScrollDirectionLast,Vector3.up));
	}

	//-----------------------------------------
	public void efxMoveDust(Vector3 position,Quaternion rotation){
		// Dust needs the RunMax state and more than 0.25 s into the MoveRunMax clip, whose name
		// carries the animation prefix.
		if(chaAnimation.state==ChaAnimation.states.RunMax&&chaAnimation.myAnimation[chaAnimation.animationPrefix+"MoveRunMax"].time>0.25f){//Foot Step animation frame
			// Spawning is further gated by efxMoveRunDustMaxInterval, built with 0.28, checked
			// against Time.time.
			if(efxMoveRunDustMaxInterval.Check(Time.time)){
				//Move Dust
				ClientManager.chaEfxPools_MoveDust.UseObj(position,rotation,1.2f);
			}
		}
	}

	//-----------------------------------------
	public void efxLandingDust(){
		efxLandingDust(transform.position+Vector3.up*0.05f,Quaternion.LookRotation(chaDirector.moveWorldDirection*chaDirector.moveScrollDirectionLast,Vector3.up));
	}
	//-----------------------------------------
	public void efxLandingDust(Vector3 position,Quaternion rotation){
		// Unlike move dust, landing dust has no state or interval check and spawns on every call.
		ClientManager.chaEfxPools_LandingDust.UseObj(position,rotation,1.2f);
	}
	
	//-----------------------------------------
	public void efxShakeApply(float min,float max){
		// The float form of Random.Range can return max itself; FixedUpdate then runs the shake
		// until x is zero or less.
		efxShake.x=UnityEngine.Random.Range(min,max);
		efxShakeEnabled=true;
		
	}
	//----------------------------------------
	Quaternion getEfxForwardRotation(){
		// Faces along the move direction, reversed when it points behind the character. Example:
		// facing +X while moving toward -X gives a dot of -1, so the rotation faces +X.
		return Quaternion.LookRotation(chaDirector.moveWorldDirection*(Vector3.Dot(transform.forward,chaDirector.moveWorldDirection)>=0.0f?1.0f:-1.0f),Vector3.up);
	}

	//----------------------------------------
	void setOverallMaterialColor(int propertyId,Color colorValue){
		//For all render materials.(If use The property ,you must set "custom/color to the shader)
		chaCustom.chaMaterial.SetColor(propertyId,colorValue);
		//Head
		for(int i=0;i<chaCustom.headRenderers.Length;i++){
			// Renderer.material returns an instance for each renderer, so the tint reaches only
			// this character's head, hair and weapons.
			chaCustom.headRenderers[i].material.SetColor(propertyId,colorValue);
		}
		//Hair
		chaCustom.hairRenderer.material.SetColor(propertyId,colorValue);
		//Weapon
		for(int i=0;i<chaCustom.wprRenderers.Length;i++){
			chaCustom.wprRenderers[i].material.SetColor(propertyId,colorValue);
		}
		//Left Weapon
		for(int i=0;i<chaCustom.wplRenderers.Length;i++){
			chaCustom.wplRenderers[i].material.SetColor(propertyId,colorValue);
		}
	}
	//-----------------------------------------
}
