/*
 * Sets localScale from three curves, each evaluated at the seconds since the last enable or Start.
 */
using UnityEngine;

public class EffectScaleCurve : MonoBehaviour{
    private float startTime;
    public AnimationCurve scaleXCurve = new AnimationCurve();
    public AnimationCurve scaleYCurve = new AnimationCurve();
    public AnimationCurve scaleZCurve = new AnimationCurve();
    
    void OnEnable (){
        startTime = Time.time;
    }

    void OnDisable (){}
    
    void Start (){
        startTime = Time.time;
    }
    
    void Update (){
        // Time.time is scaled game time, so the curves stop advancing while timeScale is zero.
        float value = Time.time - startTime;
        transform.localScale = new Vector3(scaleXCurve.Evaluate(value), scaleYCurve.Evaluate(value), scaleZCurve.Evaluate(value));
    }
} // class
