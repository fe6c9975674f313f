/*
 * Handles trigger entries on behalf of a bullet. Normally the first contact sends Clear with 0 to
 * the bullet's GameObject. In DestroyAtMinRange mode, contacts are collected instead, and each
 * fixed step records position and direction and drops destroyed colliders.
 */
using UnityEngine;
using System.Collections.Generic;

public class skillEffectDestroyBullet : MonoBehaviour
{
	public Transform bullet;
	
	public bool DestroyAtMinRange;
	
	public float minRange = 0.1f;
	
	public LayerMask hitLayer;
	
	public string hitTag = string.Empty;
	
	List<Collider> ColliderList = new List<Collider>();

	public bool hitDown;

	bool isDown;


	Vector3 PosCurr;
	Vector3 PosPrev;
	Vector3 DirCurr = Vector3.zero;
	Vector3 DirPrev;
	
	void Start()
	{
		PosCurr = transform.position;
		PosPrev = transform.position;
	}
	
	void FixedUpdate()
	{
		if( DestroyAtMinRange )
		{
			PosPrev = PosCurr;
			PosCurr = transform.position;
			
			DirPrev = DirCurr;
			DirCurr = PosPrev.Direction( PosCurr );
			
			// Unity's overloaded null check also removes colliders whose objects have been
			// destroyed.
			ColliderList.RemoveAll( c => c == null );
			
			if( ColliderList.Count > 0 )
			{
				ColliderList.ForEach( c=>
				{
						c.ClosestPointOnBounds(transform.position);
				});
			}
		}
	}
	
	
	public void OnTriggerEnter( Collider HitCollider )
	{
		
		if( DestroyAtMinRange )
		{
				ColliderList.Add( HitCollider );
		}
		else
		{
			sendMsg();
		}
	}
	
	void sendMsg()
	{
		bullet.SendMessage( "Clear", 0f, SendMessageOptions.DontRequireReceiver );
	}
}
