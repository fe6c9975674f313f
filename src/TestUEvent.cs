using UnityEngine;
using UnityEngine.Events;

public class TestUEvent : MonoBehaviour {
	public static int val_S;
	public int val;
	public UnityEvent ev1 = new UnityEvent();
	public testEv ev = new testEv();
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Serializable so that the two-int event shows in the Inspector.
	/// </summary>
	[System.Serializable]
	public class testEv : UnityEvent<int,int>{
	}
}
