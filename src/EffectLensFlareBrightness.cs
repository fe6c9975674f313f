/*
 * Drives a LensFlare's brightness from an AnimationCurve scaled by multiplyValue, starting
 * offsetTime into the curve.
 */
using UnityEngine;

[RequireComponent(typeof(LensFlare))]
public class EffectLensFlareBrightness : MonoBehaviour
{
    public AnimationCurve curve;
    float time = 0;
    public float offsetTime = 1;
    public float multiplyValue = 1;
    private LensFlare lensFlare;

    void Start()
    {
        lensFlare = transform.GetComponent<LensFlare>();
    }

    void FixedUpdate()
    {
        lensFlare.brightness = curve.Evaluate((time + offsetTime)) * multiplyValue;
        // The clock advances by a fixed 0.02 per physics step, not by Time.fixedDeltaTime.
        time += 0.02f;
    }
}
