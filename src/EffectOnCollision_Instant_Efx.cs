/*
 * Moves its object with the arrow keys in each physics step, casts a short downward ray, and keeps
 * the latest Collision for each object it touches, keyed by instance ID. Enter adds an entry, Stay
 * refreshes it and draws its contacts, and Exit removes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectOnCollision_Instant_Efx : MonoBehaviour {

	public GameObject Efx;
	public Dictionary<int, Collision> proplist = new Dictionary<int, Collision>();
	Ray ray = new Ray(Vector3.zero, Vector3.down);
	RaycastHit hit = new RaycastHit();
	
	void Start () {
	}

	
	void Update () {
		
	}
	
	void FixedUpdate () {
		
		if (Input.GetKey(KeyCode.DownArrow))
		{

			// Time.deltaTime inside FixedUpdate gives the fixed step, so a held key moves the
			// object one unit per second.
			transform.position = transform.position + Vector3.down * Time.deltaTime;	
		}
		if (Input.GetKey(KeyCode.LeftArrow))
		{

			transform.position = transform.position + Vector3.left * Time.deltaTime;	
		}
		if (Input.GetKey(KeyCode.UpArrow))
		{

			transform.position = transform.position + Vector3.up * Time.deltaTime;	
		}
		ray.origin = transform.position;
		// The ray starts at the object and reaches 2 units down against the solid layer mask,
		// writing into the reused hit field.
		Physics.Raycast(ray, out hit, 2f, LayerMaskX.solid());
		Debug.DrawRay(hit.point, Vector3.up);
		
	}
	
	public void OnCollisionEnter(Collision col)
	{
		if (!proplist.ContainsKey(col.gameObject.GetInstanceID()))
		{
			proplist.Add(col.gameObject.GetInstanceID(),col);
		}
		Debug.Log(col);
	}
	
	public void OnCollisionStay(Collision col)
	{
		// Stay refreshes only objects that Enter has already recorded, so it never adds entries
		// itself.
		if (proplist.ContainsKey(col.gameObject.GetInstanceID()))
		{
			proplist[col.gameObject.GetInstanceID()] = col;
			foreach (ContactPoint cp in col.contacts)
			{
				Debug.DrawRay(cp.point, Vector3.up*3f, Color.red, 1f);
			}
		}
	}
	
	public void OnCollisionExit(Collision col)
	{
		if (proplist.ContainsKey(col.gameObject.GetInstanceID()))
		{
			proplist.Remove(col.gameObject.GetInstanceID());
		}
	}
}
