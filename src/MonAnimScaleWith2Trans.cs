/*
 * Scales this object by how much the offset between two transforms, seen in this object's local
 * axes, has changed since Start.
 */
using UnityEngine;

public class MonAnimScaleWith2Trans : MonoBehaviour {

    public Transform tr1, tr2;

    private Vector3 scale;
    private Vector3 refDist, curDist;

    public Vector3 Multiply = Vector3.one;

	// Use this for initialization
	void Start () {
        refDist = transform.InverseTransformDirection(tr1.position - tr2.position);
	}
	
	// Update is called once per frame
	void Update () {
        curDist = transform.InverseTransformDirection(tr1.position - tr2.position);
        // A shrinking offset grows the scale. For example, ref (2,0,0), current (1,0,0) and
        // Multiply one give localScale (2,1,1).
        scale = refDist - curDist;
        scale.Scale(Multiply);
        transform.localScale = Vector3.one + scale;
	}
}
