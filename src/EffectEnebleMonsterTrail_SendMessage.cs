/*
 * Switches on the parent's EffectWeaponTrail on Start or OnEnable, as onStart and onEnable allow,
 * and polls each frame while the parent lacks one. FixedUpdate switches the trail off once
 * EnebleTime seconds have passed since the search began.
 */
using UnityEngine;
using System.Collections;

public class EffectEnebleMonsterTrail_SendMessage : MonoBehaviour
{
	public float EnebleTime=5;
	public bool onStart=true;
	private float StartTime;
	public bool onEnable;
	private EffectWeaponTrail efx;
	void Start()
	{
		if(onStart)
		{
			if(efx==null)
			{
				StartTime = Time.time;
				if(transform.parent!=null)
					efx = transform.parent.GetComponent<EffectWeaponTrail>();
				else
					efx =null;
				if(efx!=null)
					efx.trailEnabled=true;
				else
					StartCoroutine(waitFindScript());
			}
		}
	}
	void OnEnable()
	{
		if(onEnable)
		{
			if(efx==null)
			{
				StartTime = Time.time;
				if(transform.parent!=null)
					efx = transform.parent.GetComponent<EffectWeaponTrail>();
				else
					efx =null;
				if(efx!=null)
					efx.trailEnabled=true;
				else
					StartCoroutine(waitFindScript());
			}
		}
	}
	void OnDisable()
	{
		// Clearing efx lets the next OnEnable search and restart the timer.
		efx=null;
	}
	public IEnumerator waitFindScript()
	{
		while(efx==null)
		{
			if(transform.parent!=null)
				efx = transform.parent.GetComponent<EffectWeaponTrail>();
			else
				efx =null;
			if(efx!=null)
				efx.trailEnabled=true;
			yield return null;
			// Polling gives up only after 100000 seconds from StartTime.
			if(StartTime+100000<Time.time)
				break;
		}
	}
	void FixedUpdate()
	{
		if(efx!=null)
			if(Time.time-StartTime>EnebleTime)
				if(efx.trailEnabled==true)
				{
					// efx is dropped only if the trail was still on; if other code already turned
					// it off, the reference is kept.
					efx.trailEnabled=false;
					efx =null;
				}
	}
}
