/*
 * Randomly tilts a spawned damage effect, moves it under ClientManager.EffectRoot and can destroy
 * it after lifeTime seconds.
 */
using UnityEngine;

[AddComponentMenu("BlastBreaker/Effect/Damage Control")]
public class EffectDamageControl : MonoBehaviour
{
    public bool beginRandomRotation;
    public float beginRandomAngle;
    public bool autoDestroy = true;
    public float lifeTime = 1f;
    public string Label = string.Empty;


    void Awake()
    {
        if (beginRandomRotation)
        {
            // Only the x angle changes, by MathX.Lerp between -beginRandomAngle and
            // +beginRandomAngle at Random.value.
            transform.rotation = Quaternion.Euler(transform.eulerAngles.x + MathX.Lerp(-beginRandomAngle, beginRandomAngle, Random.value), transform.eulerAngles.y, transform.eulerAngles.z);
        }
        transform.parent = ClientManager.EffectRoot;
    }

    void Start()
    {
        if (autoDestroy)
        {
            Destroy(gameObject, lifeTime);
        }
    }
}
