/*
 * Drives one BGM AudioSource. Each frame it sets the volume from volumeCurve at the seconds
 * elapsed since startTime, and it destroys its object once Time.time reaches timeout.
 */
using UnityEngine;

public class TrackBGMControl : MonoBehaviour {

    public AnimationCurve volumeCurve;
    public float startTime;
    public float timeout;
    AudioSource myAudio;

    void Start()
    {
        myAudio = this.GetComponent<AudioSource>();
    }

    void Update()
    {
        if (myAudio)
        {
            myAudio.volume = volumeCurve.Evaluate(Time.time - startTime);
        }

        if (Time.time >= timeout)
        {
            Destroy(this.gameObject);
        }
    }

	
}
