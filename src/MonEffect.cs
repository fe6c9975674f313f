/*
 * Drives a monster's visual effects each fixed step once monDirector, found in Awake, reports
 * isReady: a vertical shake of the animation node, a dissolve value written to the noise property
 * of the monster materials, a timed tint pulse, and switching the director's raise effect. Death
 * runs as a coroutine chain: DeadEfx breaks the core, swaps replacement objects, waits for the
 * death clip and any cutscene, then starts the dead blend and DeadEfxStep2, which spawns a vanish
 * prefab. When the dead blend reaches zero, FixedUpdate returns the monster to the pool. The
 * fade-in coroutines ramp efxAlpha and the core alpha, and resetAlpha puts the noise values back
 * to their starting state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("BlastBreaker/Unit/Monster/Effect")]
public class MonEffect : MonoBehaviour
{
	public EffectMonVanish.VanishTypes VanishType;
	public Element.types Element;
	public MonDirector monDirector;

	public bool StartDeadBlend = false;
	/// <summary>
	/// Outside death FixedUpdate raises this by 0.7 per second up to 1.5. During death it falls by
	/// 0.2 per second, so from 1.5 the written value stays at 1 for 2.5 s and then drops to 0 over
	/// 5 s.
	/// </summary>
	public float DeadBlend = -0.1f;
	public float DeadBlendPrev = -0.1f;
	public float CoreBlend = 5f;
	bool StartCoreBlend = false;
	public Color MainMonColor = new Color();

	public GameObject efxCoreBreake;

	public Effect.Aura efxAura;
	bool efxAuraTint_Enabled = false;
	Vector2 efxAuraTint_Blend = Vector2.zero;
	float efxAuraTint_Speed = 2.6f;
	/// <summary>
	/// The tint pulse lerps from this grey at half alpha toward efxAuraTint_ColorTarget.
	/// </summary>
	static readonly Color efxAuraTint_ColorBase = new Color( 0.5f , 0.5f , 0.5f , 0.5f );
	Color efxAuraTint_ColorTarget = Color.white;
	/// <summary>
	/// Only x is used. It is the vertical offset of the animation node, set by efxShakeMon and
	/// passed through MathX.FadeOne with rate 15 each fixed step.
	/// </summary>
	Vector2 efxShake = Vector2.zero;
	public float efxAlpha = 0f;
	public float extAlpha = 1f;
	public float extNoise = 1f;
	public float extNoisePrev = 1f;
	public SkillSystem CrushEffectSys;
	public SkillSystem RaiseEffectSys;

	Color efxColor;
	int ListCountTemp;
    float MaterialValueTemp;

	public Monster.Size size = Monster.Size.Medium;
	public List<MonDeadReplaceObj> DeadReplaceObj = new List<MonDeadReplaceObj>();
	public GameObject overrideDeadEfx;


	
	void Awake()
	{
		monDirector = gameObject.GetComponent( typeof(MonDirector) ) as MonDirector;
	}
	
	
	void Start()
	{
	}
	
	
	void Update()
	{
	}



	public Vector3 extPos = Vector3.zero;
	Vector3 vUp = Vector3.up;

	void FixedUpdate()
	{
		if( monDirector.isReady )
		{
			// Shake
			efxShake = MathX.FadeOne( efxShake , 15.0f );
			// Assigning vUp * x overwrites the whole localPosition, so the node's local x and z
			// are held at zero.
			monDirector.monAnimation.transform.localPosition = ( vUp * efxShake.x );

			if( StartDeadBlend )
			{
				DeadBlend -= Time.deltaTime * 0.2f;
				// The StartCoreBlend flag makes the pool return and the aura clearing run only on
				// the first step that reaches zero. Later steps just hold DeadBlend at 0.
				if( DeadBlend <= 0f )
				{
					DeadBlend = 0f;
					if( StartCoreBlend == false )
					{
						StartCoroutine( waitReturnToPool() );
						efxAura.clearAbnormalAll();
					}
					StartCoreBlend = true;
				}
			}
			else
			{
				if( DeadBlend < 1.5f )
				{
					DeadBlend += Time.deltaTime * 0.7f;
				}
				else
				{
					DeadBlend = 1.5f;
				}
			}

			// The value written is DeadBlend times extNoise, clamped to 0..1. For example,
			// DeadBlend 1.5 with extNoise 0.4 writes 0.6, while any DeadBlend above 1 with
			// extNoise 1 writes 1.
			if( extNoise != extNoisePrev || DeadBlend != DeadBlendPrev )
			{
				MaterialValueTemp = Mathf.Clamp01( DeadBlend * extNoise );
				if( (Object) monDirector.monCustom.monMaterial != null )
				{
					monDirector.monCustom.monMaterial.SetFloat( GameManager.shaPropId_Noise , MaterialValueTemp );
				}

				ListCountTemp = monDirector.monCustom.monOverAllMaterial_noPr.Count;
				for( int a=0 ; a<ListCountTemp ; a++ )
				{
					monDirector.monCustom.monOverAllMaterial_noPr[a].SetFloat( GameManager.shaPropId_Noise , MaterialValueTemp );
				}		
			}
			// extNoisePrev is updated after the comparison, so a change to extNoise causes a write
			// on the step it is seen.
			extNoisePrev = extNoise;


			// efxAuraTint
			if( efxAuraTint_Enabled == true )
			{
				// Blend.x moves toward 1 at efxAuraTint_Speed. The colour is the base-to-target
				// lerp at MathX.SinPi of Blend.x, and the pulse switches off once Blend.x reaches
				// 1.
				efxAuraTint_Blend = MathX.Fade01( efxAuraTint_Blend , efxAuraTint_Speed );
				efxColor = ColorX.LerpRGB( efxAuraTint_ColorBase , efxAuraTint_ColorTarget , MathX.SinPi( efxAuraTint_Blend.x ));
				if( (Object) monDirector.monCustom.monMaterial != null )
				{
					monDirector.monCustom.monMaterial.SetColor( GameManager.shaPropId_TintColor , efxColor );
				}

				monDirector.monCustom.monOverAllMaterial_noPr.ForEach((m)=>{
					m.SetColor( GameManager.shaPropId_TintColor , efxColor );
				});

				if( efxAuraTint_Blend.x >= 1f )
				{
					efxAuraTint_Enabled = false;
				}
			}


			// RaiseEffect
			if( monDirector.isRaise == true && monDirector.isDead == false )
			{
				if( monDirector.RaiseEfx_Active == false )
				{
					monDirector.raiseActive( true );
				}
			}
			else
			{
				if( monDirector.RaiseEfx_Active == true )
				{
					monDirector.raiseActive( false );
				}
			}
		}
	}


	public IEnumerator waitReturnToPool()
	{
		// Returning to the pool is deferred until the end of the current frame.
		yield return new WaitForEndOfFrame();
		
		monDirector.returnToPool();
	}


	public void setShader_AlphaTest()
	{
		if( (Object) monDirector.monCustom.monMaterial != null )
		{
			// monMaterialStyle 0 selects the plain alpha-test shader, and any other value selects
			// the Soliqua variant.
			monDirector.monCustom.monMaterial.shader = (
				monDirector.monCustom.monMaterialStyle == 0 ? GameManager.shaMonster_AlphaTest : GameManager.shaMonster_Soliqua_AlphaTest
			);
		}
	}


	/// <summary>
	/// The core break runs to completion before any DeadReplaceObj entry is swapped, and null
	/// entries are skipped. The clip name must be a state in myAnimation, because its length sets
	/// the wait. After that wait, the coroutine polls each fixed step while a cutscene runs.
	/// </summary>
	public IEnumerator DeadEfx( string clip )
	{
		yield return StartCoroutine( CoreBreake() );

		DeadReplaceObj.ForEach( (dObj) => {
			if( dObj != null )
			{
				dObj.Replace();
			}
		});


		yield return new WaitForSeconds( monDirector.monAnimation.myAnimation[ clip ].length );

		while( Cutscene.started )
		{ 
			yield return new WaitForFixedUpdate();
		}
		StartDeadBlend = true;
		
		if( DataManager.monsterState[ monDirector.uniqueId ].isBoss )
		{
			// Bosses start the dissolve from 1.0 instead of up to 1.5, so their material value
			// starts falling at once and reaches 0 in 5 s.
			DeadBlend = 1.0f;
		}


		StartCoroutine( DeadEfxStep2() );
	}


	public IEnumerator DeadEfxStep2()
	{
		// A VanishType of none spawns nothing. Otherwise bosses wait 0.6 s and other monsters wait
		// 3.6 s.
		if( VanishType != EffectMonVanish.VanishTypes.none )
		{
			if( DataManager.monsterState[ monDirector.uniqueId ].isBoss )
			{
				yield return new WaitForSeconds( 0.6f );
			}
			else
			{
				yield return new WaitForSeconds( 3.6f );
			}

			GameObject efxObj;
			if( overrideDeadEfx != null )
			{
				efxObj = overrideDeadEfx;
			}
			else
			{
				// The prefab name takes the first two digits of MonId zero-padded to six. For
				// example, MonId 12345 formats as 012345, giving "01", followed by the vanish type
				// name.
				efxObj = Resources.Load( "Efx/Monster/Prefabs/objEfxDisappear_Monster_" + string.Format( "{0:000000}" , monDirector.MonId ).Substring( 0 , 2 ) + "_" + VanishType.ToString() ) as GameObject;
			}
			
			// If no prefab is found, the coroutine ends with no sound and no effect.
			if( efxObj == null )
			{
				yield break;
			}


			if( DataManager.monsterState[ monDirector.uniqueId ].isBoss )
			{
				UISound.Play( UISound.Clips.BossDead );
			}
			
			( Instantiate( efxObj , monDirector.nodeCenter.position , Quaternion.identity ) as GameObject ).SendMessage( "CreateEffect" , VanishType , SendMessageOptions.DontRequireReceiver );
		}
	}


	public IEnumerator CoreBreake()
	{
		// The break happens 0.2 to 0.3 s after death starts.
		yield return new WaitForSeconds( 0.2f + Random.value * 0.1f );

		if( (Object) monDirector.monCustom.monCoreMaterial != null )
		{
			monDirector.monCustom.monCoreMaterial.SetFloat( GameManager.shaPropId_Alpha , 0f );
			if( efxCoreBreake != null )
			{
				if( monDirector.AttachCoreNode != null )
				{
					Instantiate( efxCoreBreake , monDirector.AttachCoreNode.transform.position , Quaternion.identity );
				}
			}
			// The core node is parked at y 1000 rather than destroyed or disabled.
			monDirector.AttachCoreNode.transform.position = new Vector3( 0f , 1000f , 0f );
		}
	}


	public void efxAuraTint( EffectAuraTint.Data data )
	{
		efxAuraTint_ColorTarget = data.tintColor;
		efxAuraTint_Speed = data.tintSpeed;
		
		// Resetting Blend to (0, 1) restarts the pulse from the base colour, even if a pulse is
		// already running.
		efxAuraTint_Blend = new Vector2( 0f , 1f );
		efxAuraTint_Enabled = true;
	}


	public void efxShakeMon( float min , float max )
	{
		efxShake.x = Random.Range( min , max );
	}


	/// <summary>
	/// Set true only while fadeInCore runs.
	/// </summary>
	bool OverrideCoreAlpha = false;
	float coreAlpha = 0f;
	/// <summary>
	/// Hides the main material at once. After 0.2 s it starts the efxAlpha ramp, plus the core fade
	/// when the monster has a core.
	/// </summary>
	public IEnumerator efxFadeIn()
	{
		if( (Object) monDirector.monCustom.monMaterial != null )
		{
			monDirector.monCustom.monMaterial.SetFloat( GameManager.shaPropId_Alpha , 0f );
		}

		yield return new WaitForSeconds( 0.2f );
		
		efxAlpha = 0f;
		StartCoroutine( fadeInEfxAlpha() );
		
		if( monDirector.monCustom.haveCore )
		{
			StartCoroutine( fadeInCore() );
		}
	}


	/// <summary>
	/// Jumps to the end state of both fades and the dead blend immediately. It yields once so it
	/// can be started as a coroutine like efxFadeIn.
	/// </summary>
	public IEnumerator efxSkipFadeIn()
	{
		efxAlpha = 1f;
		DeadBlend = 1.5f;

		if( (Object) monDirector.monCustom.monMaterial != null )
		{
			monDirector.monCustom.monMaterial.SetFloat( GameManager.shaPropId_Alpha , 1f );
		}

		if( monDirector.monCustom.haveCore )
		{
			coreAlpha = 1f;
			monDirector.AttachCoreNode.GetComponent<Renderer>().material.SetFloat( GameManager.shaPropId_Alpha , Mathf.Clamp01( coreAlpha ) );
			OverrideCoreAlpha = false;
		}

		yield return null;
	}


	IEnumerator fadeInEfxAlpha()
	{
		// At 3.5 per second efxAlpha passes 1 after about 0.29 s. The loop stops on the first
		// value above 1, so efxAlpha ends slightly over 1.
		while( efxAlpha <= 1.0f )
		{
			yield return new WaitForFixedUpdate();
			efxAlpha += Time.fixedDeltaTime * 3.5f;
		}
	}


	IEnumerator fadeInCore()
	{
		OverrideCoreAlpha = true;
		// Starting at -0.3 keeps the clamped alpha at 0 for about 0.46 s. At 0.65 per second the
		// whole fade takes about 2 s (1.3 / 0.65).
		coreAlpha = -0.3f;
		monDirector.AttachCoreNode.GetComponent<Renderer>().material.SetFloat( GameManager.shaPropId_Alpha , Mathf.Clamp01( coreAlpha ) );

		while( coreAlpha < 1.0f )
		{
			yield return new WaitForFixedUpdate();
			coreAlpha += Time.fixedDeltaTime * 0.65f;
			monDirector.AttachCoreNode.GetComponent<Renderer>().material.SetFloat( GameManager.shaPropId_Alpha , Mathf.Clamp01( coreAlpha ) );
		}

		coreAlpha = 1f;
		if( monDirector.AttachCoreNode != null )
		{
			monDirector.AttachCoreNode.GetComponent<Renderer>().material.SetFloat( GameManager.shaPropId_Alpha , Mathf.Clamp01( coreAlpha ) );
		}

		OverrideCoreAlpha = false;
	}


	/// <summary>
	/// Puts extNoise and DeadBlend back at their starting values with matching Prev values, and
	/// writes 1 directly to the noise property of every material.
	/// </summary>
	public void resetAlpha()
	{
		extNoise = extNoisePrev = 1f;
		DeadBlend = DeadBlendPrev = -0.1f;

	    MaterialValueTemp = 1f;
        if( (Object) monDirector.monCustom.monMaterial != null )
        {
            monDirector.monCustom.monMaterial.SetFloat( GameManager.shaPropId_Noise , MaterialValueTemp );
        }

        ListCountTemp = monDirector.monCustom.monOverAllMaterial_noPr.Count;
        for( int a=0 ; a<ListCountTemp ; a++ )
        {
            monDirector.monCustom.monOverAllMaterial_noPr[a].SetFloat( GameManager.shaPropId_Noise , MaterialValueTemp );
        }
	}
}
