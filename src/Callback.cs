/*
 * Increments an id, wrapping to 0 past maxValue: GenerateId(5, 5) is 0.
 */
using UnityEngine;

public class Callback{

	public static int GenerateId(int currentId, int maxValue){
		return (currentId + 1 > maxValue) ? 0 : currentId +1;
	}
}
