/*
 * Sets the Rigidbody velocity every frame from the arrow keys, 5 units per second on each axis in
 * the X-Y plane; opposite keys cancel out.
 */
using UnityEngine;

public class SimpleMove : MonoBehaviour {

	Vector3 move = Vector3.zero;
	void Start () {
	
	}
	
	void Update () {
			
		move = Vector3.zero;
		
		if(Input.GetKey(KeyCode.UpArrow))
		{
			move.y = move.y + 1;
		}
		if(Input.GetKey(KeyCode.DownArrow))
		{
			move.y = move.y - 1;
		}
		if(Input.GetKey(KeyCode.LeftArrow))
		{
			move.x = move.x - 1;
		}
		if(Input.GetKey(KeyCode.RightArrow))
		{
			move.x = move.x + 1;
		}
		GetComponent<Rigidbody>().velocity = move*5;
		
	}
}
