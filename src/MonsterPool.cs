/*
 * Keeps a queue of inactive monsters for one baseId, created ahead of time and reused. useMonster
 * takes one from the queue or builds a new one when the queue is empty; returnToPool parks a
 * monster far above the scene, deactivates it and queues it again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MonsterPool {
	private int baseId;
	public int startSize;
	public Queue<MonDirector> pool = new Queue<MonDirector>();
	private static readonly Vector3 tempPos = new Vector3(0f, 1000f, 0f);

	public MonsterPool(int baseId, int size){
		this.baseId = baseId;
		startSize = size;

		// The constructor returns before any monster exists. The pool fills gradually: one
		// creation starts every 0.24 seconds, so 10 monsters need about 2.4 seconds plus their
		// ready time.
		ClientManager.main.StartCoroutine(waitCreate(size));
	}

	public IEnumerator waitCreate(int size){
		for(int i = 0; i < size; i ++){
			yield return new WaitForSeconds(0.24f);
			ClientManager.main.StartCoroutine(createObj());
		}
	}

	public IEnumerator createObj(){
		MonDirector dir = ClientManager.createMonsterGameObject(tempPos, baseId);
		
		// A monster is queued only after its isReady flag is set, so a pooled monster is always
		// ready when taken.
		while(!dir.isReady){
			yield return null;
		}
		
		dir.gameObject.SetActive(false);
		dir.monPool = this;
		pool.Enqueue(dir);
	}

	public MonDirector useMonster(Vector3 pos, int uniqueID){
		if(pool.Count > 0){
			MonDirector dir = pool.Dequeue();
			dir.transform.position = pos;
			dir.uniqueId = uniqueID;
			dir.gameObject.SetActive(true);
			dir.monEffect.resetAlpha();
			return dir;
		} else {
			// When the queue is empty, a fresh monster is created at the requested position and
			// linked to this pool, so returnToPool will queue it later.
			MonDirector dir = ClientManager.createMonsterGameObject(pos, baseId);
			dir.monPool = this;
			return dir;
		}
	}

	public void returnToPool(MonDirector dir){
		dir.transform.position = tempPos;
		dir.gameObject.SetActive(false);
		dir.uniqueId = -1;
		pool.Enqueue(dir);
	}

	public void clearPool(){
		// The count is taken first because each Dequeue shrinks the queue; monsters currently in
		// use are not in the queue and are not destroyed.
		int size = pool.Count;
		for(int i = 0; i < size; i ++){
			Object.Destroy(pool.Dequeue().gameObject);
		}
	}
} // class
