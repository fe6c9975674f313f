/*
 * After other updates each frame, replaces the object's world height with PosY and keeps x and z.
 */
using UnityEngine;

public class EffectClampPosY : MonoBehaviour
{
    public float PosY;

    private void Start()
    {

    }

    void LateUpdate()
    {
        transform.position = transform.position.Yto0() + Vector3.up * PosY;
    }
}
