/*
 * Pools instances of one source object, which is either loaded from Resources by path or passed in
 * directly. Each instance is created far below the scene, linked back to this pool through an
 * ObjectPoolMember, optionally parented and hidden in the hierarchy, then deactivated and queued.
 * UseObj takes an instance from the queue, places it, restarts its Animation and passes activeTime
 * and the sound flag to the member, which later calls ReturnObj.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectPool {
	private bool objAutoExpand, objHideFlag;
	private string objPath = string.Empty;
	private Transform objParent;
	private GameObject objSource;

	public bool objReuse;
	public Queue<GameObject> objs = new Queue<GameObject>();
	static readonly Vector3 positionOnInactive = new Vector3(0f, -10000f, 0f);

	public ObjectPool(string path, int capacity, bool autoExpand, bool reuseObj, bool hideFlag, Transform parent){
		objPath = path;
		objAutoExpand = autoExpand;
		objReuse = reuseObj;
		objHideFlag = hideFlag;
		objParent = parent;
		objs = new Queue<GameObject>();
		
		// If the path does not load a GameObject, objSource is null and creating instances fails.
		objSource = Resources.Load(objPath) as GameObject;
		
		for(int i = 0; i < capacity; i ++){
			loadObj();
		}
	}
	
	public ObjectPool(GameObject objSource, int capacity, bool autoExpand, bool reuseObj, bool hideFlag, Transform parent){
		objAutoExpand = autoExpand;
		objReuse = reuseObj;
		objHideFlag = hideFlag;
		objParent = parent;
		objs = new Queue<GameObject>();
		this.objSource = objSource;
		
		for(int i = 0; i < capacity; i ++){
			loadObj();
		}
	}
	
	public void expandCapacity(int amount){
		for(int i = 0; i < amount; i ++){
			loadObj();
		}
	}

	private void loadObj(){
		GameObject getObj = Object.Instantiate(objSource, positionOnInactive, Quaternion.identity) as GameObject;

		// A member that is already on the prefab keeps its saved component lists; only a newly
		// added member runs setup to collect them.
		if(getObj.GetComponent<ObjectPoolMember>()){
			var objPoolMember_ = getObj.GetComponent<ObjectPoolMember>();
			objPoolMember_.myPool = this;
		} else {
			var objPoolMember_ = getObj.AddComponent<ObjectPoolMember>();
			objPoolMember_.myPool = this;
			objPoolMember_.setup();
		}
		if(objParent){
			// The instance is created at positionOnInactive before it is parented; setting parent
			// keeps that world position.
			getObj.transform.parent = objParent;
		}

		if(objHideFlag){
			getObj.hideFlags = HideFlags.HideInHierarchy;
		}
		
		getObj.SetActive(false);
		objs.Enqueue(getObj);
	}
	
	public GameObject UseObj(Vector3 position, Quaternion rotation, float activeTime) {
		return this.UseObj(position, rotation, activeTime, true);
	}
	public GameObject UseObj(Vector3 position, Quaternion rotation, float activeTime, bool playSFX){
		GameObject newObj;
		if(objs.Count > 0){
			newObj = objs.Dequeue();
		} else if(objAutoExpand){
			loadObj();
			newObj = objs.Dequeue();
		} else {
			return null;
		}

		newObj.transform.position = position;
		newObj.transform.rotation = rotation;
		
		// An Animation on the root restarts from the beginning; the member then plays the
		// animations in its own list.
		if(newObj.transform.GetComponent<Animation>()){
			newObj.transform.GetComponent<Animation>().Stop();
			newObj.transform.GetComponent<Animation>().Play(PlayMode.StopAll);
		}
		
		// Every instance has an ObjectPoolMember because loadObj ensures one.
		newObj.GetComponent<ObjectPoolMember>().setActiveMember(activeTime, playSFX);
		
		return newObj;
	}
	
	public void ReturnObj(GameObject returnObj){
		if(objReuse == true){
			// The object goes back under objParent in case a user moved it; with no parent set, it
			// goes to the scene root.
			returnObj.transform.parent = objParent;
			returnObj.transform.position = positionOnInactive;
			returnObj.transform.rotation = Quaternion.identity;
			objs.Enqueue(returnObj);
		} else {
			// With objReuse off, each returned object is destroyed, so the queue only shrinks
			// until expandCapacity or autoExpand refills it.
			GameObject.Destroy(returnObj);
		}
	}
	
	public void ClearPool (){
		// Only idle objects in the queue are destroyed; instances that are currently out are
		// untouched.
		int i = objs.Count;
		for(;i > 0; i --){
			GameObject obj = objs.Dequeue();
			GameObject.Destroy(obj);
		}
	}
}
