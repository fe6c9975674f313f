/*
 * Draws a line through a list of transforms by resampling Effect.CreateSpline every LateUpdate, so
 * the line follows the points as they move. getTrFromChild fills the point list from this
 * transform and its descendants.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(LineRenderer))]
public class EffectCubicHermitespline : MonoBehaviour
{
    public Transform[] splinePoint;
    public int Sampler;
    private float seg;
    public LineRenderer Line;
    public Vector3[] allPos;


    void Start()
    {
        // Sampler sets the spline step; Sampler 4 gives a step of 0.25.
        seg = 1f / Sampler;
        Line = transform.GetComponent<LineRenderer>();
        allPos = Effect.CreateSpline(splinePoint.toVecterArray(), seg);
        // The vertex count is set only here, so LateUpdate relies on each spline having the same
        // length as the first one.
        Line.SetVertexCount(allPos.Length);
    }

    void LateUpdate()
    {
        allPos = Effect.CreateSpline(splinePoint.toVecterArray(), seg);
        for (int i = 0; i < allPos.Length; i++)
        {
            Line.SetPosition(i, allPos[i]);
        }
    }

    public void getTrFromChild()
    {
        List<Transform> onChildTr = new List<Transform>();
        // This transform is added twice and the last entry is added again, so the list starts and
        // ends with a repeated point.
        onChildTr.Add(this.transform);
        onChildTr.Add(this.transform);
        onChildTr.AddRange(this.transform.GetAllTransforms());
        onChildTr.Add(onChildTr[onChildTr.Count - 1]);
        splinePoint = onChildTr.ToArray();
    }
}
