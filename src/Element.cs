/*
 * Declares element types and dmgUIInfo, a table of twelve int rows, as many as the enum's values
 * from Physical to None; rows 2 to 8 hold twelve numbers each and the rest are empty.
 */
using UnityEngine;

public class Element : MonoBehaviour {
	public enum types {
		All = -1,Physical = 0,
		Spiritual,Thunder,Water,Fire,
		Earth,Wind,Wood,Poison,Light,
		Dark,None
	}
	public static readonly int[][] dmgUIInfo = new int[][] {
		new int[0],
		new int[0],
		new int[]{3,70,100,7,30,60,6,70,100,5,30,60},
		new int[]{4,70,100,5,30,60,2,70,100,8,30,60},
		new int[]{7,70,100,8,30,60,3,70,100,6,30,60},
		new int[]{8,70,100,2,30,60,7,70,100,3,30,60},
		new int[]{2,70,100,4,30,60,8,70,100,7,30,60},
		new int[]{5,70,100,6,30,60,4,70,100,2,30,60},
		new int[]{6,70,100,3,30,60,5,70,100,4,30,60},
		new int[0],
		new int[0],
		new int[0]
	};
}
