/*
 * Static cache that turns a damage effect id into pooled effect objects, choosing storage by id
 * range. Ids above 999999 load a loader prefab from Resources and delegate to its
 * EffectDamageLoader, ids below 10000 go to twelve per-element dictionaries, and all other ids go
 * to seven per-person ones. Load creates a pool on first use and takes an object from it. Create
 * builds the same entries in advance without spawning anything, and Clear swaps in empty
 * dictionaries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EffectDamagePool {
	/// <summary>
	/// Holds components taken from prefabs loaded from Resources. Their Load calls back into the
	/// four-argument overload with per-element ids.
	/// </summary>
	public static Dictionary<Int32,EffectDamageLoader> loaderPool=new Dictionary<Int32,EffectDamageLoader>();
	/// <summary>
	/// Twelve buckets, one per hundreds block of ids below 1200.
	/// </summary>
	public static Dictionary<Int32,ObjectPool>[] efxByElement = new Dictionary<Int32,ObjectPool>[12]
	                     {new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 };
	/// <summary>
	/// Seven buckets, one per ten-thousands block from 10000 to 79999.
	/// </summary>
	public static Dictionary<Int32,ObjectPool>[] efxByPerson = new Dictionary<Int32,ObjectPool>[7]
	                     {new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 };
	/// <summary>
	/// Shorthand for a non-critical Physical hit; the extra arguments matter only for loader ids.
	/// </summary>
	public static GameObject Load(Int32 damageEfxId,Vector3 position,Quaternion rotation,bool playSFX){
		return Load(damageEfxId, position, rotation, playSFX, false,Element.types.Physical);
	}
	public static GameObject Load(Int32 damageEfxId,Vector3 position,Quaternion rotation,bool playSFX,bool criticalFlag,Element.types element){
		if(damageEfxId>999999)
		{
			if(!loaderPool.ContainsKey(damageEfxId))
				loaderPool.Add(damageEfxId
				               ,(Resources.Load("Efx/Damage/Loader/objDamageLoader_"+damageEfxId) as GameObject).GetComponent<EffectDamageLoader>()
				               );
			return loaderPool[damageEfxId].Load(damageEfxId,position,rotation,playSFX,criticalFlag,element);
		}
		else if(damageEfxId<10000)
		{
			// The bucket is the hundreds part: id 1105 gives (1105-5)*0.01 = 11, the last bucket,
			// so only ids 0 to 1199 fit.
			int sortId=Mathf.FloorToInt((damageEfxId-damageEfxId%100)*0.01f);
			if(!efxByElement[sortId].ContainsKey(damageEfxId))
			{
				Debug.Log("Efx/Damage/Prefabs/objDamage_"+string.Format("{0:0000000}",damageEfxId));
				// Pool paths zero-pad the id to seven digits, so 1105 becomes objDamage_0001105,
				// while loader paths use the id unpadded.
				efxByElement[sortId].Add(damageEfxId,new ObjectPool("Efx/Damage/Prefabs/objDamage_"+string.Format("{0:0000000}",damageEfxId)
				                                                              ,6,true,true,false,ClientManager.EffectRoot));
			}
			return efxByElement[sortId][damageEfxId].UseObj(position,rotation,2f,playSFX);
		}
		else
		{
			// The bucket is the ten-thousands part minus one: 23456 gives 2-1 = 1. Only ids 10000
			// to 79999 map to buckets 0 to 6.
			int sortId=Mathf.FloorToInt((damageEfxId-damageEfxId%10000)*0.0001f)-1;
			if(!efxByPerson[sortId].ContainsKey(damageEfxId))
			{
				efxByPerson[sortId].Add(damageEfxId,new ObjectPool("Efx/Damage/Prefabs/objDamage_"+string.Format("{0:0000000}",damageEfxId)
				                                                              ,6,true,true,false,ClientManager.EffectRoot));
			}
			return efxByPerson[sortId][damageEfxId].UseObj(position,rotation,2f,playSFX);
		}
	}
	
	
	/// <summary>
	/// Follows the same routing and paths as Load, so a later Load finds the entry and skips
	/// loading.
	/// </summary>
	public static void Create(int damageEfxId)
	{
		if(damageEfxId>999999)
		{
			if(!loaderPool.ContainsKey(damageEfxId))
				loaderPool.Add(damageEfxId
				               ,(Resources.Load("Efx/Damage/Loader/objDamageLoader_"+damageEfxId) as GameObject).GetComponent<EffectDamageLoader>()
				               );
		}
		else if(damageEfxId<10000)
		{
			int sortId=Mathf.FloorToInt((damageEfxId-damageEfxId%100)*0.01f);
			if(!efxByElement[sortId].ContainsKey(damageEfxId))
			{
				efxByElement[sortId].Add(damageEfxId,new ObjectPool("Efx/Damage/Prefabs/objDamage_"+string.Format("{0:0000000}",damageEfxId)
				                                                              ,6,true,true,false,ClientManager.EffectRoot));
			}
		}
		else
		{
			int sortId=Mathf.FloorToInt((damageEfxId-damageEfxId%10000)*0.0001f)-1;
			if(!efxByPerson[sortId].ContainsKey(damageEfxId))
			{
				efxByPerson[sortId].Add(damageEfxId,new ObjectPool("Efx/Damage/Prefabs/objDamage_"+string.Format("{0:0000000}",damageEfxId)
				                                                              ,6,true,true,false,ClientManager.EffectRoot));
			}
		}
	}
	/// <summary>
	/// Replaces every cache with new empty dictionaries. Pools and loaders made earlier are no
	/// longer reachable here, and later calls load them again.
	/// </summary>
	public static void Clear()
	{
		loaderPool=null;
		loaderPool = new Dictionary<int, EffectDamageLoader>();
		efxByElement=null;
		efxByElement = new Dictionary<Int32,ObjectPool>[12] 
						 {new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 };
		efxByPerson=null;
		efxByPerson = new Dictionary<Int32,ObjectPool>[7]
						 {new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 ,new Dictionary<Int32,ObjectPool>()
						 };
	}
}
