/*
 * Keeps a Rigidbody from colliding for Delay seconds, then turns collisions on and switches
 * gravity from StartUseGravity to TrigUseGravity.
 */
using UnityEngine;

public class EffectDelayPhysic : MonoBehaviour
{
    public float Delay;
    public bool StartUseGravity;
    public bool TrigUseGravity;

    void Start()
    {
        Rigidbody RG = this.GetComponent<Rigidbody>();
        RG.detectCollisions = false;
        RG.useGravity = StartUseGravity;
        Invoke("StartPhysic", Delay);
    }

    public void StartPhysic()
    {
        Rigidbody RG = this.GetComponent<Rigidbody>();
        RG.detectCollisions = true;
        RG.useGravity = TrigUseGravity;
    }
}
