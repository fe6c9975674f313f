/*
 * Lets a monster pass through floating land and fly-through blockers while their triggers overlap
 * it, by switching off collision between the director's collider and theirs on trigger enter and
 * back on at exit. A coroutine started in Start copies monAnimation's director and that director's
 * layer onto this object once a second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MonIgnorCollider : MonoBehaviour
{
	public MonDirector monDirector;
	public MonAnimation monAnimation;

	public List<Collider> IgnorCollider = new List<Collider>();


	void Start()
	{
		StartCoroutine( CheckMondir() );
	}

	
	void Update()
	{
		
	}


	public IEnumerator CheckMondir()
	{
		while( true )
		{
			// The sync runs once a second, and monAnimation must be assigned before it runs.
			yield return new WaitForSeconds( 1f );
			if( monAnimation.monDirector != monDirector )
			{
				monDirector = monAnimation.monDirector;
			}
			if( gameObject.layer != monDirector.gameObject.layer )
			{
				gameObject.layer = monDirector.gameObject.layer;
			}
		}
	}


	void OnTriggerEnter( Collider c )
	{
		LandControl LandControlC = c.GetComponent<LandControl>() as LandControl;
		// Floating land is handled only once a director is known, since Ignor uses its collider.
		// The blocker branch has no such check.
		if( LandControlC != null && monDirector != null )
		{
			if( LandControlC.isFloat )
			{
				Ignor( c , true );
			}
		}

		Blocker BlockerC = c.GetComponent<Blocker>() as Blocker;
		if( BlockerC != null )
		{
			if( BlockerC.flyThrough )
			{
				Ignor( c , true );
			}
		}
	}


	void OnTriggerExit( Collider c )
	{
		LandControl LandControlC = c.GetComponent<LandControl>() as LandControl;
		if( LandControlC != null && monDirector != null )
		{
			if( LandControlC.isFloat )
			{
				Ignor( c , false );
			}
		}

		Blocker BlockerC = c.GetComponent<Blocker>() as Blocker;
		if( BlockerC != null )
		{
			if( BlockerC.flyThrough )
			{
				Ignor( c , false );
			}
		}
	}


	void Ignor( Collider c , bool ignor )
	{
		// IgnorCollider records the pairs currently switched off. Each enter adds one entry and
		// each exit removes one matching entry.
		Physics.IgnoreCollision( monDirector.thisCollider , c , ignor );
		if( ignor )
		{
			IgnorCollider.Add( c );
		}
		else
		{
			IgnorCollider.Remove( c );
		}
	}
}
