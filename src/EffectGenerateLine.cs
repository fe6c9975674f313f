/*
 * Leaves a fading line behind the object. Points are stored in parentNode's local space whenever
 * the object has moved far enough, points older than lifeTime are dropped, and the remaining
 * points go to the LineRenderer in world space each frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(LineRenderer))]
public class EffectGenerateLine : MonoBehaviour {
	
	LineRenderer line;
	public Transform parentNode;
	public float minDistance = 0.1f;
	public float lifeTime = 1f;
	
	List<Point> pointList = new List<Point>();
	Vector3 lastPos = Vector3.zero;
	
	public struct Point {
		public Vector3 generatePos;
		public float generateTime;
	}

	void Start () {
		line = transform.GetComponent<LineRenderer>();
		
		// Without both references the component disables itself, and Update never runs.
		if (line == null || parentNode == null) {
			this.enabled = false;
		}
	}
	
	void Update () {
		
		
		if (pointList.Count < 1) {

			// Storing positions relative to parentNode makes the whole trail move with the parent.
			Vector3 gens = parentNode.InverseTransformPoint(transform.position);
			Point lpt = new Point();
			lpt.generatePos = gens;
			lastPos = gens;
			lpt.generateTime = Time.time;
			pointList.Add(lpt);
			
		}else{
			Vector3 gens = parentNode.InverseTransformPoint(transform.position);
			// Squared lengths are compared to avoid a square root; minDistance 0.1 gives a
			// threshold of 0.01.
			if ((gens - lastPos).sqrMagnitude >= (minDistance*minDistance)) {
				Point lpt = new Point();
				lpt.generatePos = gens;
				lastPos = gens;
				lpt.generateTime = Time.time;
				pointList.Add(lpt);
			}
		}
		
		
		// Points are added in time order, so this removes the oldest points from the start of the
		// list.
		this.pointList.RemoveAll(delegate(Point p) {
				return Time.time - p.generateTime > lifeTime;
		});
		
		
		line.SetVertexCount(pointList.Count);
		for (int i = 0; i < pointList.Count; i++) {
			line.SetPosition(i, parentNode.TransformPoint(pointList[i].generatePos));
		}
	}
}
