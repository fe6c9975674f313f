/*
 * Holds a tint colour, speed and delay set in the Inspector. getData packs them into a new
 * serializable Data object on each call, so changes to a returned Data do not reach the component.
 */
using UnityEngine;

public class EffectAuraTint : MonoBehaviour
{
    public float delay;
    public Color tintColor = Color.white;
    public float tintSpeed = 2.6f;

    public Data getData()
    {
        return new Data(tintColor, tintSpeed, delay);
    }

    [System.Serializable]
    public class Data
    {
        public float delay;
        public Color tintColor = Color.white;
        public float tintSpeed = 2.6f;

        public Data(Color newTintColor, float newTintSpeed, float newDelay)
        {
            tintColor = newTintColor;
            tintSpeed = newTintSpeed;
            delay = newDelay;
        }
    }
}
