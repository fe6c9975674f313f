/*
 * Monster description filled in the inspector for other code to read. It covers size and collider
 * dimensions, renderers and materials, and named transforms for head, center, damage, motion,
 * core, weapons, armour and item drops. It also holds flags for which animations exist, attack
 * timing arrays, custom animation events, dead replacements and the hit sound type. Besides
 * storing data it offers only Clear, which destroys this component, and the setupConvex
 * context-menu action.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

[AddComponentMenu("BlastBreaker/Pre Setup/Monster")]
public class PreSetupMonster : MonoBehaviour {
	public enum MonDirectorTypes {
		normal
	}
	public enum DeadTypes {
		bounce2fall_Dead,
		playDeadImmediately
	}

	/// <summary>
	/// One weapon attachment: where WeaponItem attaches, its renderer, whether it starts hidden
	/// (defultHide defaults to true) and which hand grabs it (LeftHand by default).
	/// </summary>
	[System.Serializable]
	public class MonWeapon {
		public Transform					WeaponAttrachNode;
		public GameObject					WeaponItem;
		public bool							Hide;
		public MeshRenderer					MeshRender;
		public bool							defultHide=true;
		public Weapon.grabTypes				GrapType = Weapon.grabTypes.LeftHand;
	}

	/// <summary>
	/// Ties a function name and a float param to a time within a named animation; the strings
	/// default to empty and the numbers to zero.
	/// </summary>
	[System.Serializable]
	public class AnimetionEventCustom{
		public float time = 0;
		public string animetion = string.Empty;
		public string function  = string.Empty;
		public float param  = 0;
	}

	[HeaderAttribute("General")]
	public float		Height;
	public float		Radius;
	public Monster.Size Size = Monster.Size.Medium;
	public MonDirectorTypes		DirectorType;

	public SkinnedMeshRenderer Renderer;
	public Material			   coreMaterial;
	public EffectMonVanish.VanishTypes VanishType;
	public Element.types	element;
	public GameObject		overrideDeadEfx;
	public GameObject		objCore;
	public bool				haveLabelNode;

	[HeaderAttribute("Efx")]
	public GameObject		efxCoreBreake;

	[HeaderAttribute("Node")]
	public Transform		headNode;
	public Transform		centerNode;
	public Transform		DamageNode;
	public Transform		MotionNode;
	public Transform		AttachCoreNode;
	public MonWeaponControl[]AtkNode;
	public Transform[]		allBone;
	public Transform		itemDropNode;
	public MonWeapon[]		WeaponNode;
	public List<Transform>	ArmourNode;

	[HeaderAttribute("Animation")]
	public int				xxx;
	public bool				haveJumpStart;
	public bool				haveOverrideJumpFactor;
	public bool				haveDeadAnim;
	public DeadTypes		DeadType;
	public bool				haveStartAnim;
	public bool				haveFallLoop;
	public bool				haveTurnAnim;
	public Animation		ChangeModeAnimetion;

	[HeaderAttribute("Extend Node")]
	public MonDamageExtendControl[] ExtendNode;
	public List<MonDamageExtendControl.ExtendCtrl_View> ExCtrls;
	/// <summary>
	/// Starts as an empty list rather than null.
	/// </summary>
	public List<MonDamageExtendControl.ExtendType> ExtendType = new List<MonDamageExtendControl.ExtendType>();


	[HeaderAttribute("Animation Data")]
	public string [] atkAnimationName;
	public float [] atkAnimationChainTriggerTime;
	public float [] atkAnimationBulletTriggerTime;
	public float [] atkAnimationPreAtkTriggerTime;

	
	public string [] AnimationName;
	public UnitMotionCurve [] AnimationMontionCurve;
	public AudioClip [] sfxAtkHit;


	[HeaderAttribute("Custom")]
	public AnimetionEventCustom[] customEvent;

	public List<MonDeadReplaceObj> deadReplace;
	public float ArmorBreakForce = 1.5f;
	public MonDamageExtendControl.DisplayDamage DisplayDamagePoint = new MonDamageExtendControl.DisplayDamage();

	public bool useBaseCollider = true;
	public bool useBaseColliderCastDamage = true;
	public float OverrideJumpFactor = 1;

	public float turnSpeed = 18;

	public float fadeInAtk = 0.1f;
	[HeaderAttribute("Sfx")]
	public UnitDirector.SoundHitTypes SoundHitType = UnitDirector.SoundHitTypes.HardSkin ;

	public void Clear() {
		Destroy(this);
	}

	/// <summary>
	/// Inspector context-menu action that sets convex on each MeshCollider in this object and its
	/// children. With no argument, GetComponentsInChildren skips inactive objects.
	/// </summary>
	[ContextMenu("setupConvex")]
	public void setupConvex() {
		MeshCollider[] ms = transform.GetComponentsInChildren<MeshCollider>();
		ms.ForEach_((MeshCollider m)=>{
			m.convex = true;
		});
		
	}

}
