/*
 * Draws a smooth trail behind a moving object. A coroutine samples the world position about every
 * 0.01 s into a list capped at trailPosLimit. Each time, genTrail rebuilds the LineRenderer with 7
 * interpolated points between neighbouring samples, using precomputed cubic Hermite weights. The
 * line is cleared when the object is out of range of the camera reference node or that node is
 * missing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(LineRenderer))]
public class EffectLineTrail : MonoBehaviour {

    List<Vector3> trailPosReference = new List<Vector3>();

    private Transform thisTransform;

    private LineRenderer line;

    /// <summary>
    /// Must be at least 3, because genTrail reads the third-newest sample.
    /// </summary>
    public int trailPosLimit = 6;

    private Vector3[] trailPos;

    private int trailPosReferenceTotal;

    private int posIndex;

    private Vector3 pM = Vector3.zero;
    private Vector3 pM0 = Vector3.zero;
    private Vector3 pM1 = Vector3.zero;
    private Vector3 pPrev = Vector3.zero;
    private Vector3 pStart = Vector3.zero;
    private Vector3 pEnd = Vector3.zero;
    private Vector3 pNext = Vector3.zero;

    /// <summary>
    /// A factor of 0.5 on neighbour differences gives Catmull-Rom tangents.
    /// </summary>
    static readonly float trailTangent = 0.5f;

    static readonly int trailSegments = 8;

    /// <summary>
    /// The four weight tables are static and are filled once by the first Awake for all trails.
    /// </summary>
    static float[] elapsed0 = new float[0];

    static float[] elapsed1 = new float[0];

    static float[] elapsed2 = new float[0];

    static float[] elapsed3 = new float[0];

    void Awake() {
        if (elapsed0.Length < 1) {
            elapsed0 = new float[trailSegments];
            elapsed1 = new float[trailSegments];
            elapsed2 = new float[trailSegments];
            elapsed3 = new float[trailSegments];

            // The weights are sampled at t = 0.125, 0.25, …, 1.0.
            float trailPosIndex = 1/(float)trailSegments;
            float trailTu = trailPosIndex;

            float trailTu_sq,trailTu_cu;

            for (int i = 0; i < trailSegments; i++) {
                trailTu_sq = trailTu*trailTu;
                trailTu_cu = trailTu_sq*trailTu;
                // The four rows hold the cubic Hermite basis: 2t³−3t²+1 for the start point,
                // t³−2t²+t for its tangent, t³−t² for the end tangent and −2t³+3t² for the end
                // point.
                elapsed0[i] = ( (2*trailTu_cu) - (3*trailTu_sq) + 1);
                elapsed1[i] = ( trailTu_cu - (2*trailTu_sq) + trailTu);
                elapsed2[i] = ( trailTu_cu -  trailTu_sq);
                elapsed3[i] = ( (-2*trailTu_cu) + (3*trailTu_sq));
                trailTu+=trailPosIndex;
            }
        }
    }

    void Start () {
        line = this.GetComponent<LineRenderer>();
        thisTransform = this.transform;
        // Four copies of the start position let the first genTrail run with enough samples before
        // any real motion.
        trailPosReference.Add(thisTransform.position);
        trailPosReference.Add(thisTransform.position);
        trailPosReference.Add(thisTransform.position);
        trailPosReference.Add(thisTransform.position);
        genTrail();
        StartCoroutine(trailUpdate());
    }

    IEnumerator trailUpdate() {
        while (true) {
            yield return new WaitForSeconds(.01f);
            trailPosReference.Add(thisTransform.position);

            // The oldest samples are removed from the front, so the newest sample is always last.
            if (trailPosReference.Count > trailPosLimit) {
                int removeCount = trailPosReference.Count - trailPosLimit;
                for (int i = 0; i < removeCount; i++) {
                    trailPosReference.RemoveAt(0);
                }
            }
            if (CameraControl.main != null && CameraControl.main.referenceNode != null) {
                // The trail is drawn only within about 5.66 units of the camera's reference node
                // (32 squared distance).
                if ((thisTransform.position - CameraControl.main.referenceNode.position).sqrMagnitude <= 32f) {
                    genTrail();
                } else {
                    clearTrail();
                }
            } else {
                clearTrail();
            }
        }
    }

    void genTrail() {

        trailPosReferenceTotal = trailPosReference.Count;
        // Each sample gap adds 7 interpolated points; for example, 6 samples give 6 + 5 × 7 = 41
        // vertices.
        trailPos = new Vector3[trailPosReferenceTotal+((trailPosReferenceTotal-1)*(trailSegments-1))];
        
        posIndex = 0;
        // The line runs from the newest sample to the oldest.
        trailPos[posIndex] = trailPosReference[trailPosReferenceTotal-1];
        posIndex++;

        pPrev = pStart = trailPosReference[trailPosReferenceTotal-1];
        pEnd = trailPosReference[trailPosReferenceTotal-2];
        pNext = trailPosReference[trailPosReferenceTotal-3];

        // The first segment has no earlier sample, so its start tangent uses only its own span.
        pM0 = pM = (pEnd - pStart)*trailTangent;
        pM1 = pM + ((pNext-pEnd)*trailTangent);

        // Index 7 (t = 1) is skipped because the segment end is written exactly after the loop.
        for (int j = 0;j < trailSegments-1;j++) {
            trailPos[posIndex] = ((elapsed0[j]*pStart)+(elapsed1[j]*pM0)+(elapsed2[j]*pM1)+(elapsed3[j]*pEnd));
            posIndex++;
        }
        trailPos[posIndex] = pEnd;
        posIndex++;

        for (int i = 1;i < trailPosReferenceTotal-2;i++) {
            pPrev = trailPosReference[trailPosReferenceTotal-i];
            pStart = trailPosReference[trailPosReferenceTotal-(i+1)];
            pEnd = trailPosReference[trailPosReferenceTotal-(i+2)];
            pNext = trailPosReference[trailPosReferenceTotal-(i+3)];

            pM = (pEnd - pStart)*trailTangent;
            // This adds up to 0.5 × (pEnd − pPrev), the standard Catmull-Rom tangent; pM1 likewise
            // becomes 0.5 × (pNext − pStart).
            pM0 = ((pStart - pPrev)*trailTangent) + pM;
            pM1 = pM + ((pNext-pEnd)*trailTangent);

            for (int j = 0;j < trailSegments-1;j++) {
                trailPos[posIndex] = ((elapsed0[j]*pStart)+(elapsed1[j]*pM0)+(elapsed2[j]*pM1)+(elapsed3[j]*pEnd));
                posIndex++;
            }

            trailPos[posIndex] = pEnd;
            posIndex++;
        }

        // The oldest segment has no later sample, so its end tangent uses only its own span.
        pPrev = trailPosReference[2];
        pStart = trailPosReference[1];
        pEnd = pNext = trailPosReference[0];
        pM1 = pM = (pEnd - pStart)*trailTangent;
        pM0 = ((pStart - pPrev)*trailTangent) + pM;

        for (int j = 0;j < trailSegments-1;j++) {
            trailPos[posIndex] = ((elapsed0[j]*pStart)+(elapsed1[j]*pM0)+(elapsed2[j]*pM1)+(elapsed3[j]*pEnd));
            posIndex++;
        }

        trailPos[posIndex] = pEnd;

        line.SetVertexCount(trailPos.Length);

        for (int i = 0;i < trailPos.Length;i++) {
            line.SetPosition(i, trailPos[i]);
        }
        if (!line.enabled) {
            // genTrail re-enables the line itself, so it shows from Start and again whenever the
            // object comes back into range.
            line.enabled = true;
        }
    }
    void clearTrail() {
        // The check keeps the line from being reset on every tick while the object stays out of
        // range.
        if (line.enabled) {
            line.enabled = false;
            line.SetVertexCount(0);
        }
    }
}
