/*
 * Exceed variant resolved for id 20080; its action hook does nothing.
 */
using UnityEngine;

public class Exceed020080:ExceedControl{
	public void action(){
	}
}
