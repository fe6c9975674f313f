/*
 * Editor helpers for the direct children listed in Child: GetChild fills that array, then the
 * other methods reset or scatter their local positions, wrap each in a new parent, or add to their
 * particle start delays.
 */
using UnityEngine;
using System.Collections.Generic;

public class testRandomChildPos : MonoBehaviour {
	public Transform[] Child;
	public float RandomRadius = 2;
	public float MinDis;

	private Vector2 rand;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	[ContextMenu("get child")]
	public void GetChild(){
		List<Transform> tem = new List<Transform>();
		Transform[] arc = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform ar in arc){
			// GetComponentsInChildren also returns this object and deeper descendants, so only
			// direct children are kept.
			if(ar.parent == transform){
				tem.Add(ar);
			}
		}
		Child = tem.ToArray();
	}

	[ContextMenu("random pos")]
	public void ResetPos(){
		foreach(Transform c in Child){
			c.localPosition = Vector3.zero;
		}
	}

	[ContextMenu("random pos")]
	public void RandomPos(){
		foreach(Transform c in Child){
			// Puts each child 0.1 from the centre, in a random direction in the local XY plane.
			rand = Random.insideUnitCircle.normalized*0.1f;
			c.localPosition = rand;
		}
	}

	public void AddParent(){
		foreach(Transform c in Child){
			GameObject newP = new GameObject();
			newP.name = "Arrow_Mark";
			// Parenting to the child first places the new object at its pose, which it keeps when
			// moved under this transform.
			newP.transform.parent = c.transform;
			newP.transform.localPosition = Vector3.zero;
			newP.transform.localRotation = Quaternion.identity;
			newP.transform.parent = transform;
	
			c.transform.parent = newP.transform;
		}
	}

	public float[] rand2;
	public void RandomTime(){
		int i = 0;
		foreach(Transform c in Child){
			ParticleSystem[] p = c.GetComponentsInChildren<ParticleSystem>();
			rand2 = getRandArray(Child.Length,0.2f);
			foreach(ParticleSystem p2 in p){
				p2.startDelay += rand2[i];
			}
			i++;
		}
	}

	public float[] getRandArray(int size,float range){
		float[] received = new float[size];
		// Integer division: size 8 and range 0.2 give count 2, step 0.1 and values
		// 0,0,0,0,0.1,0.1,0.1,0.1 before shuffling; sizes under 4 give all zeros.
		float count = size/4;
		float minus = count > 0 ? range/count : 0;
		for(int i=0;i<size;){
			received[i] = (i/4)*minus;
			if(i+1 < size){
				received[i+1] = (i/4)*minus;
			}
			if(i+2 < size){
				received[i+2] = (i/4)*minus;
			}
			if(i+3 < size){
				received[i+3] = (i/4)*minus;
			}
			i+=4;
		}
		received = shuffle(received);
		return received;
	}
	
	public float[] shuffle(float[] array) {
		System.Random random = new System.Random();
		
		for (int i = array.Length; i > 1; i--)
		{
			int pos = random.Next(i);
			var x = array[pos];
			array [pos] = array[i-1];
			array[i-1] = x;
		}
		return array;
	}
}
