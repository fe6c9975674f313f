/*
 * Keeps the attached Animation stopped at start and plays it DelayPlayAnim seconds later through
 * Invoke.
 */
using UnityEngine;

public class EffectAnimationControl : MonoBehaviour
{
    public float DelayPlayAnim;


    private void Start()
    {
        GetComponent<Animation>().Stop();
        Invoke("StartAnim", DelayPlayAnim);
    }

    public void StartAnim()
    {
        GetComponent<Animation>().Play();
    }
}
