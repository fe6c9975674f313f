using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(LineRenderer))]
public class CustomLocalTrail : MonoBehaviour {
	public LineRenderer Line;
	public SortedDictionary<float, Vector3> pos = new SortedDictionary<float, Vector3>();
	
	public Transform followTr;
	private Transform newTr;
	
	public float time = 2;
	
	public List<float> remove = new List<float>();
	
	void Awake() {
		this.Line = GetComponent<LineRenderer>();
		
		this.Line.useWorldSpace = false;
		
		// A child transform converts the followed world position into this object's local space,
		// since the line is drawn with useWorldSpace off.
		this.newTr = new GameObject().transform;
		newTr.parent = this.transform;
	}
	
	void Update() {
		newTr.position = this.followTr.position;
		// Samples are keyed by Time.time and kept in time order; while time stands still (time scale
		// 0) each update replaces the sample of that time.
		this.pos[Time.time] = newTr.localPosition;
		
		int i = 0;
		
		this.remove = new List<float>();
		
		// The vertex count includes samples about to be expired, so expired slots at the end keep
		// whatever position they last held.
		this.Line.SetVertexCount(this.pos.Count);
		
		this.pos.ForEach_(delegate(KeyValuePair<float, Vector3> p) {
			if (Time.time - p.Key >= time) {
				this.remove.Add(p.Key);
			}
			else {
				this.Line.SetPosition(i, p.Value);
				i++;
			}
		});
		// Expired keys are collected first and removed afterwards because the dictionary cannot be
		// modified while it is being enumerated.
		this.remove.ForEach(delegate(float r) {
			this.pos.Remove(r);
		});
	}
}
